/*
 * Tracks whether one unit is selected through taps and drags from the shared pointer selector, and
 * shows the matching set of markers. A tap on the unit's collider toggles selection and shows the
 * tap markers. A drag that starts on the collider selects the unit and shows the drag markers, and
 * ending any drag clears both. A dead owner, found through a Health in the parent chain, can never
 * be selected. Handlers are attached in OnEnable and detached in OnDisable, and both hide every
 * marker.
 */
using UnityEngine;
using System.Collections;

namespace TDCore
{
    public partial class UISelectable : MonoBehaviour
    {
        public bool Selected { get; private set; }

        public Collider body;

        /// <summary>
        /// Cached in Awake; it is null when no parent has a Health, and then the unit can always be
        /// selected.
        /// </summary>
        private Health ownerHealth;

        /// <summary>
        /// A null array is ignored.
        /// </summary>
        private void SetMarkersActive(GameObject[] markers, bool newValue)
        {
            if (markers != null)
            {
                for (int i = 0; i < markers.Length; i++)
                {
                    markers[i].SetActive(newValue);
                }
            }
        }

        /// <summary>
        /// Waits until the end of the current frame before running the action; a null action is
        /// skipped.
        /// </summary>
        private IEnumerator DoAtNextFrame(System.Action action)
        {
            yield return new WaitForEndOfFrame();

            if (action != null)
            {
                action();
            }
        }

        void OnSelection(PointerSelector.Event e)
        {
            // Tapping this collider flips the state; tapping anything else always clears it.
            Selected = e.startHitObject.collider == body ? !Selected : false;

            if (ownerHealth != null && !ownerHealth.IsAlive)
            {
                Selected = false;
            }

            SetMarkersActive(dragMarkers, false);
            SetMarkersActive(tapMarkers, Selected);
        }

        void Awake()
        {
            ownerHealth = GetComponentInParent<Health>();
        }

        void OnDragStart(PointerSelector.Event e)
        {
            // Unlike a tap, a drag start never toggles: it selects the unit only when the drag
            // began on this collider.
            Selected = e.startHitObject.collider == body;

            if (ownerHealth != null && !ownerHealth.IsAlive)
            {
                Selected = false;
            }

            SetMarkersActive(tapMarkers, false);
            // The drag markers read Selected at the end of the frame, so they reflect whatever
            // value it holds by then.
            StartCoroutine(DoAtNextFrame(() =>
            {
                SetMarkersActive(dragMarkers, Selected);
            }));
        }

        void OnDragEnd(PointerSelector.Event e)
        {
            Selected = false;
            SetMarkersActive(dragMarkers, false);
            SetMarkersActive(tapMarkers, false);
        }

        void OnEnable()
        {
            if (PointerSelector.Instance)
            {
                PointerSelector.Instance.OnTap.AddListener(OnSelection);
                PointerSelector.Instance.OnDragStart.AddListener(OnDragStart);
                PointerSelector.Instance.OnDragEnd.AddListener(OnDragEnd);

            }
            SetMarkersActive(dragMarkers, false);
            SetMarkersActive(tapMarkers, false);
        }

        void OnDisable()
        {
            if (PointerSelector.Instance)
            {
                PointerSelector.Instance.OnTap.RemoveListener(OnSelection);
                PointerSelector.Instance.OnDragStart.RemoveListener(OnDragStart);
                PointerSelector.Instance.OnDragEnd.RemoveListener(OnDragEnd);
            }
            SetMarkersActive(dragMarkers, false);
            SetMarkersActive(tapMarkers, false);
        }
    }
}
