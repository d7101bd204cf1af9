/*
 * Turns battle outcomes into resource rewards and star progress. A defeat pays the level's Lose
 * rewards. A win first rates the result at one to three stars, then pays Win rewards and stores
 * the stars. Every payout goes through ApplyRewards, which scales the amounts, credits them to
 * ResourcesManager and raises the static OnReward once per resource.
 */
using TDCore;
using UnityEngine;
using UnityEngine.Events;
using GameResource = TDCore.GameResource;
using LevelsInfo = TDCore.LevelsInfo;
using ResourcesManager = TDCore.ResourcesManager;

public class BattleRewardsCalculator : MonoBehaviour
{
    /// <summary>
    /// Static, so listeners need no reference to this component.
    /// </summary>
    public static readonly UnityEvent<GameResource.Price> OnReward = new UnityEventGameResourcePrice();

    private class UnityEventGameResourcePrice : UnityEvent<GameResource.Price>
    {
    }


    private void Start()
    {
        BattleManager.SafeSubscribe(battle => battle.OnWin, OnBattleWin);
        BattleManager.SafeSubscribe(battle => battle.OnLose, OnBattleDefeat);
    }

    private void OnDestroy()
    {
        // Unsubscribes the same handlers that Start added.
        BattleManager.SafeUnsubscribe(battle => battle.OnWin, OnBattleWin);
        BattleManager.SafeUnsubscribe(battle => battle.OnLose, OnBattleDefeat);
    }

    private void OnBattleDefeat()
    {
        ApplyRewards(BattleManager.Outcome.Lose);
    }

    private void OnBattleWin()
    {
        var levelsProgressManager = LevelsProgressManager.Instance;
        if (LevelsProgressManager.Instance == null)
        {
            return;
        }

        //  CALC RESULT

        int result;

        if (BattleManager.currentLevel.Difficulty > 0) // hard
        {
            result = 3;
            Debug.LogFormat("Hard {0} complete with {1} stars", BattleManager.currentLevel, result);
        }
        else // easy
        {
            var battleResourcesManager = BattleResourcesManager.Instance;
            if (battleResourcesManager == null)
            {
                return;
            }

            var player = PlayerController.LocalInstance;
            if (player == null)
            {
                return;
            }

            var heartResource = battleResourcesManager.GetResource(GameResource.Id.Heart.ToString(), player.Team);
            var heartAmount = heartResource != null ? heartResource.Amount : 0;

            var levelInfo = LevelsInfo.GetLevel(BattleManager.currentLevel.Number);
            if (levelInfo == null)
            {
                return;
            }

            // Easy levels are rated by the local player's team's remaining hearts, and a missing
            // heart resource counts as zero; with thresholds 10 and 5, 7 hearts give 2 stars and 4
            // hearts give 1.
            result = heartAmount >= levelInfo.heartsFor3Stars
                ? 3
                : heartAmount >= levelInfo.heartsFor2Stars
                    ? 2
                    : 1;

            Debug.LogFormat("Easy {0} complete with {1} stars (Hearts={2} / Hearts***={3} Hearts**={4})",
                BattleManager.currentLevel, result,
                heartAmount, levelInfo.heartsFor3Stars, levelInfo.heartsFor2Stars);
        }

        //  APPLY RESULT

        int before = levelsProgressManager.GetStars(BattleManager.currentLevel);

        // Levels that are not singleplayer pay the full Win reward on each win. Singleplayer pays
        // only for stars above the stored count: 1 before and 3 now pays (3-1)/3 of the reward,
        // and no gain pays nothing.
        if (!BattleManager.currentLevel.IsSingleplayer)
        {
            ApplyRewards(BattleManager.Outcome.Win);
        }
        else if (before < result)
        {
            float add = (result - before) / 3f;
            ApplyRewards(BattleManager.Outcome.Win, add);
        }

        // Stores the result even when it is below the earlier count.
        levelsProgressManager.SetStars(BattleManager.currentLevel, result);
    }

    private void ApplyRewards(BattleManager.Outcome outcome, float ratio = 1f)
    {
        var resourcesManager = ResourcesManager.Instance;
        if (resourcesManager == null)
        {
            return;
        }

        // Each amount is multiplied by the VIP ratio and the caller's ratio, then rounded to an
        // integer; amount 100 with VIP ratio 1 and ratio 1/3 gives 33.
        float vipBonus = VIPManager.RewardRatio * ratio;
        var rewards = LevelsInfo.GetLevelRewards(BattleManager.currentLevel, outcome);
        foreach (var reward in rewards)
        {
            var finalReward = new GameResource.Price(reward.id, Mathf.RoundToInt(reward.amount * vipBonus));
            resourcesManager.Reward(finalReward);
            OnReward.Invoke(finalReward);
        }
    }
}
