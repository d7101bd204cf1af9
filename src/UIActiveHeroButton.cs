/*
 * Hero portrait button. Build binds it to a hero: the cooldown comes from
 * TemporaryDeath.restoreDelay, health changes drive the slider and the cooldown state, and the
 * main camera's CameraPan is cached. A click pans the camera to the hero and makes its selection
 * marker blink.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TDCore;

public class UIActiveHeroButton : UICooldownButton
{
    public Gradient colorMap;
    public Slider healthSlider;
    public Image healthSliderValueImage;
    CameraPan battleCameraPan;
    GameObject _hero;

    public void Build(GameObject hero, HeroesInfo.HeroInfo info)
    {
        _hero = hero;
        TemporaryDeath death = hero.GetComponent<TemporaryDeath>();
		Health health = hero.GetComponent<Health>();

		if (death != null)
            cooldown = death.restoreDelay;

		if (health != null)
			health.onHealthChange.AddListener(OnHealthChanged);

        if(icon != null && info.thumbnail != null)
            icon.sprite = info.thumbnail;

        battleCameraPan = Camera.main.GetComponent<CameraPan>();

        UpdateHealthSlider(1f);
    }

    /// <summary>
    /// Death starts the cooldown and any later change while the hero is alive ends it. The slider
    /// fraction is Current/Total, e.g. 30 of 120 gives 0.25.
    /// </summary>
    void OnHealthChanged(float delta, Health health, Health.ChangeCause cause)
    {
        if (health.IsAlive == false)
            IsCooldown = true;
        else if (IsCooldown)
            IsCooldown = false;

        UpdateHealthSlider(health.Current / health.Total);
    }

    void UpdateHealthSlider(float percent)
    {
        // If any of the three references is missing, the slider is left unchanged.
        if (healthSlider == null || colorMap == null || healthSliderValueImage == null)
            return;

        healthSlider.value = percent;

        // The bar colour is taken from the gradient at the same fraction, so the colour follows
        // the fill.
        healthSliderValueImage.color = colorMap.Evaluate(percent);

    }

    protected override void OnClick()
    {
        if (battleCameraPan != null && _hero != null)
        {
            battleCameraPan.lookTarget = _hero.transform;

            UISelectionAnimationHelper selectionAnimator = _hero.GetComponentInChildren<UISelectionAnimationHelper>();
            if(selectionAnimator != null)
                selectionAnimator.DoBlink();
        }
    }
}
