// The Map's level part: the energy timer, the scrolling level map, the level card with its start and close buttons, and the loading screen.
using TDCore;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        static partial void MapLevels(Transform canvas)
        {
            // The energy manager is configured with a maxEnergy of 100 and a timerDuration of 2.
            Go("EnergyTimerManager").Add<EnergyTimerManager>(e => { e.maxEnergy = 100; e.timerDuration = 2f; });

            // The level map: one button per level in a scrolling content.
            var scroll = Go("LevelsScroll", canvas, true);
            // The cast holds because Go's third argument true makes a UI object. The 1200 by 600
            // size leaves room for the buttons placed below, whose largest position is (900, 300).
            var content = (RectTransform)Go("Content", scroll.transform, true).transform;
            content.sizeDelta = new Vector2(1200, 600);
            scroll.Add<ScrollRect>(s => s.content = content);
            scroll.Add<UIScrollMoveToFarthestLevel>();
            // The positions go up and down in a zigzag: i = 1 gives (300, 300), i = 2 gives (600,
            // 200) and i = 3 gives (900, 300), since i % 2 adds 100 to the y of odd levels only.
            for (int i = 1; i <= 3; i++)
            {
                var button = Button("Level" + i, content).gameObject;
                ((RectTransform)button.transform).anchoredPosition = new Vector2(300 * i, 200 + 100 * (i % 2));
                Label("Label", button.transform).gameObject.Add<TextLocalizator>();
                Go("WayToNext", button.transform, true);
                button.Add<Animator>();
                // Each map button carries a LevelDescriptor numbered by its loop index, 1 to 3.
                button.Add<UIButtonLevelInfo>(l => l.Set("level", new LevelDescriptor(i, "Level", 0, 1)));
            }

            // The level card.
            var card = Go("LevelInfo", canvas, true).transform;
            var info = card.gameObject.Add<UILevelInfo>();
            // The three star toggles are made non-interactable, so they can only be set from code,
            // not clicked.
            var stars = new Toggle[3];
            for (int i = 0; i < stars.Length; i++)
                stars[i] = Go("Star" + (i + 1), card, true).Add<Toggle>(t => t.interactable = false);
            var difficulty = Go("Difficulty", card, true).Add<ToggleGroup>();
            var difficulties = new Toggle[2];
            for (int i = 0; i < difficulties.Length; i++)
            {
                // The listener runs later, when a toggle is clicked. Copying i into d gives each
                // listener its own index; the captured loop variable would read 2, its value after
                // the loop, for both toggles.
                int d = i;
                // Index 0 is "Easy" and 1 is "Hard". Joining one ToggleGroup lets only one of them
                // be on at a time.
                var toggle = difficulties[i] = Go(i == 0 ? "Easy" : "Hard", difficulty.transform, true).Add<Toggle>();
                Label("Label", toggle.transform, toggle.name);
                toggle.graphic = Go("Checkmark", toggle.transform, true).Add<Image>();
                toggle.group = difficulty;
                // Within the group, switching toggles fires false on the old one and true on the
                // new one. Acting only on true calls ChangeDifficulty once per switch.
                toggle.onValueChanged.AddListener(on => { if (on) info.ChangeDifficulty(d); });
            }
            var abilityPrefab = Prefab("AbilityDescription", go => go.Add<UIHeroAbilityDescription>(a =>
            {
                a.icon = Go("Icon", go.transform, true).Add<Image>();
                a.title = Label("AbilityName", go.transform);
                a.description = Label("AbilityDesc", go.transform);
            }), true).GetComponent<UIHeroAbilityDescription>();
            // The card's fields are filled by name through chained Set calls. _level starts as a
            // descriptor numbered 0, apart from the 1 to 3 on the map buttons.
            info.Set("_level", new LevelDescriptor(0, "Level", 0, 1))
                .Set("_levelsInfo", Data.Levels)
                .Set("_title", Label("Title", card).gameObject.Add<TextLocalizator>(l => l.Set("_dynamic", true)).GetComponent<Text>())
                .Set("_levelImage", Go("Preview", card, true).Add<RawImage>())
                .Set("_labelCost", Label("Cost", card))
                .Set("_labelReward", Label("Reward", card))
                .Set("_starsToggles", stars)
                .Set("_difficultyToggles", difficulties)
                .Set("heroImage", Go("HeroImage", card, true).Add<Image>())
                .Set("_abilitiesDescriptionPivot", Go("Abilities", card, true).transform)
                .Set("_abilityDescriptionPrefab", abilityPrefab);
            Button("ButtonStart", card).gameObject.Add<UIButtonLevelStart>(s =>
            {
                s.startMessage = new UIMessageBox.Content { title = "LevelStart", body = "LevelStart_desc" };
                s.currencyNotEnoughMessage = new UIMessageBox.Content { title = "EnergyNotEnough", body = "EnergyNotEnough_desc" };
            });
            Button("ButtonClose", card).gameObject.Add<UIButtonCloseAll>();
            Go("ShopRequestLog").Add<ShopRequestLog>();

            // The loading screen (kept across scenes), its part shown while a scene loads.
            var loading = Go("UILoading", null, true);
            loading.Add<Canvas>();
            var loadingUI = Go("LoadingUI", loading.transform, true);
            Label("LoadingText", loadingUI.transform, "Loading");
            var bar = Go("LoadingBar", loadingUI.transform, true).Add<Slider>();
            loadingUI.SetActive(false);
            // UILoading is added last, after its panel and slider exist and the panel has been
            // deactivated, and it is given both of them.
            loading.Add<UILoading>(l => { l.progressSlider = bar; l.loadingUI = loadingUI; });
        }

        /// <summary>The host's view of the shop request (the shop itself is another area's): logs GUIEvents.OnToggleShop and the tab asked for.</summary>
        internal sealed class ShopRequestLog : MonoBehaviour
        {
            /// <summary>
            /// The listener is added in Start and removed in OnDestroy.
            /// </summary>
            void Start() { GUIEvents.Instance.OnToggleShop.AddListener(Log); }
            /// <summary>
            /// The Unity bool check skips the removal when GUIEvents has already been destroyed, so
            /// the two objects can be torn down in either order.
            /// </summary>
            void OnDestroy() { if (GUIEvents.Instance) GUIEvents.Instance.OnToggleShop.RemoveListener(Log); }
            /// <summary>
            /// UIShop.RequestTabIndex is read at the moment the event fires, so the log shows the
            /// tab asked for with that toggle.
            /// </summary>
            void Log(bool on) { Debug.Log("GUIEvents.OnToggleShop(" + on + "), shop tab " + UIShop.RequestTabIndex); }
        }
    }
}
