/*
 * One-time ability that applies its level to the owner's Health. Its value is the Health upgrade
 * at a level, or the base value when the owner has no Health.
 */
using UnityEngine;

namespace TDCore
{
	public class AbilityHealth : AbilityOneTime
	{
		public override float GetFloatValue(int level, GameObject owner)
		{
			Health health = owner.GetComponent<Health>();
			if (health)
				return health.GetUpgrade(level);
			else
				return base.GetFloatValue(level, owner);
		}

		public override void Init(int level, GameObject owner)
		{
			base.Init(level, owner);

			if (Owner == null)
				return;

			Health health = Owner.GetComponent<Health>();
			if (health)
				health.ApplyLevel(level);
		}
	}
}
