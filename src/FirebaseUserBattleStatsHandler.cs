/*
 * Counts the signed-in player's multiplayer wins and defeats. Whenever a new BattleManager
 * instance appears, its win and lose events are hooked. Each outcome reads the current user's
 * metadata, raises one counter and writes the whole metadata back through FirebaseUsersManager.
 * Singleplayer levels, a missing users manager or no signed-in user leave the stats unchanged.
 */
using TDCore;

using UnityEngine;

public class FirebaseUserBattleStatsHandler : Singleton<FirebaseUserBattleStatsHandler>
{
    private void Start()
    {
        BattleManager.OnInstanceChanged.AddListener(OnBattleManagerInstanceChanged);
    }

    private void OnDestroy()
    {
        BattleManager.OnInstanceChanged.RemoveListener(OnBattleManagerInstanceChanged);
    }

    /// <summary>
    /// A null instance is skipped, so listeners are attached only to a live manager.
    /// </summary>
    void OnBattleManagerInstanceChanged(BattleManager battleManager)
    {
        if (battleManager)
        {
            battleManager.OnWin.AddListener(OnBattleWin);
            battleManager.OnLose.AddListener(OnBattleLose);
        }
    }

    void OnBattleWin()
    {
        if (BattleManager.currentLevel.IsSingleplayer) { return; }

        if (Singleton<FirebaseUsersManager>.Instance == null) { return; }
        var user = Singleton<FirebaseUsersManager>.Instance.Current;
        if (user == null) { return; }

        var meta = user.metadata;
        // For example, stored wins of 4 become 5, and the full metadata object is sent back.
        meta.wins = meta.wins + 1;
        Singleton<FirebaseUsersManager>.Instance.SetCurrentUserMetadata(meta);
    }
    void OnBattleLose()
    {
        if(BattleManager.currentLevel.IsSingleplayer) { return; }

        if (Singleton<FirebaseUsersManager>.Instance == null) { return; }
        var user = Singleton<FirebaseUsersManager>.Instance.Current;
        if (user == null) { return; }

        var meta = user.metadata;
        meta.defeats = meta.defeats + 1;
        Singleton<FirebaseUsersManager>.Instance.SetCurrentUserMetadata(meta);
    }
}
