/*
 * A UI element that appears and goes away: Open activates it (trigger "open" on its Animator, if
 * any), Close plays "close" and deactivates it after closeDuration, Deactivate hides it at once.
 */
using UnityEngine;

public class UIAnimatedAppearance : MonoBehaviour
{
    public float closeDuration = 0.5f;

    public virtual void Open()
    {
        CancelInvoke("Deactivate");
        gameObject.SetActive(true);
        var animator = GetComponent<Animator>();
        if (animator) animator.SetTrigger("open");
    }

    public virtual void Close()
    {
        if (!gameObject.activeInHierarchy) return;
        var animator = GetComponent<Animator>();
        if (animator) animator.SetTrigger("close");
        Invoke("Deactivate", closeDuration);
    }

    public void Deactivate()
    {
        CancelInvoke("Deactivate");
        gameObject.SetActive(false);
    }
}
