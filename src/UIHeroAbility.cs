/*
 * One ability row in the hero room. Build stores the ability info and hero index, draws the row
 * and wires the upgrade and description buttons. From Awake to OnDestroy, the row redraws on
 * progress changes for its hero. Drawing rebuilds one badge per possible level, filled up to the
 * current level. It computes the shown value by briefly instantiating the hero and ability
 * prefabs. Upgrades go through HeroesProgressManager.AddAbilityLevel.
 */
using UnityEngine;
using UnityEngine.UI;

using TDCore;

public class UIHeroAbility : MonoBehaviour
{
    public Text valueText;

    public Button upgradeButton;
    public Button descriptionButton;

    public Image icon;

    public UIHeroAbilityBadge badgePrefab;

    public Transform badgesPivot;

    AbilitiesInfo.AbilityInfo info;
    int heroIndex;

    /// <summary>
    /// Each call adds the button listeners again, so one Build per instance keeps single click
    /// handling.
    /// </summary>
    public void Build(AbilitiesInfo.AbilityInfo info, int heroIndex, HeroesProgressManager.HeroProgress heroProgress)
    {
        this.heroIndex = heroIndex;
        this.info = info;

        UpdateAppearance(heroProgress);

        if (upgradeButton != null)
            upgradeButton.onClick.AddListener(OnClick);

        if (descriptionButton != null)
            descriptionButton.onClick.AddListener(OnDescriptionClick);
    }

    void Awake()
    {
        if (Singleton<HeroesProgressManager>.Instance != null)
        {
            Singleton<HeroesProgressManager>.Instance.OnHeroProgressChanged.AddListener(OnHeroProgressChanged);
        }
    }

    void OnDestroy()
    {
        if (Singleton<HeroesProgressManager>.Instance != null)
        {
            Singleton<HeroesProgressManager>.Instance.OnHeroProgressChanged.RemoveListener(OnHeroProgressChanged);
        }
    }

    void OnHeroProgressChanged(int heroIndex, HeroesProgressManager.HeroProgress progress)
    {
        if (this.heroIndex == heroIndex)
            UpdateAppearance(progress);
    }

    void UpdateAppearance(HeroesProgressManager.HeroProgress heroProgress)
    {
        // Badges and the value text use the level stored under info.Name.
        int currentLevel = heroProgress.GetAbilityLevel(info.Name);

        if (icon != null)
            icon.sprite = info.icon;

        if (badgesPivot != null && badgePrefab != null)
        {
            badgesPivot.RemoveAllChilds();

            // Example: with maxLevel 3 and level 1, this builds one full badge and two empty ones.
            for (int j = 0; j < info.maxLevel; j++)
            {
                var badge = Instantiate(badgePrefab, badgesPivot, worldPositionStays: false);
                badge.Build((j < currentLevel));
            }
        }

        if (info.prefab && valueText && Infos.Instance && Infos.Instance.heroesInfo)
        {
            var heroInfo = Infos.Instance.heroesInfo.heroes[heroIndex];
            
            // Both prefabs exist only to compute the value for the current level and are destroyed
            // right after.
            var instance = Instantiate(heroInfo.prefab);
            var ability = Instantiate(info.prefab);
            // Formatted with up to two decimals, for example 1.5 becomes "1.5" and 2 becomes "2".
            valueText.text = ability.GetFloatValue(currentLevel, instance).ToString("0.##");

            Destroy(instance.gameObject);
            Destroy(ability.gameObject);
        }

        UpdateUpgradeButtonAvailability(heroProgress);
    }

    void OnDescriptionClick()
    {      
        if (UIMessageBoxManager.Instance != null)
        {
            // The body is a key formed from the ability name plus "_desc".
            var msgBox = new UIMessageBox.Content() { title = info.Name, body = info.Name + "_desc", ok = "OK" };
            UIMessageBoxManager.Instance.Build(msgBox).ButtonOk(string.Empty, null);
        }
    }

    void OnClick()
    {
        if (HeroesProgressManager.Instance == null)
            return;

        var progress = HeroesProgressManager.Instance.GetProgress(heroIndex);

        int currentLevel = progress.GetAbilityLevel(info.prefab.name);
        // Needs at least one badge and a level below maxLevel; no badges are changed in this
        // method itself.
        if (currentLevel < info.maxLevel && progress.badges > 0)
        {
            HeroesProgressManager.Instance.AddAbilityLevel(heroIndex, info.prefab.name, 1);
        }
        
        // Progress is read again after the change to refresh the button.
        UpdateUpgradeButtonAvailability(HeroesProgressManager.Instance.GetProgress(heroIndex));
    }

    void UpdateUpgradeButtonAvailability(HeroesProgressManager.HeroProgress progress)
    {
        if (upgradeButton != null)
        {
            int currentLevel = progress.GetAbilityLevel(info.prefab.name);
            // Hidden rather than disabled when no upgrade is possible.
            upgradeButton.gameObject.SetActive(currentLevel < info.maxLevel && progress.badges > 0);
        }
    }
}
