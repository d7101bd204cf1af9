/*
 * Active ability that fires the Damage component on its own object repeatedly. Init applies the
 * level to that Damage and to the volley size. Each execution runs a coroutine that calls
 * Damage.Execute spawnsPerVolley times, waiting spawnsDelay seconds after each call, but only when
 * the Damage has at least one target in sight.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

namespace TDCore
{
	public class AbilityDamageSpawn : AbilityActive, IUpgradableComponent
	{
		private Damage _damage;

		public int[] upgrades;
		public int spawnsPerVolley = 1;
		public float spawnsDelay = 0.3f;

		public void ApplyLevel(int level)
		{
			spawnsPerVolley = GetUpgrade(level);
		}
		
		/// <summary>
		/// Returns the upgrades entry for the level, or keeps the current spawnsPerVolley when the
		/// array is null or too short. For example, with upgrades {1,2,3} at level 3 the count is
		/// left unchanged.
		/// </summary>
		public int GetUpgrade(int level)
		{
			if(upgrades != null)
			{
				if(upgrades.Length > level)
				{
					return upgrades[level];
				}
			}
		
			return spawnsPerVolley;
		}

		public override void Init(int level, GameObject owner)
		{
			base.Init(level, owner);

			_damage = GetComponent<Damage>();
			if (_damage)
				_damage.ApplyLevel(level);

			ApplyLevel(level);
		}

		public override float GetFloatValue(int level, GameObject owner)
		{
			Damage damage = GetComponent<Damage>();
			if(damage != null)
				return damage.GetUpgrade(level);

			return base.GetFloatValue(level, owner);
		}

		#region Server Calls

		[ClientRpc]
		protected override void RpcExecute()
		{
			if (_damage == null || _damage.GetSight().InSight.Count==0)
				return;
			StartCoroutine(Volley());
		}

		IEnumerator Volley()
		{
			int spawns = spawnsPerVolley;
			while (spawns > 0)
			{
				_damage.Execute();
				yield return new WaitForSeconds(spawnsDelay);
				--spawns;
			}
		}

		#endregion
	}
}
