/*
 * Base for damage effects. It holds a base damage amount, which a per-level upgrade value replaces
 * when one exists, and scales it by an inspiration factor that other code sets.
 */
using System;
using UnityEngine;

namespace TDCore {
	[RequireComponent(typeof(Sight))]
	public abstract class Damage : Executable, IUpgradableComponent, Inspiration.IInspirable {

		[Range(-10, 10)]
		public float damage = 1;
		public float[] upgrades;
		private float inspirationFactor = 1;

		public float InspirationFactor {
			get {
				return inspirationFactor;
			}

			set {
				inspirationFactor = value;
			}
		}

		public float DamageValue {
			get {
				return damage * InspirationFactor;
			}
		}

		public void ApplyLevel(int level) {
			damage = GetUpgrade(level);
		}

		public float GetUpgrade(int level) {
			// A level past the end of the array keeps the current damage unchanged.
			if(upgrades != null && upgrades.Length > level) {
				return upgrades[level];
			}
			return damage;
		}
	}
}
