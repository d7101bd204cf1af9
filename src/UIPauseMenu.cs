/*
 * Pause menu whose visibility follows GUIEvents.OnTogglePauseMenu, and whose active state drives
 * BattleManager.Pause. Enabling the menu pauses the battle and disabling it resumes. Start invokes
 * the toggle with false so the menu starts hidden, and OnCloseAll hides it only when it is open.
 */
using TDCore;
using UnityEngine;

public class UIPauseMenu : MonoBehaviour
{
    void Start()
    {
        var events = Singleton<GUIEvents>.Instance;
        if (events != null)
        {
            events.OnTogglePauseMenu.AddListener(OnTogglePause);
            events.OnCloseAll.AddListener(OnCloseAll);
            events.OnTogglePauseMenu.Invoke(false);
        }
    }

    void OnDestroy()
    {
        var events = Singleton<GUIEvents>.Instance;
        if (events != null)
        {
            events.OnTogglePauseMenu.RemoveListener(OnTogglePause);
            events.OnCloseAll.RemoveListener(OnCloseAll);
        }
    }

    void OnTogglePause(bool isOn)
    {
        gameObject.SetActive(isOn);
    }

    void OnEnable()
    {
        BattleManager battleManager = BattleManager.Instance;
        if (battleManager)
        {
            // Pausing is tied to the object being enabled, so any way of showing the menu pauses
            // the battle.
            battleManager.Pause = true;
        }
    }

    void OnDisable()
    {
        BattleManager battleManager = BattleManager.Instance;
        if (battleManager)
        {
            battleManager.Pause = false;
        }
    }

    void OnCloseAll()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        
        GUIEvents events = Singleton<GUIEvents>.Instance;
        if (events)
        {
            events.OnTogglePauseMenu.Invoke(false);
        }
    }
}
