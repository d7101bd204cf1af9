/*
 * Passive ability that drives an Inspiration component on its own object rather than on the owner.
 * Init applies the level to it. Each health change passed to OnHealthChanged enables the
 * Inspiration while the owner is alive and disables it otherwise.
 */
using UnityEngine;

namespace TDCore
{
	public class AbilityInspiration : AbilityPassive
	{
		private Inspiration inspiration;

		public override void Init(int level, GameObject owner)
		{
			base.Init(level, owner);
			if (Owner == null)
				return;

			inspiration = GetComponent<Inspiration>();
			if (inspiration)
				inspiration.ApplyLevel(level);
		}

		protected override void OnHealthChanged(float delta, Health current, Health.ChangeCause cause)
		{
			if (inspiration)
				inspiration.enabled = current.IsAlive;
		}

		public override float GetFloatValue(int level, GameObject owner)
		{
			Inspiration inspiration = GetComponent<Inspiration>();
			if (inspiration != null)
				return inspiration.GetUpgrade(level);

			return base.GetFloatValue(level, owner);
		}
	}
}
