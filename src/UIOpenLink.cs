/*
 * Opens a given URL with Application.OpenURL, for use from UI events.
 */
using UnityEngine;

public class UIOpenLink : MonoBehaviour
{
    public void OpenLink(string url)
    {
        Application.OpenURL(url);
    }
}
