/*
 * Drives the shop and the blacksmith's trade popup through scripted runs whose saves are first
 * edited to hold set amounts of gold, wood, stone and food. Each test builds its save with
 * UserWithSave, plays from the main menu with OnMap, and searches the printed output. It then
 * reads the user back from the save file with EditUser and an empty edit. So the figures asserted
 * at the end are what the game wrote, not the values set before the run.
 */
using Xunit;
using static Game.Tests.Saves;

namespace Game.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Gold is only changed through AddGoldWithoutMessage, so the difference from the current
        /// count is added: with 100 held and 9 wanted, -91 is passed.
        /// </summary>
        private static void SetGold(UserData user, int gold)
        {
            user.AddGoldWithoutMessage(gold - user.GetGoldCount());
        }

        [Fact]
        public void TheShopSellsGoldForStoneAndWoodAndFeathersForGoldAndScrollsOneSlotAtATime()
        {
            // Wood 100 and stone 35 pay once for the first chest, which costs 30 of each, leaving
            // 70 wood and 5 stone, too little stone for a second chest.
            using (GameRun run = UserWithSave(u =>
            {
                u.Resources[ResourceType.Wood] = 100;
                u.Resources[ResourceType.Stone] = 35;
            }))
            {
                // The first tab buys the first chest, the second tab buys its second offer
                // (ButtonBuy#2), and the third tab is scrolled right twice; each screen command
                // prints a tree that the asserts search.
                string output = OnMap(run, "click PlusButton", "wait 1", "screen shop", "click ButtonBuy#1", "wait 2", "screen GoldDock",
                    "click ShopTabButton_2", "wait 1", "click ButtonBuy#2", "wait 2", "screen GoldDock",
                    "click ShopTabButton_3", "wait 1", "screen ButtonScrollLeft", "screen ButtonScrollRight", "click ButtonScrollRight", "wait 1", "screen ButtonScrollLeft",
                    "screen ButtonScrollRight", "click ButtonScrollRight", "wait 1", "screen ButtonScrollRight");
                Assert.Contains("ShopTabButton_1 [button, off]", output);
                Assert.Contains("ShopTabsDescription \"Trade stone and wood for gold bars.\"", output);
                Assert.Contains("ButtonBuy [button]\n          Text \"Buy\"\n        AmountImage\n          AmountText \"x10\"\n        StoneText \"30\"\n        WoodText \"30\"\n        NameText \"Small chest of gold\"", output);
                Assert.Contains("ButtonBuy [button, off]\n          Text \"Buy\"\n        AmountImage\n          AmountText \"x50\"", output);
                Assert.Contains("Buy_Item Gold    10    0", output);
                // Gold goes from 100 to 110 after the chest; the later 90 shows that the second
                // feathers offer cost 20 gold and, by the saved feathers, gave 5.
                Assert.Contains("CountText \"110\"", output);
                // GameRun.After keeps only the output after that click, so the 90 cannot be
                // matched by an earlier screen.
                Assert.Contains("CountText \"90\"", GameRun.After(output, "click ButtonBuy#2"));
                string tab3 = GameRun.After(output, "click ShopTabButton_3");
                // The third tab opens at its first slot, where no left arrow exists; after one
                // scroll both arrows are shown.
                Assert.Contains("screen ButtonScrollLeft\nscreen: nothing named ButtonScrollLeft\n> screen ButtonScrollRight\nButtonScrollRight [button]\n> click ButtonScrollRight\n> wait 1\n> screen ButtonScrollLeft\nButtonScrollLeft [button]\n> screen ButtonScrollRight\nButtonScrollRight [button]\n", tab3);
                // The text is cut at TrySaveGameToDisk so that the last screen command before it,
                // after the second scroll, can be checked as printing no right arrow.
                Assert.EndsWith("> screen ButtonScrollRight\nscreen: nothing named ButtonScrollRight\n", tab3.Substring(0, tab3.IndexOf("TrySaveGameToDisk")));
                Assert.DoesNotContain("Exception", output);
                // An empty edit loads the save, writes it back unchanged and returns the stored
                // user.
                UserData user = EditUser(run, u => { });
                Assert.Equal(90, user.GetGoldCount());
                Assert.Equal(Consts.START_FEATHERS_COUNT + 5, user.Feathers);
                Assert.Equal(70, user.Resources[ResourceType.Wood]);
                Assert.Equal(5, user.Resources[ResourceType.Stone]);
            }
        }

        /// <summary>
        /// Each row sits one unit either side of a price: the chest needs 30 wood and 30 stone, the
        /// first feathers offer 10 gold. Thus 9 gold turns the feathers button off, and 29 of
        /// either resource turns the chest's off.
        /// </summary>
        [Theory]
        [InlineData(10, 30, 30, "[button]", "[button]")]
        [InlineData(9, 29, 30, "[button, off]", "[button, off]")]
        [InlineData(100, 30, 29, "[button, off]", "[button]")]
        public void ABuyButtonIsOffWhileThePlayerLacksItsPrice(int gold, int wood, int stone, string chest, string feathers)
        {
            using (GameRun run = UserWithSave(u =>
            {
                SetGold(u, gold);
                u.Resources[ResourceType.Wood] = wood;
                u.Resources[ResourceType.Stone] = stone;
            }))
            {
                // ButtonBuy#1 is printed once on the chest tab and once on the second tab; After
                // splits the output so each assert sees its own tab.
                string output = OnMap(run, "click PlusButton", "wait 1", "screen ButtonBuy#1", "click ShopTabButton_2", "wait 1", "screen ButtonBuy#1");
                Assert.Contains("> screen ButtonBuy#1\nButtonBuy " + chest + "\n", output);
                Assert.Contains("> screen ButtonBuy#1\nButtonBuy " + feathers + "\n", GameRun.After(output, "click ShopTabButton_2"));
            }
        }

        [Fact]
        public void TheTradePopupTurnsTheRateOfAResourceIntoOneGoldBar()
        {
            using (GameRun run = UserWithSave(u =>
            {
                // The blacksmith upgrade puts his bubble on the map, and marking "killian" seen
                // skips the first-visit dialogue that StoryTests shows playing otherwise.
                u.UpgradesProgress["Blacksmith"] = 1;
                u.SetTutorialShowed("killian");
                // With the rate of 10 shown below, food is 15, wood 9 and stone 10, so Button_0
                // and Button_2 are on and Button_1, one short, is off.
                u.Resources[ResourceType.Food] = Consts.ConvertResourcesRate + 5;
                u.Resources[ResourceType.Wood] = Consts.ConvertResourcesRate - 1;
                u.Resources[ResourceType.Stone] = Consts.ConvertResourcesRate;
            }))
            {
                string output = OnMap(run, "click BlacksmithBubblePrefab(Clone)", "wait 2", "click ButtonTrade", "wait 1", "screen TradePopup", "click Button_0", "wait 1", "screen TradePopup", "screen GoldDock");
                Assert.Contains("Groups0\n    Button_0 [button]\n  Groups1\n    Button_1 [button, off]\n  Groups2\n    Button_2 [button]\n  DownText \"10 of a resource for 1 gold bar\"", output);
                // One trade leaves food at 5, below the rate, so Button_0 turns off and gold rises
                // from 100 to 101.
                Assert.Contains("Groups0\n    Button_0 [button, off]", GameRun.After(output, "click Button_0"));
                Assert.Contains("CountText \"101\"", GameRun.After(output, "click Button_0"));
                UserData user = EditUser(run, u => { });
                Assert.Equal(5, user.Resources[ResourceType.Food]);
                Assert.Equal(Consts.START_GOLD_COUNT + 1, user.GetGoldCount());
            }
        }
    }
}
