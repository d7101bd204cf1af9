/*
 * Returns from the battle to the menu on a Button click, optionally asking first with a message
 * box.
 */
using UnityEngine;
using UnityEngine.UI;
using TDCore;

public class UIButtonLevelQuit : MonoBehaviour
{
    public bool alertQuit = false;
    public UIMessageBox.Content quitMessage;

    void Start()
    {
        Button btn = GetComponent<Button>();

        if (btn != null)
            btn.onClick.AddListener(OnButtonClick);
    }

    void OnButtonClick()
    {
        UnityEngine.Events.UnityAction onOk = () => { if (BattleSceneManager.Instance) BattleSceneManager.Instance.QuitToMenu(); };

        // With alertQuit set and a message box manager present, the quit runs only from OK; "No"
        // has no action. Otherwise it quits at once.
        if (alertQuit && Singleton<UIMessageBoxManager>.Instance)
            Singleton<UIMessageBoxManager>.Instance.Build(quitMessage).ButtonAdd("No", null, false).ButtonOk(string.Empty, onOk);
        else
            onOk();
    }
}
