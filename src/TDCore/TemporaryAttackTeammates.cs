/*
 * While active, stops the unit and moves it to another team through BattleManager. On deactivation
 * it resumes path following and re-registers under the tag saved at activation.
 */
using UnityEngine;

namespace TDCore
{
    public class TemporaryAttackTeammates : TemporaryModifier
    {
        private string _team;

        protected override void Activate()
        {
            if (BattleManager.Instance == null)
                return;
            var move = GetComponent<Move>();
            if (move)
            {
                move.CurrentMode = Move.Mode.Stop;
            }

            // Team tag from before the switch, used by Deactivate to register the unit again.
            _team = tag;
            if (BattleManager.Instance)
                BattleManager.Instance.InverseTeam(gameObject);
        }

        protected override void Deactivate()
        {
            Move move = GetComponent<Move>();
            if (move)
            {
                // Path following restarts from the nearest segment of the stored path.
                move.CurrentMode = Move.Mode.MoveByPath;
            }

            if (BattleManager.Instance)
            {
                // Back to the side it had before (InverseTeam again would go on to the next side).
                BattleManager.Instance.GetTeam(tag).Remove(gameObject);
                BattleManager.Instance.ProcessUnitSpawn(gameObject, _team, false);
            }
        }
    }
}
