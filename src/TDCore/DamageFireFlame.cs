/*
 * Burns its parent unit's Health at damage per second on each fixed step and destroys itself once
 * the remaining duration drops below zero. It disables itself when there is no Health above it.
 */
using UnityEngine;

namespace TDCore {
	public class DamageFireFlame : MonoBehaviour {
		public const string objectName = "Flame";

		public float duration;
		public float damage;

		Health health;

		protected virtual void Awake() {
			name = objectName;
			health = GetComponentInParent<Health>();
			if (health == null) {
				enabled = false;
			}
		}

		public virtual void FixedUpdate() {
			health.Change(-damage * Time.fixedDeltaTime, Health.ChangeCause.DamageFire);
			duration -= Time.fixedDeltaTime;
			if (duration < 0) {
				FinishFire();
			}
		}

		public void FinishFire() {
			Destroy(gameObject);
		}
	}
}
