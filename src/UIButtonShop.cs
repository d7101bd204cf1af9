/*
 * Forwards clicks from a Button or Toggle on the same object to GUIEvents.OnToggleShop. A button
 * always asks to show the shop, while a toggle passes its on/off state so it can also hide it. If
 * both components exist, both are wired.
 */
using UnityEngine;
using UnityEngine.UI;

using TDCore;

/// <summary>
/// Broadcasts click events to GUIEvents for showing and hiding shop.
/// </summary>
public class UIButtonShop : MonoBehaviour
{
    void Start()
    {
        var button = GetComponent<Button>();
        if (button != null)
            button.onClick.AddListener(OnButtonClick);

        var toggle = GetComponent<Toggle>();
        if (toggle != null)
            toggle.onValueChanged.AddListener(OnToggleClick);
    }

    void OnButtonClick()
    {
        var guiEvents = Singleton<GUIEvents>.Instance;
        // Nothing is raised when GUIEvents has no instance.
        if (guiEvents)
            guiEvents.OnToggleShop.Invoke(true);
    }

    void OnToggleClick(bool isOn)
    {
        var guiEvents = Singleton<GUIEvents>.Instance;
        if (guiEvents)
            guiEvents.OnToggleShop.Invoke(isOn);
    }
}
