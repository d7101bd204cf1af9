/*
 * Damage-spawn ability whose value is the spawns per volley at a level.
 */
using UnityEngine;

namespace TDCore
{
	public class AbilityRocketVolley : AbilityDamageSpawn
	{
		public override float GetFloatValue(int level, GameObject owner)
		{
			return GetUpgrade(level);
		}
	}
}
