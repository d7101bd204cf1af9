/*
 * One-time ability that applies its level to the owner's Move component. Its value is the Move
 * upgrade at a level, or the base value when the owner has no Move.
 */
using UnityEngine;

namespace TDCore
{
	public class AbilityMoveSpeed : AbilityOneTime
	{
		public override float GetFloatValue(int level, GameObject owner)
		{
			Move move = owner.GetComponent<Move>();
			if (move)
				return move.GetUpgrade(level);
			else
				return base.GetFloatValue(level, owner);
		}

		public override void Init(int level, GameObject owner)
		{
			base.Init(level, owner);

			if (Owner == null)
				return;

			Move move = Owner.GetComponent<Move>();
			if (move)
				move.ApplyLevel(level);
		}
	}
}
