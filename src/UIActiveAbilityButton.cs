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

        AbilitiesInfo.AbilityInfo ability = NullableSingleton<Infos>.Instance.abilitiesInfo[abilityName];
        AbilityActive ab = ability.prefab as AbilityActive;

        if (ab == null)
            return;

        cooldown = ab.cooldown;

        if (icon)
            icon.sprite = ability.icon;

		CloneInteractable();
    }

    void CloneInteractable()
    {
        heroButton = GameObject.FindObjectOfType<UIActiveHeroButton>();
        if (heroButton)
            heroButton.OnCooldownChanged.AddListener(OnCooldown);
        else
            Invoke("CloneInteractable", 1f);
        
        OnCooldownChanged.AddListener(OnCooldown);
    }

    void OnCooldown(bool cd)
    {
        button.interactable = !(heroButton && heroButton.IsCooldown) && !IsCooldown;
    }

    protected override void OnClick()
    {
        if (PlayerController.LocalInstance)
        {
            PlayerController.LocalInstance.AbilityExecute(abilityName);

            IsCooldown = true;
        }
    }
}
