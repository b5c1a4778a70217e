/*
 * Drives the blacksmith on the map through scripted runs. Each test builds a save with
 * UserWithSave, mostly through Smith, and passes OnMap a list of commands (screen, click, hover,
 * leave, wait, mouse). It then checks the returned text, where each command is echoed as a line
 * starting with "> " and each screen dump lists objects by name with what their graphics and
 * controls describe. One test also reads the save back with EditUser after the run.
 */
using System;
using Xunit;
using static Game.Tests.Saves;

namespace Game.Tests
{
    public class BlacksmithTests
    {
        /// <summary>
        /// The blacksmith open on the map, his first-visit dialogue seen, the bomb's materials held.
        /// </summary>
        private static GameRun Smith(Action<UserData> edit)
        {
            // The edit runs after these defaults, so a test's values win: the recipe theory below
            // replaces the 1 coal and 10 wood set here with 0 coal or 9 wood.
            return UserWithSave(u =>
            {
                u.UpgradesProgress["Blacksmith"] = 1;
                u.SetTutorialShowed("killian");
                u.InventoryItems[GameData.ItemType.arcane_cinders] = 1;
                u.InventoryItems[GameData.ItemType.coal] = 1;
                u.Resources[ResourceType.Wood] = 10;
                edit(u);
            });
        }

        [Fact]
        public void TheBubbleOpensTheRecipesOfTheCraftProgressAndACraftGivesItsRewardLater()
        {
            using (GameRun run = Smith(u =>
            {
                u.CraftItemsProgress[GameData.CraftItemType.Dynamite] = new SerVect2i(0, -1);
                u.CraftItemsProgress[GameData.CraftItemType.Reins] = new SerVect2i(-666, -1);
                u.CraftItemsProgress[GameData.CraftItemType.Morningstar] = new SerVect2i(1, -1);
                u.RoyalCommendation = 1;
            }))
            {
                // BlacksmithSlot#4 is the fourth slot in the dump, since its popup shows that
                // slot's AveilableIcons11 icon, so the # index counts from 1. The blacksmith is
                // dumped 2 and then 6 seconds after the craft click.
                string output = OnMap(run, "screen BlacksmithBubblePrefab(Clone)", "click BlacksmithBubblePrefab(Clone)", "wait 2", "screen SlotsContainer", "click BlacksmithSlot#4", "wait 1", "screen BlacksmithPopup",
                    "click BlacksmithSlot#1", "wait 1", "click ButtonCraft", "wait 2", "screen blacksmith", "wait 4", "screen blacksmith",
                    "mouse down 500 300", "mouse up 500 300", "wait 2", "screen big", "click ButtonClose", "wait 2", "screen BlacksmithBubblePrefab(Clone)");
                // The third slot shows Sold out and has no state image or NEW text, unlike the
                // other three.
                Assert.Contains("SlotsContainer\n  BlacksmithSlot image StateSprites0\n    Icon image AveilableIcons1\n    BlacksmithNewText \"NEW\"\n"
                    + "  BlacksmithSlot image StateSprites0\n    Icon image AveilableIcons2\n    BlacksmithNewText \"NEW\"\n"
                    + "  BlacksmithSlot\n    Icon image AveilableIcons3\n    SoldOutText \"Sold out\"\n"
                    + "  BlacksmithSlot image StateSprites0\n    Icon image AveilableIcons11\n>", output);
                // The craft button is off here; the save holds one coal against the two listed.
                Assert.Contains("Text_Name \"Morningstar\"\n  Text_Description \"A power-up that smashes 3 pieces in its way.\"\n  Icon image AveilableIcons11\n"
                    + "  BlacksmithPopupSlot(Clone)\n    Icon image iron_ore.png\n    Text \"3\"\n  BlacksmithPopupSlot(Clone)\n    Icon image nails.png\n    Text \"3\"\n"
                    + "  BlacksmithPopupSlot(Clone)\n    Icon image coal.png\n    Text \"2\"\n  BlacksmithPopupSlot(Clone)\n    Icon image Stone.png\n    Text \"30\"\n"
                    + "  ButtonCraft [button, off]", output);
                Assert.Contains("BlacksmithBubblePrefab(Clone)\n  Icon sprite BlacksmithIcon", output);
                // ended marks the second blacksmith dump, and crafting runs from the last craft
                // click up to it, so it holds only the dump taken 2 seconds in. The start index
                // stays valid after the cut because it lies before ended.
                int ended = output.LastIndexOf("> screen blacksmith");
                string crafting = output.Substring(0, ended).Substring(output.LastIndexOf("> click ButtonCraft"));
                // Two seconds in, close is still off and the commendation count already reads 0.
                Assert.Contains("ButtonClose [button, off]", crafting);
                Assert.Contains("BlacksmithCommodation\n    Text \"0\"", crafting);
                Assert.Contains("Text_Name \"Bomb\"", crafting);
                Assert.DoesNotContain("AfterQuestPopup", crafting);
                // By the 6-second dump, close is on and the bomb's bonus text shows.
                Assert.Contains("ButtonClose [button]", output.Substring(ended));
                Assert.Contains("BonusDescriptionText \"The bomb power-up is yours.\"\n      BonusNameText \"Bomb\"", output.Substring(ended));
                // An unknown name gives this line of text rather than an exception, which the
                // check below also needs.
                Assert.Contains("screen: nothing named big", output.Substring(ended));
                // With its only commendation spent, the bubble shows NoIcon and the commendation
                // image, as in the first case of the last theory.
                Assert.Contains("> screen BlacksmithBubblePrefab(Clone)\nBlacksmithBubblePrefab(Clone)\n  NoIcon sprite BlacksmithNoIcon at (349, 170)\n  CommedationImage", output.Substring(ended));
                Assert.DoesNotContain("Exception", output);
                UserData user = EditUser(run, u => { });
                // The craft used the single commendation (1 to 0), the one arcane cinders, the one
                // coal and all 10 wood. Bomb progress X reads 4, and its power-up count stays 0.
                Assert.Equal(0, user.RoyalCommendation);
                Assert.Equal(4, user.CraftItemsProgress[GameData.CraftItemType.Bomb].X);
                Assert.Equal(0, user.GetItemsCount(GameData.ItemType.arcane_cinders));
                Assert.Equal(0, user.GetItemsCount(GameData.ItemType.coal));
                Assert.Equal(0, user.Resources[ResourceType.Wood]);
                Assert.Equal(0, user.PowerUpsState[GameData.PowerUpType.Bomb]);
            }
        }

        [Fact]
        public void TheBlacksmithTheArtefactsTheHeartDockAndThePlayButtonShowNamesAndHintsNotKeys()
        {
            using (GameRun run = Smith(u =>
            {
                u.CraftItemsProgress[GameData.CraftItemType.Dynamite] = new SerVect2i(5, -1);
                WonUpTo(u, 2);
                u.AddArtefactItem(GameData.ItemType.Relic6);
                // No lives and a refill timer started now, so the heart dock and the play button
                // show the life hints checked below.
                u.Lives = 0;
                u.LivesStartCounterTime = DateTime.Now.Ticks;
            }))
            {
                // Each hover is followed by a 1-second wait before its dump. leave ends the heart
                // dock hover before PointsBaseTransform/1 is clicked.
                string output = OnMap(run, "click BlacksmithBubblePrefab(Clone)", "wait 2", "click BlacksmithSlot#3", "wait 1", "screen BlacksmithPopup",
                    "click ButtonClose", "wait 2", "click ArtifactsBubblePrefab(Clone)", "wait 1", "hover ArtefactRequiredSlot(Clone)#7", "wait 1", "screen SetRelics",
                    "click ButtonClose", "wait 1", "hover HeartDock", "wait 1", "screen HeartDock", "leave HeartDock",
                    "click PointsBaseTransform/1", "wait 1", "hover PlayWindowPlayButton", "wait 1", "screen PlayWindowPlayButton");
                Assert.Contains("Text_Name \"Dynamite\"\n  Text_Description \"Blasting sticks that some quests ask for.\"", output);
                Assert.Contains("ItemImage image Relic6.png\n    FBShareButton [button]\n    PopupPrefab(Clone)\n      AText \"Carved totem\"", output);
                Assert.Contains("HeartDockPopupVertical(Clone)\n    AText \"A new life comes every 30 minutes.", output);
                Assert.Contains("PopupPrefab(Clone)\n    AText \"No lives left: wait for the next one, or refill them at the heart.\"", output);
            }
        }

        /// <summary>
        /// The cases drop coal to 0, wood to 9, or commendations to 0. The materials hint appears
        /// even with 5 commendations, and only the first case turns the button on.
        /// </summary>
        [Theory]
        [InlineData(1, 10, 1, "[button]", null)]
        [InlineData(0, 10, 5, "[button, off]", "You lack some materials.")]
        [InlineData(1, 9, 5, "[button, off]", "You lack some materials.")]
        [InlineData(1, 10, 0, "[button, off]", "Crafting takes a royal commendation.")]
        public void ARecipeCraftsOnlyWithEveryMaterialAndARoyalCommendation(int coal, int wood, int commendations, string button, string hint)
        {
            using (GameRun run = Smith(u =>
            {
                u.InventoryItems[GameData.ItemType.coal] = coal;
                u.Resources[ResourceType.Wood] = wood;
                u.RoyalCommendation = commendations;
            }))
            {
                string output = OnMap(run, "click BlacksmithBubblePrefab(Clone)", "wait 2", "click BlacksmithSlot#1", "wait 1", "hover ButtonCraft", "wait 1", "screen ButtonCraft");
                // The shown text starts at that command's "> " echo. ButtonCraft's line is
                // [button] or [button, off], following IsInteractable.
                string shown = GameRun.After(output, "screen ButtonCraft");
                Assert.StartsWith("> screen ButtonCraft\nButtonCraft " + button + "\n  Text \"Craft\"\n", shown);
                if (hint == null)
                {
                    Assert.DoesNotContain("AText", shown);
                }
                else
                {
                    Assert.Contains("  PopupPrefab(Clone)\n    AText \"" + hint + "\"\n", shown);
                }
            }
        }

        /// <summary>
        /// Built without Smith, so the tutorial flag varies and no materials are given. Contains
        /// pins only the bubble's first child lines, so the last two cases prove only that Icon
        /// comes straight before Back.
        /// </summary>
        [Theory]
        [InlineData(0, true, 1, "NoIcon sprite BlacksmithNoIcon at (349, 170)\n  CommedationImage sprite RoyalCommendation at (349, 170)\n  NewText sprite BlacksmithNew")]
        [InlineData(2, false, 1, "Icon sprite BlacksmithIcon at (349, 170)\n  Back")]
        [InlineData(2, true, -1, "Icon sprite BlacksmithIcon at (349, 170)\n  Back")]
        public void TheBubbleShowsTheCommendationWhenNoneIsLeftAndNewWhenARecipeIsNew(int commendations, bool visited, int newFlag, string shown)
        {
            using (GameRun run = UserWithSave(u =>
            {
                u.UpgradesProgress["Blacksmith"] = 1;
                if (visited)
                {
                    u.SetTutorialShowed("killian");
                }
                u.RoyalCommendation = commendations;
                u.CraftItemsProgress[GameData.CraftItemType.Bomb] = new SerVect2i(5, newFlag);
                u.CraftItemsProgress[GameData.CraftItemType.Brush] = new SerVect2i(3, -1);
            }))
            {
                string output = OnMap(run, "screen BlacksmithBubblePrefab(Clone)");
                Assert.Contains("BlacksmithBubblePrefab(Clone)\n  " + shown, output);
            }
        }
    }
}
