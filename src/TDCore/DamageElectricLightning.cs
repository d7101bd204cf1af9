/*
 * Drains health from its parent unit on each fixed step and draws a line to its source. After each
 * duration it hops to the nearest other object in the team list named by the parent's tag, until
 * its jumps run out.
 */
using UnityEngine;

namespace TDCore {
	[RequireComponent(typeof(LineRenderer))]
	public class DamageElectricLightning : MonoBehaviour {
		public const string objectName = "Lightning";

		public float duration = .25f;
		public float damage;
		public int jumpsLeft;
		public Transform lightningFrom;

		float jumpTime;

		Health health;
		LineRenderer lineRenderer;
		
		protected virtual void Awake() {
			// The fixed name lets DamageElectric find an existing lightning under a unit and reuse
			// it.
			name = objectName;
			lineRenderer = GetComponent<LineRenderer>();
			lineRenderer.positionCount = 2;

			health = GetComponentInParent<Health>();
			if (health == null) {
				// With no Health above it, the component stops receiving updates.
				enabled = false;
			}
		}

		public virtual void FixedUpdate() {
			health.Change(-damage * Time.fixedDeltaTime, Health.ChangeCause.DamageElectric);
			lineRenderer.SetPosition(0, transform.position);
			if (lightningFrom == null) {
				// With no source, the line ends at a random point on a unit sphere around it,
				// chosen again each step.
				lineRenderer.SetPosition(1, transform.position + Random.onUnitSphere);
			}
			else {
				lineRenderer.SetPosition(1, lightningFrom.position);
			}
			jumpTime += Time.fixedDeltaTime;
			if(jumpTime > duration) {
				jumpTime -= duration;
				// The decrement comes after the check, so with jumpsLeft 3 it jumps three times,
				// and the fourth elapsed duration destroys it.
				if (jumpsLeft-- > 0) {
					Jump();
				}
				else {
					Destroy(gameObject);
				}
			}
		}

		void Jump() {
			if (BattleManager.Instance == null || PlayerController.LocalInstance == null) {
				return;
			}
			var enemies = BattleManager.Instance.GetTeam(transform.parent.tag);
			var currentTarget = transform.parent.gameObject;
			float minDistSqr = float.MaxValue;
			GameObject nearestEnemy = null;
			foreach (var enemy in enemies) {
				if (enemy != currentTarget) {
					var distSqr = (transform.position - enemy.transform.position).sqrMagnitude;
					if (distSqr < minDistSqr) {
						minDistSqr = distSqr;
						nearestEnemy = enemy;
					}
				}
			}
			if (nearestEnemy == null) {
				Destroy(gameObject);
				return;
			}
			lightningFrom = transform.parent;
			// Passing false keeps the local offset, so it sits at the same relative spot on the
			// new target.
			transform.SetParent(nearestEnemy.transform, false);
			health = GetComponentInParent<Health>();
		}
	}
}
