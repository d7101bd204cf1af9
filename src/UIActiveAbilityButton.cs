/*
 * Cooldown button for one active hero ability. Build reads the ability's cooldown and icon from
 * Infos, then links the button to the hero button. The button can be pressed only when neither
 * this ability nor the hero button is cooling down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TDCore;

public class UIActiveAbilityButton : UICooldownButton
{
    string abilityName;
    UIActiveHeroButton heroButton;

    public void Build(string abilityName)
    {
        this.abilityName = abilityName;

        if (NullableSingleton<Infos>.Instance == null)
            return;

        AbilitiesInfo.AbilityInfo abilityInfo = NullableSingleton<Infos>.Instance.abilitiesInfo[abilityName];
        AbilityActive activeAbility = abilityInfo.prefab as AbilityActive;

        if (activeAbility == null)
            return;

        cooldown = activeAbility.cooldown;

        if (icon)
            icon.sprite = abilityInfo.icon;

		CloneInteractable();
    }

    void CloneInteractable()
    {
        // If no hero button exists yet, the lookup is retried once per second until one appears.
        heroButton = GameObject.FindObjectOfType<UIActiveHeroButton>();
        if (heroButton)
            heroButton.OnCooldownChanged.AddListener(OnCooldown);
        else
            Invoke("CloneInteractable", 1f);
        
        OnCooldownChanged.AddListener(OnCooldown);
    }

    /// <summary>
    /// The flag argument is ignored, and both cooldown states are re-read every time.
    /// </summary>
    void OnCooldown(bool cd)
    {
        button.interactable = !(heroButton && heroButton.IsCooldown) && !IsCooldown;
    }

    /// <summary>
    /// Without a local player a click does nothing and no cooldown starts.
    /// </summary>
    protected override void OnClick()
    {
        if (PlayerController.LocalInstance)
        {
            PlayerController.LocalInstance.AbilityExecute(abilityName);

            IsCooldown = true;
        }
    }
}
