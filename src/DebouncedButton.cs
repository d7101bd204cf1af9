/*
 * A UI Button that ignores further clicks for debounce seconds after each accepted click, using a
 * busy flag that a coroutine clears.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[AddComponentMenu("UI/DebouncedButton", 30)]
public class DebouncedButton : Button
{
    public float debounce = 2f;

    private bool busy = false;

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (busy) return;

        base.OnPointerClick(eventData);
        // Set after the base call, so the accepted click's own listeners still run.
        busy = true;
        StartCoroutine(BusyCoroutine());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Disabling stops the coroutine that would end the debounce.
        busy = false;
    }

    IEnumerator BusyCoroutine()
    {
        yield return new WaitForSeconds(debounce);
        busy = false;
    }
}
