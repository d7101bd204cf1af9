/*
 * Ability that destroys its own GameObject as soon as Start runs.
 */
using UnityEngine;

namespace TDCore
{
	public class AbilityOneTime : AbilityBase
	{
		protected override void Start()
		{
			Destroy(gameObject);
		}
	}
}
