/*
 * Versus banner that stays hidden until every label in playerNames has been filled. Each new
 * PlayerController fills the name and role labels whose tag matches its team. A local player's
 * name is set at once, and a remote player's name is set when its OnUserNameChanged fires.
 */
using TDCore;
using UnityEngine;
using UnityEngine.UI;

public class UIMultiplayerVersus : MonoBehaviour
{
    public Text[] playerNames;
    public Text[] playerRoles;
    public string roleSelf = "You";
    public string roleOther = "Opponent";

    private int playerNamesSynced = 0;

    void Awake()
    {
        if (BattleManager.currentLevel.IsSingleplayer)
        {
            Destroy(gameObject);
            return;
        }
        // The listener is still registered after deactivation, so the banner can fill itself while
        // hidden.
        gameObject.SetActive(false);
        PlayerController.OnNewInstance.AddListener(OnNewPlayerController);
    }

    void OnDestroy()
    {
        PlayerController.OnNewInstance.RemoveListener(OnNewPlayerController);
    }

    void OnNewPlayerController(PlayerController player)
    {
        if (player == null)
        {
            return;
        }
        foreach (var name in playerNames)
        {
            if ((BattleManager.TeamId)name.tag != player.Team)
            {
                continue;
            }
            if (player.isLocalPlayer)
            {
                name.text = player.UserName;
                IncNameAndActivate();
            }
            else
            {
                // The lambda keeps the label it was made for; every later name change fills it
                // again and counts again.
                player.OnUserNameChanged.AddListener((n) =>
                    {
                        name.text = n;
                        IncNameAndActivate();
                    }
                );
            }
        }
        foreach (var role in playerRoles)
        {
            if ((BattleManager.TeamId) role.tag != player.Team)
            {
                continue;
            }
            // The role shows roleSelf for the local player and roleOther for anyone else.
            role.text = player == PlayerController.LocalInstance ? roleSelf : roleOther;
        }
    }

    private void IncNameAndActivate()
    {
        // Counts fills, not distinct labels, e.g. with 2 labels the banner appears on the second
        // fill.
        if (++playerNamesSynced >= playerNames.Length)
        {
            gameObject.SetActive(true);
        }
    }
}
