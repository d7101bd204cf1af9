/*
 * Applies a temporary move-speed ratio to each hit unit and can spawn a particle effect at the
 * unit that fades over the same duration. The upgrade entry chosen by ApplyLevel supplies both the
 * ratio and the duration.
 */
using System;

using UnityEngine;

namespace TDCore {
	public partial class ChangeMoveSpeed : Executable, IUpgradableComponent {

		[SerializeField]
		Params[] upgrades;

		int upgradeIndex;

		public float Ratio { get { return upgrades[upgradeIndex].ratio; } }
		public float Duration { get { return upgrades[upgradeIndex].duration; } }

		protected override bool Execute(Health unitHealth) {
			TemporaryMoveSpeed tmpMove = unitHealth.gameObject.GetComponent<TemporaryMoveSpeed>();
			if (tmpMove) {
				// Stopping the effect already on the unit before Run restarts it, so a second
				// effect is not stacked on top.
				tmpMove.Stop();
			} else {
				tmpMove = unitHealth.gameObject.AddComponent<TemporaryMoveSpeed>();
			}
			tmpMove.Run(Duration, Ratio);
			if(_prefabVfx != null) {
				GameObject particle = Instantiate(_prefabVfx);
				var fadingParticles = particle.GetComponent<FadingParticles>();
				if (fadingParticles != null) {
					fadingParticles.seconds = Duration;
					fadingParticles.linkedGameObject = unitHealth.gameObject;
				}
				particle.transform.position = unitHealth.transform.position;
			}
			return true;
		}

		public void ApplyLevel(int level) {
			// Clamps into the upgrades range, so level 7 with three entries selects index 2.
			upgradeIndex = Mathf.Clamp(level, 0, upgrades.Length - 1);
		}

		[Serializable]
		public class Params {
			[Range(0, 10)]
			public float ratio = 1;
			[Range(.1f, 10)]
			public float duration = 1;
		}
	}
}
