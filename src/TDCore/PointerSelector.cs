/*
 * Turns touches (or the mouse, while no touch has been seen) into pointer events. A touch that
 * begins over UI only reports OnTapUI when it ends. Others raycast from Camera.main into the ground
 * and object layers: OnTouchBegan at once, then OnDragStart / OnDragMove once the pointer has moved
 * past dragThreshold pixels, and OnDragEnd or OnTap when it lifts. The Event object of a touch is
 * the same for its whole life, so listeners may keep it and set its handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TDCore
{
    public class PointerSelector : MonoBehaviour
    {
        /// <summary>
        /// There is one record per finger, kept in events from Began until Ended or Canceled. The
        /// same object is passed to every callback of that touch.
        /// </summary>
        public class Event
        {
            public int id;
            public bool dragging;
            /// <summary> Whoever claimed this touch (set by listeners), null if nobody. </summary>
            public object handler;
            public Touch startTouch, touch;
            /// <summary>
            /// A hit is default(RaycastHit), whose collider is null, when there is no main camera
            /// or nothing was hit. startHitObject is taken only at Began, while hitGround is
            /// refreshed on every later phase.
            /// </summary>
            public RaycastHit startHitGround, hitGround, startHitObject;
            public Vector2 canvasPoint;
            /// <summary>
            /// Set at Began and never rechecked. A touch that starts over UI and then moves off it
            /// still gets no raycasts or drag events.
            /// </summary>
            internal bool overUI;
        }

        public class UnityEventPointer : UnityEvent<Event> { }

        public readonly UnityEventPointer OnTouchBegan = new UnityEventPointer();
        public readonly UnityEventPointer OnTap = new UnityEventPointer();
        public readonly UnityEventPointer OnDragStart = new UnityEventPointer();
        public readonly UnityEventPointer OnDragMove = new UnityEventPointer();
        public readonly UnityEventPointer OnDragEnd = new UnityEventPointer();
        public readonly UnityEventGameObject OnTapUI = new UnityEventGameObject();

        public LayerMask groundLayers = ~0;
        public LayerMask objectsLayers = ~0;
        /// <summary>
        /// The check uses the straight distance from the start position, not the path length.
        /// Starting at (100, 100), a move to (106, 108) is exactly 10 and does not start a drag;
        /// (107, 108) is about 10.6 and does.
        /// </summary>
        public float dragThreshold = 10f;

        private static PointerSelector _instance;
        public static PointerSelector Instance
        {
            // Finds the component on first use when no Awake has stored one yet.
            get { return _instance ? _instance : (_instance = FindObjectOfType<PointerSelector>()); }
        }

        private readonly Dictionary<int, Event> events = new Dictionary<int, Event>();
        private bool touchInput;

        private void Awake()
        {
            _instance = this;
        }

        private void OnDestroy()
        {
            if (_instance == this) _instance = null;
        }

        private void Update()
        {
            // This flag is sticky: after the first frame with any touch, the mouse is ignored for
            // the rest of this component's life.
            touchInput |= Input.touchCount > 0;
            if (touchInput)
            {
                for (int i = 0; i < Input.touchCount; i++)
                    Process(Input.GetTouch(i));
            }
            else if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
            {
                // The mouse acts as finger -1. Button down maps to Began, button up to Ended, and
                // a held button to Moved every frame; Stationary is never produced for it.
                Process(new Touch
                {
                    fingerId = -1,
                    position = Input.mousePosition,
                    phase = Input.GetMouseButtonDown(0) ? TouchPhase.Began : Input.GetMouseButtonUp(0) ? TouchPhase.Ended : TouchPhase.Moved
                });
            }
        }

        private void Process(Touch touch)
        {
            Event e;
            if (touch.phase == TouchPhase.Began)
            {
                // A new Began replaces any record left under the same finger id.
                events[touch.fingerId] = e = new Event { id = touch.fingerId, startTouch = touch, touch = touch, canvasPoint = touch.position };
                e.overUI = EventSystem.current && EventSystem.current.IsPointerOverGameObject(touch.fingerId);
                if (e.overUI) return;
                e.startHitGround = e.hitGround = Raycast(touch.position, groundLayers);
                e.startHitObject = Raycast(touch.position, objectsLayers);
                OnTouchBegan.Invoke(e);
                return;
            }
            // Moves for a finger whose Began was not seen are ignored.
            if (touch.phase == TouchPhase.Stationary || !events.TryGetValue(touch.fingerId, out e))
                return;

            bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            // The record is removed before the handlers run, but they still receive e.
            if (ended) events.Remove(touch.fingerId);
            e.touch = touch;
            e.canvasPoint = touch.position;
            if (e.overUI)
            {
                if (touch.phase == TouchPhase.Ended)
                    OnTapUI.Invoke(EventSystem.current ? EventSystem.current.currentSelectedGameObject : null);
                return;
            }

            e.hitGround = Raycast(touch.position, groundLayers);
            if (ended)
            {
                // A Canceled touch that never dragged raises nothing.
                if (e.dragging) OnDragEnd.Invoke(e);
                else if (touch.phase == TouchPhase.Ended) OnTap.Invoke(e);
            }
            else if (e.dragging)
                OnDragMove.Invoke(e);
            else if ((touch.position - e.startTouch.position).magnitude > dragThreshold)
            {
                e.dragging = true;
                OnDragStart.Invoke(e);
            }
        }

        private static RaycastHit Raycast(Vector2 screenPoint, LayerMask layers)
        {
            RaycastHit hit;
            var camera = Camera.main;
            if (camera && Physics.Raycast(camera.ScreenPointToRay(screenPoint), out hit, float.MaxValue, layers.value))
                return hit;
            return default(RaycastHit);
        }
    }
}
