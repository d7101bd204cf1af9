/*
 * Closes the multiplayer room on a Button click by raising OnToggleMultiplayerRoom with false, if
 * GUIEvents exists.
 */
using UnityEngine;
using UnityEngine.UI;
using TDCore;

[RequireComponent (typeof(Button))]
public class UIButtonCloseMultiplayerRoom : MonoBehaviour
{
	void Start()
	{
		Button btn = GetComponent<Button>();

		if (btn != null)
			btn.onClick.AddListener(OnButtonClose);
	}

	void OnButtonClose()
	{
		var events = GUIEvents.Instance;

		if (events != null)
			events.OnToggleMultiplayerRoom.Invoke(false);
	}
}
