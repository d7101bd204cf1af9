/*
 * The battle's result screen: shows the victory or the defeat panel when the battle ends with the
 * local player's win or loss; the panels' buttons (UIButtonLevelQuit) lead on.
 */
using TDCore;
using UnityEngine;

public class UIBattleOutcome : MonoBehaviour
{
    public GameObject victory;
    public GameObject defeat;

    private void Start()
    {
        BattleManager.SafeSubscribe(battle => battle.OnWin, () => victory.SetActive(true));
        BattleManager.SafeSubscribe(battle => battle.OnLose, () => defeat.SetActive(true));
    }
}
