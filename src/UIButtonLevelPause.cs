/*
 * Opens the pause menu on a Button click by raising OnTogglePauseMenu with true, if GUIEvents
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;
using TDCore;

public class UIButtonLevelPause : MonoBehaviour
{
	void Start()
	{
		Button btn = GetComponent<Button>();

		if (btn != null)
			btn.onClick.AddListener(OnButtonClick);
	}

	void OnButtonClick()
	{
		var events = GUIEvents.Instance;

		if (events != null)
        {
            events.OnTogglePauseMenu.Invoke(true);
        }
	}
}
