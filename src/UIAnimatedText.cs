/*
 * A text whose changes may be animated (trigger "change" on its Animator, if any).
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAnimatedText : MonoBehaviour
{
    public Text text;

    public void SetValue(string value, bool animate)
    {
        text.text = value;
        var animator = GetComponent<Animator>();
        if (animate && animator) animator.SetTrigger("change");
    }
}
