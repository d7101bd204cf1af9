/*
 * Plays soundDown through AudioController for each touch that begins over UI while the selected
 * object has a Button or Toggle; mouse input is not polled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TDCore
{
    public class AnyButtonSound : MonoBehaviour
    {
        public AudioClip soundDown;

        void Update()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Began)
                    CheckPointerAndPlay(touch.fingerId);
            }
        }

        void CheckPointerAndPlay(int pointerId)
        {
            EventSystem eventSys = EventSystem.current;

            if (eventSys == null || !eventSys.IsPointerOverGameObject(pointerId))
                return;

            GameObject selected = eventSys.currentSelectedGameObject;
            // && binds tighter than ||, so this returns when nothing is selected or when the
            // selection has neither component.
            if (selected == null || selected.GetComponent<Button>() == null && selected.GetComponent<Toggle>() == null)
                return;

            AudioController controller = AudioController.Instance;
            if (controller == null)
                return;

            controller.PlaySound(soundDown);
        }
    }
}
