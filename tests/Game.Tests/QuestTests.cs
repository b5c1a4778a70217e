/*
 * Covers the bridge quest: offering it after a win, completing it through its window, refusing
 * completion when items are short, and the rule that decides completion. The first two tests build
 * a saved user with Saves.UserWithSave, play on the map and read the user back. The theory calls
 * PlayerSettings.IsCanCompleteQuest in process, with no game run.
 */
using Xunit;

namespace Game.Tests
{
    public class QuestTests
    {
        /// <summary>
        /// Quest id passed to AddQuest and IsCanCompleteQuest and compared with the user's
        /// CurrentQuests.
        /// </summary>
        private const string Bridge = "BridgeOverTroubledWaters";

        /// <summary>
        /// Alice has won levels 1 to 3 and holds what the bridge quest asks for (rope 3, nails 4, wood 30)
        /// less the shortfall.
        /// </summary>
        private static GameRun WithBridgeItems(int ropeShort, System.Action<UserData> edit)
        {
            // Each of the three levels is stored as completed with two stars and its flags set,
            // and level 3 is the current one.
            return Saves.UserWithSave(u =>
            {
                for (int i = 1; i <= 3; i++)
                {
                    u.MapPointsData[i.ToString()] = new MapPointData { Id = i.ToString(), State = (int)MapPointState.MPS_COMPLETED, Stars = 2, AnimationShowed = true, NormalModeEnded = true };
                }
                u.CurrentLevelNumber = 3;
                // A ropeShort of 0 gives the 3 ropes the quest wants, and 1 gives 2.
                u.AddItem(GameData.ItemType.rope, 3 - ropeShort);
                u.AddItem(GameData.ItemType.nails, 4);
                // Wood is 35, five over the 30 the quest takes, so the leftover can be checked
                // after completion.
                u.Resources[ResourceType.Wood] = 35;
                // Runs last, so a test's edit can add to or override the setup above.
                edit(u);
            });
        }

        [Fact]
        public void AQuestOfferedAfterAWinIsTakenInItsDialogueAndItsItemsPayForTheReward()
        {
            // The win trigger makes the map offer a quest as if a level had just been won.
            using (GameRun run = WithBridgeItems(0, u => u.LastLevelWinTrigger = true))
            {
                // Each popup is dismissed with a mouse press and release at 500,400. The first
                // popup follows the new-quest bubble and the second follows Complete. The Bridge
                // object is sampled once the reward has played.
                string output = Saves.OnMap(run, "wait 2", "screen NewQuestBubblePrefab(Clone)", "click NewQuestBubblePrefab(Clone)", "wait 6",
                    "screen QuestPopupPlace", "mouse down 500 400", "mouse up 500 400", "wait 3", "screen QuestBubblePrefab(Clone)",
                    "click QuestBubblePrefab(Clone)", "wait 1", "screen quest_window", "click QuestWindowButton", "wait 4",
                    "screen QuestPopupPlace", "mouse down 500 400", "mouse up 500 400", "wait 3", "screen Bridge", "click MapButtonHome", "wait 2");
                Assert.Contains("NewQuestBubblePrefab(Clone)\n  Back sprite", output);
                Assert.Contains("QuestName \"Bridge over Troubled Waters\"", output);
                Assert.Contains("QuestBubblePrefab(Clone)\n  Back sprite", output);
                // Slot_0 0 and Slot_1 0 list the quest's items, and Slot_0 1 lists its resource,
                // with the amounts 3, 4 and 30.
                Assert.Contains("Slot_0 0\n      Icon image rope.png\n      Text \"3\"\n    Slot_1 0\n      Icon image nails.png\n      Text \"4\"\n"
                    + "    Slot_0 1\n      Icon image Wood.png\n      Text \"30\"", output);
                Assert.Contains("QuestWindowButton [button]\n    Text \"Complete\"", output);
                Assert.Contains("BonusNameText \"30 gold coins\"", output);
                Assert.Contains("Bridge\n  Bridge_U sprite Bridge_U", output);
                // An empty edit is used only to read back the saved user.
                UserData user = Saves.EditUser(run, u => { });
                Assert.Empty(user.CurrentQuests);
                // The reward is 30 gold on top of the starting gold, and both ropes and 30 of the
                // 35 wood are taken.
                Assert.Equal(Consts.START_GOLD_COUNT + 30, user.GetGoldCount());
                Assert.Equal(0, user.GetItemsCount(GameData.ItemType.rope));
                Assert.Equal(5, user.GetItemsCount(GameData.ItemType.Wood));
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void AQuestWhoseItemsAreShortCannotBeCompleted()
        {
            // With 2 ropes against the 3 needed and the quest already taken, only the Complete
            // button's state is checked.
            using (GameRun run = WithBridgeItems(1, u => u.AddQuest(Bridge)))
            {
                string output = Saves.OnMap(run, "wait 1", "click QuestBubblePrefab(Clone)", "wait 1", "screen QuestWindowButton", "click QuestWindowButton", "wait 2");
                Assert.Contains("QuestWindowButton [button, off]", output);
                Assert.Contains("click: QuestWindowButton is not interactable", output);
                UserData user = Saves.EditUser(run, u => { });
                // The refused click leaves the quest open and the 2 ropes untouched.
                Assert.Equal(new[] { Bridge }, user.CurrentQuests);
                Assert.Equal(2, user.GetItemsCount(GameData.ItemType.rope));
            }
        }

        [Theory]
        [InlineData(3, 4, 30, true)]
        [InlineData(3, 3, 30, false)]
        [InlineData(3, 4, 29, false)]
        public void AQuestCanBeCompletedOnlyWithAllItsItemsAndResources(int rope, int nails, int wood, bool can)
        {
            // Inventory items are cleared so only the counts set here decide the result. With
            // exact amounts the quest can be completed; one nail short or one wood short, it
            // cannot.
            PlayerSettings settings = InProcess.Settings();
            settings.User.InventoryItems.Clear();
            settings.User.AddItem(GameData.ItemType.rope, rope);
            settings.User.AddItem(GameData.ItemType.nails, nails);
            settings.User.Resources[ResourceType.Wood] = wood;
            Assert.Equal(can, settings.IsCanCompleteQuest(Bridge));
        }
    }
}
