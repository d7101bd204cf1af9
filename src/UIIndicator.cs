using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an integer value (and its maximum, where the indicator has a text for it). Subclasses give
/// Value and MaxValue and call UpdateUI when they change.
/// </summary>
public abstract class UIIndicator : MonoBehaviour
{
    public Text valueText;
    [Tooltip("optional; empty while the maximum is unbounded")]
    public Text maxValueText;

    public abstract int Value { get; }
    public abstract int MaxValue { get; }

    protected virtual void Start()
    {
        UpdateUI();
    }

    protected void UpdateUI()
    {
        valueText.text = Value.ToString();
        if (maxValueText != null)
            maxValueText.text = MaxValue < int.MaxValue ? MaxValue.ToString() : string.Empty;
    }
}
