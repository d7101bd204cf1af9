/*
 * Shows the user name of the player whose team matches this object's tag, in multiplayer only. It
 * listens for new PlayerController instances, subscribes to name changes of the matching one, and
 * fills in the local player's name at once.
 */
using TDCore;
using UnityEngine;
using UnityEngine.UI;

public class UIMultiplayerUsername : MonoBehaviour {

    public Text username;

    void Start()
    {
        // In singleplayer nothing is subscribed and the label is left as is.
        if (BattleManager.currentLevel.IsSingleplayer)
        {
            return;
        }
        PlayerController.OnNewInstance.AddListener(OnNewPlayerController);

        if (username == null)
        {
            username = GetComponentInChildren<Text>();
        }
    }

    void OnDestroy()
    {
        PlayerController.OnNewInstance.RemoveListener(OnNewPlayerController);
    }

    void OnNewPlayerController(PlayerController instance)
    {
        if (instance && (BattleManager.TeamId)this.tag == instance.Team)
        {
            instance.OnUserNameChanged.AddListener(OnUserNameChanged);
        }

        if (instance == PlayerController.LocalInstance && (BattleManager.TeamId)this.tag == instance.Team)
        {
            // The local player's current name is shown right away instead of waiting for a change
            // event.
            OnUserNameChanged(PlayerController.LocalInstance.UserName);
        }
    }

    void OnUserNameChanged(string name)
    {
        Debug.Log(this.tag + ": OnUserNameChanged: " + name);
        if (username)
        {
            username.text = name;
        }
    }
}
