/*
 * Draws a drag guide for a selected unit: while a drag is active, a marker follows the ground
 * point under the pointer, and a line from a pivot stretches and turns toward it. DragUpdate is
 * hooked to the shared pointer selector's drag-start and drag-move events in Awake and unhooked in
 * OnDestroy. It does nothing unless the linked selectable reports Selected.
 */
using UnityEngine;

namespace TDCore
{
    public partial class UIPointerNavigation : MonoBehaviour
    {
        public UISelectable selectable;

        /// <summary>
        /// Distance in world units cut from the line's length, so the line stops short of the
        /// marker; the length never goes below zero.
        /// </summary>
        public float targetLineLengthOffset = 1;

        void Awake()
        {
            var pointerSelector = PointerSelector.Instance;

            // Listeners are attached only if the selector already exists when Awake runs.
            if (pointerSelector != null)
            {
                pointerSelector.OnDragStart.AddListener(DragUpdate);
                pointerSelector.OnDragMove.AddListener(DragUpdate);
            }
        }

        void OnDestroy()
        {
            var pointerSelector = PointerSelector.Instance;

            if (pointerSelector != null)
            {
                pointerSelector.OnDragStart.RemoveListener(DragUpdate);
                pointerSelector.OnDragMove.RemoveListener(DragUpdate);
            }
        }

        void DragUpdate(PointerSelector.Event e)
        {
            var pointerSelector = PointerSelector.Instance;

            // A missing marker, pivot or line, a non-drag event or an unselected unit makes the
            // update a no-op.
            if (pointerSelector == null || !e.dragging || targetMarker == null || targetLinePivot == null || targetLine == null || !selectable.Selected) return;

            var pivotTransform = targetLinePivot.transform;
            var lineTransform = targetLine.transform;
            var markerTransform = targetMarker.transform;

            markerTransform.position = e.hitGround.point;

            // A marker 5 units from the pivot with the default offset of 1 gives a length of 4; at
            // 0.5 units the length clamps to 0.
            float lineLength = Mathf.Max(0, (markerTransform.position - pivotTransform.position).magnitude - targetLineLengthOffset);
            Quaternion rotationTarget = Quaternion.LookRotation(targetMarker.transform.localPosition - pivotTransform.localPosition);

            // Only the yaw of the look rotation is used; the pivot keeps its own x and z angles,
            // so the line turns flat around the vertical axis.
            pivotTransform.localRotation = Quaternion.Euler(pivotTransform.localRotation.eulerAngles.x, rotationTarget.eulerAngles.y, pivotTransform.localRotation.eulerAngles.z);
            // The length goes into the y scale, while x and z keep their current values.
            lineTransform.localScale = new Vector3(lineTransform.localScale.x, lineLength, lineTransform.localScale.z);
        }

    }
}
