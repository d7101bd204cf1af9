/*
 * Shield ability. When the server's RpcExecute reaches each client, a coroutine spawns the effect
 * and adds four armors to the owner's health (electric, fire, laser, physical), each with
 * saveRatio 1. It then waits duration seconds and removes them. The duration comes from upgrades,
 * indexed by level, and falls back to the duration field.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

namespace TDCore
{
	public class AbilityShield : AbilityActive
	{
		public float duration;
		public float[] upgrades;
		List<Health.Armor> armorsAdded = new List<Health.Armor>();

		/// <summary>
		/// Example: upgrades {3, 5} gives 5 at level 1 and the duration field at level 2. Since
		/// Init overwrites duration, that fallback is whatever the last Init set.
		/// </summary>
		public float GetUpgrade(int level)
		{
			if(upgrades != null)
			{
				if(upgrades.Length > level)
				{
					return upgrades[level];
				}
			}
		
			return duration;
		}

		public override float GetFloatValue(int level, GameObject owner)
		{
			return GetUpgrade(level);
		}

		public override void Init(int level, GameObject owner)
		{
			base.Init(level, owner);

			duration = GetUpgrade(level);
		}

		#region Server Calls

		[ClientRpc]
		protected override void RpcExecute()
		{
			StartCoroutine(DoShield());
		}

		protected virtual void MakeEffect()
		{
			if (effectPrefab != null)
			{
				GameObject effObj = Instantiate(effectPrefab, transform, false);
				FadingParticles fp = effObj.GetComponentInChildren<FadingParticles>();
				if (fp != null)
				{
					// Gives the particles the shield's duration as their seconds.
					fp.seconds = duration;
					fp.linkedGameObject = fp.gameObject;
				}
			}
		}

		protected virtual void BeforeShield()
		{
			MakeEffect();
			if (ownerHealth != null)
			{
				armorsAdded.Add(ownerHealth.GetArmor(Health.ChangeCause.DamageElectric, true));
				armorsAdded.Add(ownerHealth.GetArmor(Health.ChangeCause.DamageFire, true));
				armorsAdded.Add(ownerHealth.GetArmor(Health.ChangeCause.DamageLaser, true));
				armorsAdded.Add(ownerHealth.GetArmor(Health.ChangeCause.DamagePhysical, true));

				foreach (Health.Armor a in armorsAdded)
					a.saveRatio = 1.0f;
			}
		}

		protected virtual void AfterShield()
		{
			if (ownerHealth != null)
			{
				ownerHealth.currentGrade.RemoveArmor(armorsAdded);
				// Cleared so the next shield starts from an empty list.
				armorsAdded.Clear();
			}
		}

		IEnumerator DoShield()
		{
			BeforeShield();
			yield return new WaitForSeconds(duration);
			AfterShield();
		}
		#endregion
	}
}
