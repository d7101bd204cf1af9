// Meta: the hero room (job 17), the shop (job 18) and the weaponry (job 29), on the Map.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the hero room, shop and weaponry from the Map. Coins and energy come from the save, and
    /// results are read from the screen dumps and from the parts of the save.
    /// </summary>
    public class MetaTests
    {
        /// <summary>A slot.save holding these coins and energy.</summary>
        static string Coins(int soft, int energy = 100)
        {
            // Doubled braces are literal braces for string.Format; {0} is the resource id and {1}
            // its amount.
            const string r = "{{\"id\":\"{0}\",\"range\":{{\"min\":0,\"max\":2147483647}},\"amount\":{1}}}";
            // Only the Resources part is written, with no boosts and no hero or tower progress, so
            // those all start at their defaults.
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["Resources"] = "{\"Soft\":" + string.Format(r, "Soft", soft) + ",\"Energy\":" + string.Format(r, "Energy", energy) + "}",
            });
        }

        /// <summary>A saved value: the JSON of the manager's part holds "key":value.</summary>
        static void Saved(Game game, string part, string json)
        {
            // Only the outer layer is decoded here. Each part stays its raw inner JSON string, so
            // the expected text is written unescaped. A missing part makes the indexer throw
            // KeyNotFoundException.
            var save = JsonSerializer.Deserialize<Dictionary<string, string>>(game.Save);
            Assert.Contains(json, save[part]);
        }

        [Fact]
        public void Job17_ChooseLevelUpSpendABadgeAndWatchAnAdInTheHeroRoom()
        {
            using (var game = new Game())
            {
                // 100 coins cover the level-up price of 50 and leave 50.
                game.Write("slot.save", Coins(100));
                var output = game.Run("Map", "click HeroRoomButton", "click HeroSelector(Clone)#2", "screen", "click ChooseHeroButton",
                    "click LevelUpButton", "wait 1.2", "screen", "click UpgradeAbility#2", "click AdsExperienceButton", "wait 3", "screen");
                // While the second hero is only selected and not yet chosen, ChooseHeroButton
                // shows and LevelUpButton is absent.
                var selected = Game.After(output, "screen");
                Assert.Contains("HeroName: Ranger", selected);
                Assert.Contains("ChooseHeroButton [button]", selected);
                Assert.DoesNotContain("LevelUpButton", selected);
                var levelled = Game.After(output, "screen", 2);
                // The level-up costs 50 (100 → 50), gives level 2 and 4 badges, and raises the
                // next price to 60.
                foreach (var line in new[] { "Soft: 50", "HeroLevel: 2", "Badges: 4", "Price: 60" })
                    Assert.Contains(line, levelled);
                var last = Game.After(output, "screen", 3);
                // Upgrading the second ability spends one badge (4 → 3). Its row then shows one
                // full badge followed by an empty one.
                Assert.Contains("Badges: 3", last);
                Assert.Matches(@"Icon \[image AbilityInvisibility\]\r?\nValue: .*\r?\nUpgradeAbility \[button\]\r?\nLabel: \+\r?\nDescriptionButton \[button\]\r?\n"
                    + @"Badge\(Clone\) \[image BadgeFull\]\r?\nBadge\(Clone\) \[image BadgeEmpty\]", last);
                Assert.Contains("Experience [slider 0.33]", last); // 700 of the 500..1100 exp of level 2
                // The exp of 700 is reached only after the ad reward, and Invisibility is now at
                // level 1.
                Saved(game, "HeroesProgress", "\"1\":{\"exp\":700.0,\"badges\":3,\"abilitiesLevels\":{\"AbilityMoveSpeed\":0,\"AbilityInvisibility\":1");

                // A second run over the same save checks that the choice persisted: the Ranger
                // selector is on and labelled Chosen.
                output = game.Run("Map", "click HeroRoomButton", "screen");
                var room = Game.After(output, "screen");
                Assert.Matches(@"HeroSelector\(Clone\) \[toggle off\]\r?\nThumbnail \[image KnightThumb\]\r?\nHeroSelector\(Clone\) \[toggle on\]\r?\nLabel: Chosen\r?\nThumbnail \[image RangerThumb\]", room);
                Assert.Contains("HeroName: Ranger", room);
                Assert.Contains("HeroLevel: 2", room);
            }
        }

        [Fact]
        public void HeroRoomWithoutCoinsOrOfflineShowsTheMessages()
        {
            using (var game = new Game())
            {
                // With no save there are no coins, so the level-up only shows the message and
                // leaves level 1. Offline, the ad shows "No ads available" and the experience
                // slider stays at 0.
                var output = game.Run("Map", "click HeroRoomButton", "click LevelUpButton", "screen", "click ButtonOk",
                    "online off", "click AdsExperienceButton", "wait 2.5", "screen");
                var noCoins = Game.After(output, "screen");
                Assert.Contains("Title: Not enough coins", noCoins);
                Assert.Contains("HeroLevel: 1", noCoins);
                var noAds = Game.After(output, "screen", 2);
                Assert.Contains("Title: No ads available", noAds);
                Assert.Contains("Experience [slider 0]", noAds);
            }
        }

        [Fact]
        public void Job18_ShopSellsForCoinsFailsAtTheStoreRewardsAdsAndCloses()
        {
            using (var game = new Game())
            {
                // 70 coins buy one AirStrike for 50, leaving 20. That is too little for a second
                // one.
                game.Write("slot.save", Coins(70));
                var output = game.Run("Map", "click ShopButton", "wait 0.2", "screen", "click TabBoosts", "click BuyAirStrikeForCoins",
                    "screen", "click BuyAirStrikeForCoins", "screen", "click ButtonOk", "click TabCoins", "click BuyCoinsForMoney", "screen",
                    "click ButtonOk", "click BuyCoinsForAd", "wait 2.5", "click RestorePurchasesButton", "click CloseShopButton", "wait 0.2", "screen");
                // The shop opens on the coins tab, so the AirStrike offer is not listed until
                // TabBoosts is clicked.
                var shop = Game.After(output, "screen");
                foreach (var line in new[] { "TabCoins [toggle on]", "TabEnergy [toggle off]", "TabBoosts [toggle off]", "BuyCoinsForMoney [button]", "BuyCoinsForAd [button]" })
                    Assert.Contains(line, shop);
                Assert.DoesNotContain("BuyAirStrikeForCoins", shop);
                var bought = Game.After(output, "screen", 2);
                Assert.Contains("Soft: 20", bought);
                Assert.Contains("AirStrike: 1", bought); // the save held no boosts
                Assert.Contains("Title: Not enough coins", Game.After(output, "screen", 3));
                var failed = Game.After(output, "screen", 4);
                // Buying coins for money fails with PurchasingUnavailable, shown in the message
                // body.
                Assert.Contains("Title: Purchase failed", failed);
                Assert.Contains("Body: PurchasingUnavailable", failed);
                Assert.Contains("Warning: Android is not a supported platform for the Codeless IAP restore button", Game.After(output, "click RestorePurchasesButton"));
                var closed = Game.After(output, "screen", 5);
                // 20 plus the 100 coins from the ad gives 120. Once the shop is closed, its tabs
                // are gone from the screen.
                Assert.Contains("Soft: 120", closed);
                Assert.DoesNotContain("TabCoins", closed);
                Saved(game, "Resources", "\"AirStrike\",\"range\":{\"min\":0,\"max\":2147483647},\"amount\":1}");
            }
        }

        [Fact]
        public void ShopOpensOnTheRequestedTabAndOfflineHasNoAds()
        {
            using (var game = new Game())
            {
                // With 0 energy, starting Level1 fails. The OK of that message opens the shop on
                // its energy tab.
                game.Write("slot.save", Coins(0, 0));
                var output = game.Run("Map", "online off", "click Level1", "click ButtonStart", "click ButtonOk", "wait 0.2", "screen",
                    "click TabCoins", "click BuyCoinsForAd", "wait 2.5", "screen");
                var shop = Game.After(output, "screen");
                Assert.Contains("TabEnergy [toggle on]", shop);
                Assert.Contains("BuyEnergyForCoins [button]", shop);
                var noAds = Game.After(output, "screen", 2);
                Assert.Contains("Title: No ads available", noAds);
                // Offline the ad pays nothing, so the coins stay at 0.
                Assert.Contains("Soft: 0", noAds);
            }
        }

        [Fact]
        public void ShopInBattlePausesItAndShowsItsTabs()
        {
            using (var game = new Game())
            {
                // In battle the shop lists Boosts but has no Energy tab. The time read while the
                // shop is open must stay the same, and it must change after the shop closes.
                var output = game.Run("Map", "click Level1", "click ButtonStart", "wait 1.5", "click ShopButton", "wait 0.2", "screen",
                    "wait 1.5", "screen", "click CloseShopButton", "wait 1.5", "screen");
                var shop = Game.After(output, "screen");
                Assert.Contains("TabBoosts [toggle off]", shop);
                Assert.DoesNotContain("TabEnergy", shop);
                string time = Regex.Match(shop, @"^Time: \d+", RegexOptions.Multiline).Value;
                Assert.Contains(time, Game.After(output, "screen", 2)); // paused
                Assert.DoesNotContain(time, Game.After(output, "screen", 3));
            }
        }

        [Fact]
        public void Job29_WeaponryBuysTheNextUpgradeOfATower()
        {
            using (var game = new Game())
            {
                game.Write("slot.save", Coins(350));
                // 350 coins: two clicks on the Cannon pay 100 and then 200, leaving 50. A third
                // click at the last level changes nothing, and the locked Flame at 300 is
                // unaffected.
                var output = game.Run("Map", "click WeaponryButton", "screen", "click TowerItem(Clone)#1", "click TowerItem(Clone)#1", "screen",
                    "click TowerItem(Clone)#1", "click TowerItem(Clone)#3", "screen");
                Assert.Matches(@"Label: Upgrade\r?\nTitle: CANNON\r?\nPic \[image Cannon\]\r?\nThumbnail \[image Cannon1\]\r?\n.*\r?\nLabel: Upgrade\r?\nTitle: LIGHTNING"
                    + @"[\s\S]*Label: Buy\r?\nTitle: FLAME", Game.After(output, "screen"));
                var upgraded = Game.After(output, "screen", 2);
                Assert.Contains("Soft: 50", upgraded); // 100 for level 2, then 200 for level 3
                Assert.Matches(@"TowerItem\(Clone\) \[button\]\r?\nTitle: CANNON\r?\nPic \[image Cannon\]\r?\nThumbnail \[image Cannon3\]", upgraded); // the last level: no upgrade icon
                var last = Game.After(output, "screen", 3);
                Assert.Contains("Soft: 50", last);
                Assert.Contains("Title: Not enough coins", last); // the locked Flame costs 300
                // Levels are saved from 0, so the Cannon's level 2 is its third, the one shown by
                // the Cannon3 thumbnail. Flame's -1 marks it as not yet bought.
                Saved(game, "TowerProgress", "{\"Cannon\":{\"level\":2},\"Lightning\":{\"level\":0},\"Flame\":{\"level\":-1}");
            }
        }
    }
}
