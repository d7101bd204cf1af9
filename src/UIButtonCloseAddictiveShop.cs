/*
 * Closes the shop when the Button on this object is clicked, by raising OnToggleShop with false.
 * Nothing happens without a Button or GUIEvents.
 */
using UnityEngine;
using UnityEngine.UI;
using TDCore;

public class UIButtonCloseAddictiveShop : MonoBehaviour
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
            events.OnToggleShop.Invoke(false);
    }
}
