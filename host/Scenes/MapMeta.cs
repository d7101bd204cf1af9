// The Map's meta part: the hero room, the shop button and the weaponry panel; the battle's shop button;
// and the "Shop" scene, loaded additively while the shop is shown.
using System.Reflection;
using TDCore;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterMeta()
        {
            // The Shop scene builder is registered under the name "Shop".
            Add("Shop", Shop);
        }

        static partial void MapMeta(Transform canvas)
        {
            HeroRoom(canvas);
            // The level card opens the hero room.
            var card = canvas.GetComponentInChildren<UILevelInfo>(true);
            Label("Label", Button("HeroRoomButton", canvas, card.OpenHeroRoom).transform, "Heroes");
            // The Map's shop button and the battle HUD's shop button are built the same way, each
            // with its own UIButtonShop.
            Label("Label", Button("ShopButton", canvas).gameObject.Add<UIButtonShop>().transform, "Shop");
            Weaponry(canvas);
        }

        static partial void BattleMeta(Transform canvas, Transform hud)
        {
            Label("Label", Button("ShopButton", hud).gameObject.Add<UIButtonShop>().transform, "Shop");
        }

        static void HeroRoom(Transform canvas)
        {
            var room = Go("HeroRoom", canvas, true).transform;
            var selectors = Go("HeroSelectors", room, true);
            var hero = Go("Hero", room, true).transform;
            var levelUp = Button("LevelUpButton", room);
            var choose = Button("ChooseHeroButton", room);
            Label("Label", choose.transform, "Choose");
            var ads = Button("AdsExperienceButton", room);
            // UIHeroRoom gets the cached selector and ability prefabs, the pivots they are placed
            // under, and a ToggleGroup on the selectors' parent, which lets the selectors it
            // creates there be grouped.
            room.gameObject.Add<UIHeroRoom>(r =>
            {
                r.selectorPrefab = HeroSelectorPrefab;
                r.selectorsPivot = selectors.transform;
                r.selectorsToggleGroup = selectors.Add<ToggleGroup>();
                r.levelUpButton = levelUp;
                r.chooseHeroButton = choose;
                r.heroAppearence = hero.gameObject.Add<UIHero>(h =>
                {
                    h.image = Go("Portrait", hero, true).Add<Image>();
                    h.title = Label("HeroName", hero);
                    h.heroExperienceSlider = Go("Experience", hero, true).Add<Slider>().gameObject.Add<UIAnimatedSlider>();
                    // The animated text components are pointed at the Text that Label created on
                    // the same object.
                    h.heroLevel = Label("HeroLevel", hero).gameObject.Add<UIAnimatedText>(t => t.text = t.GetComponent<Text>());
                    h.heroBadges = Label("Badges", hero).gameObject.Add<UIAnimatedNumberText>(t => t.text = t.GetComponent<Text>());
                });
                r.heroAbilityPrefab = HeroAbilityPrefab;
                r.heroAbilitiesPivot = Go("HeroAbilities", room, true).transform;
            });
            // The level-up and ads components sit on their own buttons, each with a label made
            // inside that button for its price or experience value.
            levelUp.gameObject.Add<UIHeroLevelUp>(l => l.priceText = Label("Price", levelUp.transform));
            ads.gameObject.Add<UIHeroAdsExperience>(a => a.expText = Label("Exp", ads.transform));
            Label("Label", Button("CloseHeroRoomButton", room).gameObject.Add<UIButtonCloseHeroRoom>().transform, "Close");
        }

        static UIHeroSelector s_HeroSelector;
        /// <summary>
        /// The prefab is built on the first read only. The ?? then returns the cached static, so
        /// later scene builds reuse the same prefab rather than building another.
        /// </summary>
        static UIHeroSelector HeroSelectorPrefab => s_HeroSelector ?? (s_HeroSelector = Prefab("HeroSelector", go =>
        {
            var check = Go("Check", go.transform, true);
            Label("Label", check.transform, "Chosen");
            go.Add<UIHeroSelector>(s =>
            {
                // The Toggle and its Image go on the selector's root object, while the Check child
                // is what is assigned as its check.
                s.toggle = go.Add<Image>().gameObject.Add<Toggle>();
                s.thumbnail = Go("Thumbnail", go.transform, true).Add<Image>();
                s.check = check;
            });
        }, true).GetComponent<UIHeroSelector>());

        static UIHeroAbility s_HeroAbility;
        static UIHeroAbility HeroAbilityPrefab => s_HeroAbility ?? (s_HeroAbility = Prefab("HeroAbility", go =>
        {
            // The Badge prefab is built inside the HeroAbility builder, so it too is made only
            // once, when HeroAbilityPrefab is first read. Its sprites come from Data.BadgeEmpty
            // and Data.BadgeFull.
            var badge = Prefab("Badge", b => b.Add<UIHeroAbilityBadge>()
                .Set("image", b.Add<Image>()).Set("emptySprite", Data.BadgeEmpty).Set("fullSprite", Data.BadgeFull), true);
            go.Add<UIHeroAbility>(a =>
            {
                a.icon = Go("Icon", go.transform, true).Add<Image>();
                a.valueText = Label("Value", go.transform);
                a.upgradeButton = Button("UpgradeAbility", go.transform);
                Label("Label", a.upgradeButton.transform, "+");
                a.descriptionButton = Button("DescriptionButton", go.transform);
                a.badgePrefab = badge.GetComponent<UIHeroAbilityBadge>();
                a.badgesPivot = Go("AbilityBadges", go.transform, true).transform;
            });
        }, true).GetComponent<UIHeroAbility>());

        static void Weaponry(Transform canvas)
        {
            var panel = Go("Weaponry", canvas, true);
            var weaponry = panel.Add<UIWeaponry>(w =>
            {
                w.itemPrefab = TowerItemPrefab;
                w.itemsPivot = Go("TowerItems", panel.transform, true).transform;
            });
            // Both buttons act on the same UIWeaponry captured by the lambdas: the close button
            // inside the panel calls Toggle(false), and the button on the canvas calls
            // Toggle(true).
            Label("Label", Button("CloseWeaponryButton", panel.transform, () => weaponry.Toggle(false)).transform, "Close");
            Label("Label", Button("WeaponryButton", canvas, () => weaponry.Toggle(true)).transform, "Weaponry");
        }

        static UITowerItem s_TowerItem;
        static UITowerItem TowerItemPrefab => s_TowerItem ?? (s_TowerItem = Prefab("TowerItem", go =>
        {
            var upgrade = Go("IconUpgrade", go.transform, true);
            Label("Label", upgrade.transform, "Upgrade");
            var buy = Go("IconBuy", go.transform, true);
            Label("Label", buy.transform, "Buy");
            // _button is a Button on the item's root, next to an Image, so the whole item is the
            // clickable area.
            go.Add<UITowerItem>().Set("_title", Label("Title", go.transform))
                .Set("_pic", Go("Pic", go.transform, true).Add<Image>())
                .Set("_thumbnail", Go("Thumbnail", go.transform, true).Add<Image>())
                .Set("_button", go.Add<Image>().gameObject.Add<Button>())
                .Set("_iconUpgrade", upgrade)
                .Set("_iconBuy", buy);
        }, true).GetComponent<UITowerItem>());

        // ---- the Shop scene: tabs of offers; the Map shows all tabs, a battle those of boosts and coins ----
        static void Shop()
        {
            var canvas = Go("ShopCanvas", null, true);
            canvas.Add<Canvas>();
            var shop = Go("Shop", canvas.transform, true).transform;
            Indicator("Soft", shop);
            // The tab order in names fixes the indexes used below: 0 is Coins, 1 is Energy and 2
            // is Boosts.
            var group = Go("Tabs", shop, true).Add<ToggleGroup>();
            var names = new[] { "Coins", "Energy", "Boosts" };
            var tabs = new Toggle[names.Length];
            var pages = new Transform[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                var page = Go(names[i] + "Page", shop, true);
                tabs[i] = Go("Tab" + names[i], group.transform, true).Add<Image>().gameObject.Add<Toggle>();
                Label("Label", tabs[i].transform, names[i]);
                tabs[i].group = group;
                // Each tab drives its own page's SetActive, so switching tabs in the group shows
                // one page and hides the one before.
                tabs[i].onValueChanged.AddListener(page.SetActive);
                // Setting tab 0 on fires its listener and shows its page. The other tabs are
                // already off, so no event fires for them; the explicit SetActive on the next line
                // is what hides their pages.
                tabs[i].isOn = i == 0;
                page.SetActive(i == 0);
                pages[i] = page.transform;
            }
            // Coins for real money: give 1 Real, receive 1000 Soft. Because a product id is
            // passed, this item gets an IAPButton and is marked as the best offer.
            ShopItem(pages[0], "CoinsForMoney", P(GameResource.Id.Real, 1), P(GameResource.Id.Soft, 1000), "coins_1000", "$0.99");
            ShopItem(pages[0], "CoinsForAd", P(GameResource.Id.Advertisement, 1), P(GameResource.Id.Soft, 100), null, "Watch an ad");
            ShopItem(pages[1], "EnergyForCoins", P(GameResource.Id.Soft, 30), P(GameResource.Id.Energy, 50));
            Indicator(GameBoosts.AirStrike.ToString(), pages[2]);
            // The receive id here is the boost's name, not a GameResource.Id.
            ShopItem(pages[2], "AirStrikeForCoins", P(GameResource.Id.Soft, 50), new GameResource.Price(GameBoosts.AirStrike.ToString(), 1));
            shop.gameObject.Add<UIShop>(s =>
            {
                s.tabs = tabs;
                // Tab indexes follow names: in Battle, index 1, Energy, is left out.
                s.filters = new[]
                {
                    new UIShop.SceneTabsFilter { sceneName = "Map", enabledTabs = new[] { 0, 1, 2 } },
                    new UIShop.SceneTabsFilter { sceneName = "Battle", enabledTabs = new[] { 0, 2 } },
                };
            });
            var restore = Button("RestorePurchasesButton", shop);
            Label("Label", restore.transform, "Restore purchases");
            // The restore component is added to the same button it listens on.
            restore.onClick.AddListener(restore.gameObject.Add<UIButtonRestorePurchases>().Restore);
            Label("Label", Button("CloseShopButton", shop).gameObject.Add<UIButtonCloseAddictiveShop>().transform, "Close");
        }

        /// <summary>
        /// The enum id is turned into its name, so P(GameResource.Id.Soft, 30) is a price with id
        /// "Soft" and amount 30.
        /// </summary>
        static GameResource.Price P(GameResource.Id id, int amount) { return new GameResource.Price(id.ToString(), amount); }

        /// <summary>An offer with its buy button (an IAPButton too when sold for real money); the labels are what the editor's OnValidate wrote.</summary>
        static void ShopItem(Transform page, string name, GameResource.Price give, GameResource.Price receive, string product = null, string giveText = "")
        {
            var go = Go(name, page, true);
            var buy = Button("Buy" + name, go.transform);
            // Only items given a product id get an IAPButton; the others buy through OnButtonBuy
            // alone.
            if (product != null) buy.gameObject.Add<IAPButton>(b => b.productId = product);
            var discount = Go("Discount", go.transform, true);
            var bestOffer = Go("BestOffer", go.transform, true);
            Label("Label", bestOffer.transform, "Best offer");
            var item = go.Add<UIShopItem>(i =>
            {
                i.give = give;
                i.receive = receive;
                i.customGiveLabelText = giveText;
                // The best-offer flag follows the product id, so of the items in this scene only
                // CoinsForMoney is marked.
                i.IsBestOffer = product != null;
                i.discountContainer = discount;
                i.discountLabel = Label("DiscountLabel", discount.transform);
                i.bestOfferContainer = bestOffer;
                i.receiveLabel = Label("Receive", go.transform);
                // The give label starts with giveText, which is empty for the items that pass
                // none.
                i.giveLabel = Label("Give", buy.transform, giveText);
                i.infoLabel = Label("Info", go.transform);
                i.info = receive.id;
            });
            buy.onClick.AddListener(item.OnButtonBuy);
            // The non-public OnValidate is invoked by reflection after every field has been set,
            // so the labels it writes are computed from the final give, receive and text values.
            typeof(UIShopItem).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, null);
        }
    }
}
