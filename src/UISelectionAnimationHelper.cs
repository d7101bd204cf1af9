/*
 * Fires the Animator's Blink trigger on request, and does nothing without an Animator.
 */
using UnityEngine;

public class UISelectionAnimationHelper : MonoBehaviour
{
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }
    public void DoBlink()
    {
        if (_animator != null)
        {
            _animator.SetTrigger("Blink");
        }
    }
}
