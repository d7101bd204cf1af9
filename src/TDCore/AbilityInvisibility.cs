/*
 * Shield ability that plays the effect before shielding and moves the owner's first child collider
 * object to invisibleLayer. It restores that object's layer after the shield ends.
 */
using UnityEngine;

namespace TDCore
{
	public class AbilityInvisibility : AbilityShield
	{
		public int invisibleLayer;
		private Collider ownerCollider;
		private int _savedOwnerLayer;

		public override void Init(int level, GameObject owner)
		{
			base.Init(level, owner);

			if (Owner == null)
				return;

			ownerCollider = Owner.GetComponentInChildren<Collider>();
		}

		protected override void BeforeShield()
		{
			MakeEffect();
			if (ownerCollider != null)
			{
				_savedOwnerLayer = ownerCollider.gameObject.layer;
				ownerCollider.gameObject.layer = invisibleLayer;
			}
		}

		protected override void AfterShield()
		{
			base.AfterShield();
			if (ownerCollider != null)
			{
				// This restores the layer saved in BeforeShield. If BeforeShield never ran,
				// _savedOwnerLayer still holds its default of 0.
				ownerCollider.gameObject.layer = _savedOwnerLayer;
			}
		}
	}
}
