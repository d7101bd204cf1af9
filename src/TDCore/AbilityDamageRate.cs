/*
 * One-time ability that applies its level to the owner's Damage and Attack components. Its value
 * is the owner's damage per second at a level, or the base value when the owner has no Attack.
 */
using UnityEngine;

namespace TDCore
{
	public class AbilityDamageRate : AbilityOneTime
	{
		public override float GetFloatValue(int level, GameObject owner)
		{
			Attack attack = owner.GetComponent<Attack>();
			if (attack)
				return attack.GetDamagePerSecond(level);
			else
				return base.GetFloatValue(level, owner);
		}

		public override void Init(int level, GameObject owner)
		{
			base.Init(level, owner);

			if (Owner == null)
				return;

			var damage = Owner.GetComponent<Damage>();
			if (damage)
				damage.ApplyLevel(level);

			var attack = Owner.GetComponent<Attack>();
			if (attack)
				attack.ApplyLevel(level);
		}
	}
}
