/*
 * Starts the current level when the player can pay its cost: it optionally asks first, then pays,
 * stops the running battle and loads the "Battle" scene. If the player cannot pay, a message box's
 * OK opens the shop on tab 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TDCore;

public class UIButtonLevelStart : MonoBehaviour
{
    public bool alertStart = false;
    public UIMessageBox.Content startMessage;
    public UIMessageBox.Content currencyNotEnoughMessage;

    void Start()
    {
        Button btn = GetComponent<Button>();

        if (btn != null)
            btn.onClick.AddListener(OnButtonClick);
    }

    void OnButtonClick()
    {
        // Without the resource manager or Infos the click does nothing, since the cost cannot be
        // checked.
        if (Singleton<ResourcesManager>.Instance == null || NullableSingleton<Infos>.Instance == null)
            return;

        var levelInfo = LevelsInfo.GetLevel(BattleManager.currentLevel.Number, NullableSingleton<Infos>.Instance.levelsInfo);
        // Affordability is checked for every mode, but payment below is taken only in single
        // player.
        if (Singleton<ResourcesManager>.Instance.CanPay(levelInfo.cost))
        {
            UnityEngine.Events.UnityAction onOk = () =>
            {
                Debug.LogFormat("Start level={0}", BattleManager.currentLevel);

                if(BattleManager.currentLevel.IsSingleplayer)
                    Singleton<ResourcesManager>.Instance.Pay(levelInfo.cost);

                // The current battle is stopped before the scene load starts.
                if (BattleManager.Instance)
                    BattleManager.Instance.Running = false;

                if (Singleton<SceneLoader>.Instance)
                    Singleton<SceneLoader>.Instance.Load("Battle", false, true);
            };

            if (alertStart && Singleton<UIMessageBoxManager>.Instance)
                Singleton<UIMessageBoxManager>.Instance.Build(startMessage).ButtonAdd("No", null, false).ButtonOk(string.Empty, onOk);
            else
                onOk();
        }
        else
        {
            if (Singleton<UIMessageBoxManager>.Instance)
                Singleton<UIMessageBoxManager>.Instance.Build(currencyNotEnoughMessage).ButtonOk(string.Empty, ShowShop);
        }
    }

    void ShowShop()
    {
        // The tab index is set before the toggle event is raised, so it is already set when the
        // shop opens.
        UIShop.RequestTabIndex = 1;
        Singleton<GUIEvents>.Instance.OnToggleShop.Invoke(true);
    }
}
