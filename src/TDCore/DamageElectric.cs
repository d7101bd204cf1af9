/*
 * Attaches a lightning child to a hit unit, or reuses the one already there by its fixed name. It
 * then sets the lightning's damage rate, jump count and starting point.
 */
using UnityEngine;

namespace TDCore {
	[AddComponentMenu("TDCore/Unit/DamageElectric")]
	public class DamageElectric : Damage {
		public DamageElectricLightning lightningPrefab;
		public Transform lightningStart;
		[Range(1, 10)]
		public int lightningJumpsCount = 3;
		public float lightningDamage = 1;

		protected override bool Execute(Health unitHealth) {
			Transform lightningTransform = unitHealth.transform.Find(DamageElectricLightning.objectName);
			DamageElectricLightning lightning = lightningTransform == null
				? Instantiate(lightningPrefab, unitHealth.transform)
				: lightningTransform.GetComponent<DamageElectricLightning>();
			
			lightning.damage = DamageValue;
			lightning.jumpsLeft = lightningJumpsCount;
			// Without a start transform set, the line starts from this component's own object.
			lightning.lightningFrom = lightningStart != null ? lightningStart : transform;
			return true;
		}
	}
}
