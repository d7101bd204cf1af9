using UnityEngine;

namespace TDCore
{
    public class TemporaryAttackTeammates : TemporaryModifier
    {
        protected override void Activate()
        {
            if (BattleManager.Instance == null)
                return;
            var move = GetComponent<Move>();
            if (move)
            {
                move.CurrentMode = Move.Mode.Stop;
            }

            if (BattleManager.Instance)
                BattleManager.Instance.InverseTeam(gameObject);
        }

        protected override void Deactivate()
        {
            Move move = GetComponent<Move>();
            if (move)
            {
                move.CurrentMode = Move.Mode.MoveByPath;
            }

            if (BattleManager.Instance)
                BattleManager.Instance.InverseTeam(gameObject);
        }
    }
}
