/*
 * Base for unit actions. Execute raises OnExecute, then runs the subclass's per-target Execute on
 * each unit in the Sight on the same object, or runs it once with null when there is no Sight.
 */
using UnityEngine;

namespace TDCore {
	public abstract class Executable : MonoBehaviour {

		public UnityEventCustom OnExecute = new UnityEventCustom();
		protected Sight sight;

		public virtual bool RequireTarget { get { return sight != null; } }
		public virtual bool Continuous { get { return false; } }

		public Sight GetSight() {
			return sight;
		}
		protected abstract bool Execute(Health unitHealth);

		protected virtual void Awake() {
			sight = GetComponent<Sight>();
		}
		public void Execute() {
			if (!enabled) {
				return;
			}
			if(OnExecute != null) {
				OnExecute.Invoke();
			}
			if (RequireTarget) {
				foreach (var unit in sight.InSight) {
					if(unit == null) {
						continue;
					}
					var health = unit.GetComponent<Health>();
					// A true result draws a half-second red debug line to that unit.
					if (Execute(health)) {
						Debug.DrawLine(transform.position, unit.transform.position, Color.red, 0.5f);
					}
				}
			}
			else {
				Execute(null);
			}
		}
	}
}
