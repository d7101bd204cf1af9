/*
 * Level-up button for the hero browsed in the hero room. It shows the price of the next level,
 * refreshed on progress changes and hero choice. On click it pays the price and levels the hero
 * up, or shows a not-enough-coins box. The object hides itself once the hero is at max level, both
 * when enabled and after each click.
 */
using UnityEngine;
using UnityEngine.UI;

using TDCore;

public class UIHeroLevelUp : MonoBehaviour
{
    public Text priceText;

    GameResource.Price price
    {
        // Evaluated on every access, so it follows UIHeroRoom.currentIndex.
        get { return HeroesProgressManager.Instance.GetPriceForNextLevel(UIHeroRoom.currentIndex); }
    }

    void OnEnable()
    {
		if (Singleton<TDCore.HeroesProgressManager>.Instance) {
			// Keeps the button hidden whenever it is enabled for a maxed hero.
			gameObject.SetActive(!Singleton<TDCore.HeroesProgressManager>.Instance.IsMaxLevelAchieved(UIHeroRoom.currentIndex));
		}
    }

    void Start()
    {
		if (Singleton<TDCore.HeroesProgressManager>.Instance) {
			// A progress change for any hero refreshes the price text.
			Singleton<TDCore.HeroesProgressManager>.Instance.OnHeroProgressChanged.AddListener((i, p) => UpdatePrice());
			TDCore.HeroesProgressManager.OnHeroChosen.AddListener(i => UpdatePrice());

			UpdatePrice();
		}

        var button = GetComponent<Button>();
        if (button)
            button.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
		if (Singleton<TDCore.HeroesProgressManager>.Instance == null || Singleton<TDCore.ResourcesManager>.Instance == null)
			return;

		if (Singleton<TDCore.ResourcesManager>.Instance.CanPay(price))
        {
			var progress = Singleton<TDCore.HeroesProgressManager>.Instance.GetProgress(UIHeroRoom.currentIndex);
            // Pays only if one more level fits under MaxLevel, so nothing is spent otherwise.
            if (progress.Level + 1 <= progress.MaxLevel)
            {
				Singleton<TDCore.ResourcesManager>.Instance.Pay(price);
				Singleton<TDCore.HeroesProgressManager>.Instance.LevelUp(UIHeroRoom.currentIndex);
            }
        }
        else if (Singleton<TDCore.UIMessageBoxManager>.Instance)
            Singleton<TDCore.UIMessageBoxManager>.Instance.BuildCoinsNotEnough();

		// Hides the button right after the last level is bought.
		gameObject.SetActive (!Singleton<TDCore.HeroesProgressManager>.Instance.IsMaxLevelAchieved (UIHeroRoom.currentIndex));
    }

    void ShowShop()
    {
        GUIEvents.Instance.OnToggleShop.Invoke(true);
    }

    void UpdatePrice()
    {
        if (priceText)
            priceText.text = price.amount.ToString();
    }
}
