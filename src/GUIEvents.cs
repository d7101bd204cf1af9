/// <summary>
/// To manage GUI menus openes (xor partial)
/// so no parent links or specific dependencies
/// </summary>
using TDCore;

public class GUIEvents : Singleton<GUIEvents>
{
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
