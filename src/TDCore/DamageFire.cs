/*
 * Attaches or refreshes a flame on a hit unit. The flame's remaining time only grows, and its
 * per-second damage is DamageValue divided by the parent Attack's period.
 */
using UnityEngine;

namespace TDCore {
	[AddComponentMenu("TDCore/Unit/DamageFire")]
	public class DamageFire : Damage {
		public DamageFireFlame flamePrefab;
		public float flameDuration = 1;

		protected override bool Execute(Health unitHealth) {
			Transform flameTransform = unitHealth.transform.Find(DamageFireFlame.objectName);
			DamageFireFlame flame = flameTransform == null
				? Instantiate(flamePrefab, unitHealth.transform)
				: flameTransform.GetComponent<DamageFireFlame>();

			flame.duration = Mathf.Max(flame.duration, flameDuration);
			flame.damage = DamageValue / GetComponentInParent<Attack>().AttackPeriod;
			return true;
		}
	}
}
