/*
 * Raises GUIEvents.OnCloseAll from a Button click or a Toggle change, using whichever of the two
 * components this object has.
 */
using UnityEngine;
using UnityEngine.UI;
using TDCore;

[RequireComponent (typeof(Button))]
public class UIButtonCloseAll : MonoBehaviour
{
	void Start()
	{
		Button btn = GetComponent<Button>();

		if (btn != null)
			btn.onClick.AddListener(OnButtonClose);

		Toggle toggle = GetComponent<Toggle>();

		if (toggle != null)
			toggle.onValueChanged.AddListener(OnToggleClose);
	}

	/// <summary>
	/// Only switching the toggle on closes everything; switching it off is ignored.
	/// </summary>
	void OnToggleClose(bool isOn)
	{
		if (!isOn)
			return;

		var events = GUIEvents.Instance;

		if (events != null)
			events.OnCloseAll.Invoke();
	}

	void OnButtonClose()
	{
		var events = GUIEvents.Instance;

		if (events != null)
			events.OnCloseAll.Invoke();
	}
}
