/*
 * Hero room screen that opens and closes through GUIEvents.OnToggleHeroRoom. On opening, it
 * selects the chosen hero and then rebuilds the selector toggles. A selection sets the static
 * currentIndex, which other hero-room widgets read, and refreshes the hero display, the
 * choose/level-up buttons and the ability rows. Choosing makes currentIndex the chosen hero and
 * rebuilds the selectors so the check mark moves. Start closes the room by raising the toggle
 * event with false.
 */
using UnityEngine;
using UnityEngine.UI;

using TDCore;

/// <summary>
/// Hero card screen. Allows to browse hero abilities, select it, level it up.
/// To avoid duplication installs listeners on start.
/// </summary>
public class UIHeroRoom : MonoBehaviour
{
    /// <summary>
    /// Static, so the value outlives this object and is read by UIHeroLevelUp and
    /// UIHeroAdsExperience; it starts at 0.
    /// </summary>
    public static int currentIndex = 0;

    [Header("editor")]
    public UIHeroSelector selectorPrefab;
    public Transform selectorsPivot;
    public ToggleGroup selectorsToggleGroup;

    /// <summary>
    /// Shows when the selected hero is already chosen.
    /// </summary>
    public Button levelUpButton;
    /// <summary>
    /// Shows when player could select particular hero.
    /// </summary>
    public Button chooseHeroButton;

    public UIHero heroAppearence;
    public UIHeroAbility heroAbilityPrefab;
    public Transform heroAbilitiesPivot;

    void Start()
    {
        var guiEvents = Singleton<GUIEvents>.Instance;
        if (guiEvents != null)
        {
            guiEvents.OnToggleHeroRoom.AddListener(OnHeroRoom);
            guiEvents.OnCloseAll.AddListener(OnCloseAll);

            // Raising the event instead of deactivating directly also tells the other listeners
            // that the room is closed.
            guiEvents.OnToggleHeroRoom.Invoke(false);
        }
            
        // chooseHeroButton is wired only when hero data exists.
        if (TDCore.Infos.Instance == null || TDCore.Infos.Instance.heroesInfo == null)
            return;

        if (chooseHeroButton != null)
            chooseHeroButton.onClick.AddListener(OnChooseHeroPressed);
    }

    void UpdateHeroSelectors()
    {
        if (selectorPrefab == null || selectorsPivot == null || selectorsToggleGroup == null)
            return;

        var parent = selectorsPivot;
        // Selectors are recreated on every call, so each rebuild starts from the current chosen
        // hero and selection.
        parent.RemoveAllChilds();

        for (int i = 0; i < TDCore.Infos.Instance.heroesInfo.heroes.Length; i++)
        {
            var hero = TDCore.Infos.Instance.heroesInfo.heroes[i];

            var selector = Instantiate(selectorPrefab.gameObject, parent, worldPositionStays: false).GetComponent<UIHeroSelector>();
            selector.thumbnail.sprite = hero.thumbnail;
            selector.toggle.group = selectorsToggleGroup;
            // isOn is set before heroIndex and the OnHeroSelected listener, so turning on the
            // current hero's toggle does not call OnHeroSelected.
            selector.toggle.isOn = (i == currentIndex);
            selector.heroIndex = i;
            selector.OnHeroSelected.AddListener(OnHeroSelected);
            selector.IsHeroChoosen = (i == TDCore.HeroesProgressManager.ChoosenHeroIndex);
        }
    }

    void UpdateMainButton()
    {
        if (chooseHeroButton != null)
            chooseHeroButton.gameObject.SetActive(currentIndex != HeroesProgressManager.ChoosenHeroIndex);

        if (levelUpButton != null)
            levelUpButton.gameObject.SetActive(currentIndex == HeroesProgressManager.ChoosenHeroIndex);
    }

    void UpdateAbilities()
    {
        if (TDCore.Infos.Instance == null 
            || TDCore.Infos.Instance.abilitiesInfo == null 
            || TDCore.Infos.Instance.heroesInfo == null 
            || TDCore.HeroesProgressManager.Instance == null 
            || heroAbilityPrefab == null
            || heroAbilitiesPivot == null)
        {
            return;
        }

        heroAbilitiesPivot.RemoveAllChilds();

        var heroProgress = TDCore.HeroesProgressManager.Instance.GetProgress(currentIndex);

        var heroInfo = TDCore.Infos.Instance.heroesInfo.heroes[currentIndex];
        foreach (var heroAbility in heroInfo.abilities)
        {
            // Abilities that abilitiesInfo returns as null are skipped.
            var abilityInfo = TDCore.Infos.Instance.abilitiesInfo[heroAbility];
            if (abilityInfo != null)
            {
                var ability = Instantiate(heroAbilityPrefab, heroAbilitiesPivot, false);
                ability.Build(abilityInfo, currentIndex, heroProgress);
            }
        }
    }

    void OnChooseHeroPressed()
    {
        HeroesProgressManager.ChoosenHeroIndex = currentIndex;
        UpdateMainButton();
        // Rebuilding the selectors moves the chosen check mark; the ability rows are left as they
        // are.
        UpdateHeroSelectors();
    }

    void OnHeroSelected(int index)
    {
        if (TDCore.Infos.Instance == null || TDCore.Infos.Instance.heroesInfo == null)
            return;

        currentIndex = index;
        if (heroAppearence != null)
            heroAppearence.HeroIndex = currentIndex;

        UpdateMainButton();
        UpdateAbilities();
    }

    void OnDestroy()
    {
        GUIEvents guiEvents = Singleton<GUIEvents>.Instance;
        if (guiEvents != null)
        {
            guiEvents.OnToggleHeroRoom.RemoveListener(OnHeroRoom);
            guiEvents.OnCloseAll.RemoveListener(OnCloseAll);
        }
    }

    void OnHeroRoom(bool isShowed)
    {
        if (isShowed)
        {
            // Opening always resets the view to the chosen hero, before the selectors are built,
            // so the matching toggle is on.
            OnHeroSelected(HeroesProgressManager.ChoosenHeroIndex);
            UpdateHeroSelectors();
        }

        // Also runs for false, including the call from Start.
        gameObject.SetActive(isShowed);
    }

    void OnCloseAll()
    {
        // Raises the close event only if the room is open.
        if (!gameObject.activeSelf)
            return;

        GUIEvents guiEvents = Singleton<GUIEvents>.Instance;
        if (guiEvents != null)
            guiEvents.OnToggleHeroRoom.Invoke(false);
    }
}
