/*
 * Passive ability that uses the Attack and Damage components on its own object. Init applies the
 * level to both. Each health change switches the Attack on while the owner is alive and off
 * otherwise. Its value is the Attack's damage per second at a level, negated.
 */
using UnityEngine;

namespace TDCore
{
	public class AbilityRepairBrigade : AbilityPassive
	{
		private Attack _attack;
		private Damage _damage;

		public override float GetFloatValue(int level, GameObject owner)
		{
			Attack attack = GetComponent<Attack>();
			if (attack)
				return -attack.GetDamagePerSecond(level);
			else
				return base.GetFloatValue(level, owner);
		}

		public override void Init(int level, GameObject owner)
		{
			base.Init(level, owner);
			if (Owner == null)
				return;

			_attack = GetComponent<Attack>();
			if (_attack)
				_attack.ApplyLevel(level);

			_damage = GetComponent<Damage>();
			if (_damage)
				_damage.ApplyLevel(level);
		}

		protected override void OnHealthChanged(float delta, Health current, Health.ChangeCause cause)
		{
			if(_attack)
			{
				if(current.IsAlive && !_attack.enabled)
					_attack.enabled = true;
				if(!current.IsAlive && _attack.enabled)
					_attack.enabled = false;
			}
		}
	}
}
