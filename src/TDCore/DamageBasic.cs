/*
 * Deals damage to a unit, scaled by a curve over the time since this component first hit that
 * unit. Continuous mode spreads the value per second across fixed steps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TDCore {
	/// <summary>
	///Nonlinear damage over time.
	/// </summary>
	[AddComponentMenu("TDCore/Unit/DamageBasic")]
	public class DamageBasic : Damage {
		[SerializeField]
		bool continuous;
		[SerializeField]
		Health.ChangeCause type;
		[SerializeField, Tooltip("Damage will be multiplied by curve")]
		AnimationCurve damageCurve = AnimationCurve.Constant(0, 1, 1);

		Dictionary<Health, float> startDamageTimes = new Dictionary<Health, float>();

		public override bool Continuous { get { return continuous; } }

		protected override void Awake() {
			base.Awake();
			// ClampForever holds the curve at its last key value once the elapsed time passes its
			// end.
			damageCurve.postWrapMode = WrapMode.ClampForever;
		}

		protected override bool Execute(Health unitHealth) {
			// Negative damage heals, so a unit that is already full is skipped.
			if (unitHealth == null || !unitHealth.IsAlive || (unitHealth.IsFull && damage < 0)) {
				return false;
			}
			float startDamageTime;
			if (!startDamageTimes.TryGetValue(unitHealth, out startDamageTime)) {
				// The first hit records a start time for each unit, and the curve is evaluated
				// from that time.
				startDamageTimes[unitHealth] = startDamageTime = Time.fixedTime;
			}
			// Continuous with DamageValue 2 and a 0.02 s step gives 0.04 per step, multiplied by
			// the curve value.
			float dmg = (Continuous ? DamageValue * Time.fixedDeltaTime : DamageValue) * damageCurve.Evaluate(Time.fixedTime - startDamageTime);
			unitHealth.Change(-dmg, type);
			return true;
		}
	}
}
