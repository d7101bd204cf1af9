/// <summary>
/// To manage GUI menus openes (xor partial)
/// so no parent links or specific dependencies
/// </summary>
using TDCore;
using UnityEngine.SceneManagement;

public class GUIEvents : Singleton<GUIEvents>
{
    protected override void Awake()
    {
        base.Awake();
        // The shop is an additive scene, loaded while it is shown.
        OnToggleShop.AddListener(show =>
        {
            if (show != SceneManager.GetSceneByName("Shop").isLoaded)
            {
                if (show) SceneManager.LoadSceneAsync("Shop", LoadSceneMode.Additive);
                else SceneManager.UnloadSceneAsync("Shop");
            }
        });
    }

    public readonly UnityEventCustom OnCloseAll = new UnityEventCustom();


    public readonly UnityEventBool OnToggleShop = new UnityEventBool();

    public readonly UnityEventBool OnToggleHeroRoom = new UnityEventBool();

    public readonly UnityEventBool OnToggleWeaponry = new UnityEventBool();

    public readonly UnityEventBool OnToggleWeaponryUpgrade = new UnityEventBool();

    public readonly UnityEventStringInt OnWeaponryData = new UnityEventStringInt();

    public readonly UnityEventBool OnToggleLevelInfo = new UnityEventBool();

    public readonly UnityEventBool OnTogglePauseMenu = new UnityEventBool();

    public readonly UnityEventBool OnToggleDefeatMenu = new UnityEventBool();

    public readonly UnityEventBool OnToggleMultiplayerRoom = new UnityEventBool();
}
