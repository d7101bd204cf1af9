using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Button with cooldown progress.
/// It has a button and graphic (UI.Image) components, which could be alssigned in editor.
/// Derive from this class and instead of OnClick method use IsCooldown parameter to set cooldown state
/// and override OnClick for click callbacks.
/// </summary>
public class UICooldownButton : MonoBehaviour
{
    public Image icon;
    public Image cooldownProgress;
    public Button button;

    /// <summary>
    /// Notifies subscribers about changes in cooldown state.
    /// </summary>
    public readonly UnityEvent<bool> OnCooldownChanged = new UnityEventBool();

    /// <summary>
    /// Gets or sets a value indicating whether this instance is cooldown.
    /// </summary>
    /// <value><c>true</c> if this instance is cooldown; otherwise, <c>false</c>.</value>
    public bool IsCooldown
    {
        get { return cooldownRoutine != null; }
        set
        {
            if (cooldownRoutine != null)
            {
                StopCoroutine(cooldownRoutine);

                if (cooldownProgress)
                    cooldownProgress.fillAmount = 1;
            }
                
            // Without a cooldown there is nothing to wait for (the routine would end before it is kept).
            value = value && cooldown > 0;
            cooldownRoutine = value ? StartCoroutine(CooldownRoutine()) : null;

            if (button)
            {
                button.interactable = !value;

                if (icon)
                    icon.color = value ? button.colors.disabledColor : button.colors.normalColor;
            }
                
            OnCooldownChanged.Invoke(value);
        }
    }

    protected float cooldown;
    Coroutine cooldownRoutine;

    protected virtual void Awake()
    {
        if (button)
            button.onClick.AddListener(OnClick);
    }

    IEnumerator CooldownRoutine()
    {
        var secondsLeft = cooldown;

        while (secondsLeft > 0)
        {
            if (cooldownProgress)
                cooldownProgress.fillAmount = 1 - secondsLeft / cooldown;

            yield return null;

            secondsLeft -= Time.deltaTime;
        }

        if (cooldownProgress)
            cooldownProgress.fillAmount = 1;

        cooldownRoutine = null;

        // Update button state.
        IsCooldown = false;
    }

    protected virtual void OnClick()
    {
    }
}
