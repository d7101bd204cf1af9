/*
 * Turns the aimed transform toward the targeted position plus aimOffset, by at most rotateSpeed
 * degrees per second, on each Update. The direction is taken in the parent's local space and
 * masked by aimAxis, so the object can be limited to turning around chosen axes; the context menu
 * entries set that mask.
 */
using UnityEngine;

namespace TDCore
{
	///targeted and aimed should be on the same pivot point!
	public partial class Aim : MonoBehaviour
	{
		public Transform targeted;
		public Transform aimed;

		[Range(0, 360)]
		public float rotateSpeed = 360.0f;

		protected virtual void Update()
		{
			Aiming(Time.deltaTime);
		}

		protected virtual void Aiming(float deltaTime)
		{
			if (!enabled)
				return;

			if (targeted == null)
				return;

			if (aimed == null)
				return;

			Vector3 targetDirection = targeted.position + aimOffset - aimed.transform.position;
			Vector3 upVector = Vector3.up;

			if (aimed.parent != null)
			{
				targetDirection = aimed.parent.InverseTransformDirection(targetDirection);
				upVector = aimed.parent.up;
			}

			targetDirection.x *= aimAxis.x;
			targetDirection.y *= aimAxis.y;
			targetDirection.z *= aimAxis.z;

			// Masking can zero the whole direction, for example when the target sits straight
			// above and only Y is masked out, so the step is skipped.
			if (targetDirection == Vector3.zero)
				return;

			Quaternion targetRotation = Quaternion.LookRotation(targetDirection, upVector);

			// At 360 degrees per second and a 0.02 s frame, the turn is capped at 7.2 degrees for
			// that frame.
			aimed.localRotation = Quaternion.RotateTowards(aimed.localRotation, targetRotation, rotateSpeed * deltaTime);
		}

		[ContextMenu("aim all")]
		protected void InitAimAll()
		{
			aimAxis = Vector3.one;
		}

		[ContextMenu("aim X, rotate up-down")]
		protected void InitAimX()
		{
			aimAxis = new Vector3(0, 1, 1);
		}

		[ContextMenu("aim Y, rotate left-right")]
		protected void InitAimY()
		{
			aimAxis = new Vector3(1, 0, 1);
		}
	}
}
