/*
 * Wires the Button on this object to a click handler that only writes a log line. No video or
 * reward is shown here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class UIButtonRewardVideo : MonoBehaviour
{
    void Start()
    {
        Button btn = GetComponent<Button>();
        if (btn != null)
            btn.onClick.AddListener(OnButtonClick);
    }

    void OnButtonClick()
    {
        Debug.Log("BUTTON REWARD VIDEO CLICKED");
    }
}
