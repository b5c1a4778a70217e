/*
 * Tests artefact sets, the artefact found window, daily rewards and the slot machine. Most tests
 * build a saved user with Saves.UserWithSave, play on the map and compare the UI text and the
 * saved user. The slot machine reward tests run in process instead. They instantiate the machine's
 * prefab, set its private winPositions field through reflection, call OnStopSpin and run frames
 * until the reward popup shows. Close destroys the form and reseeds UnityEngine.Random with 0, so
 * later in-process tests in the same process see the same random sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Artefact sets, the artefact found window, daily rewards and the slot machine.
    /// </summary>
    public class RewardsTests
    {
        /// <summary>
        /// The daily rewards window is reached through the slot machine bubble on the map, so the
        /// bubble must show; every user built here sets the Casino upgrade.
        /// </summary>
        private static readonly string[] OpenDailyRewards = { "click SlotMachineBubble(Clone)", "wait 1", "click btnDailyRewards", "wait 1" };

        /// <summary>
        /// Gives the house set's first three artefacts. Passing true adds Relic3, which
        /// ASetCompletesOnlyWhenEveryItemIsHeld shows is needed for the set to complete.
        /// </summary>
        private static void HoldSetHouse(UserData user, bool every)
        {
            foreach (GameData.ItemType item in new[] { GameData.ItemType.HouseWinderfall, GameData.ItemType.Relic1, GameData.ItemType.Relic2 })
            {
                user.AddArtefactItem(item);
            }
            if (every)
            {
                user.AddArtefactItem(GameData.ItemType.Relic3);
            }
        }

        /// <summary>
        /// A fresh day table: day 1 of the given reward, the others gold.
        /// </summary>
        private static void DayTable(UserData user, GameData.DailyRewardType day1, int amount)
        {
            // A Casino value of 1 makes the slot machine bubble show, as the bubble theory finds
            // for 0 but not for -1.
            user.UpgradesProgress["Casino"] = 1;
            // Thirty days, every one worth the same amount and marked uncollected with -1; only
            // day 1's reward type is chosen by the caller.
            user.DailyRewardsTable = Enumerable.Range(1, 30).Select(d => new DailyReward { DayNum = d, RewardType = d == 1 ? day1 : GameData.DailyRewardType.DRT_Gold, Amount = amount, Collected = -1 }).ToList();
        }

        [Fact]
        public void ACompletedSetPlaysItsRewardOnTheMapAndTheWindowShowsTheSets()
        {
            using (GameRun run = Saves.UserWithSave(u =>
            {
                Saves.WonUpTo(u, 2);
                HoldSetHouse(u, true);
            }))
            {
                int gold = Saves.User(run).GetGoldCount();
                // The artefacts window is sampled three times as the set reward plays after the
                // map opens. After it is closed, the artefacts bubble reopens the window, and that
                // last screen is the one checked below.
                string output = run.Play("wait 5", "click ButtonPlay", "wait 3.5", "screen artefacts_window", "wait 0.5", "screen artefacts_window", "wait 0.5",
                    "screen artefacts_window", "wait 4", "click ButtonClose", "wait 1", "click ArtifactsBubblePrefab(Clone)", "wait 1", "screen artefacts_window");
                Assert.Contains("ArtefactCompleteText \"Set complete!\"", output);
                Assert.Contains("CheckmarkImage image Checkmark", output);
                Assert.Contains("Text \"25 gold bars\"", output);
                string shown = GameRun.After(output, "screen artefacts_window");
                Assert.Contains("NameTextGroup \"The Old House\"", shown);
                Assert.Contains("SilhouetteImage image Slot_Relic4.png", shown);
                Assert.Contains("RewardImage image RewardSprites2\n      Text \"2\"", shown);
                // The house set is the only complete one of the eight.
                Assert.Contains("SetText \"Artefact sets 1 / 8\"", shown);
                Assert.DoesNotContain("Exception", output);
                UserData user = Saves.User(run);
                Assert.True(user.ArtefactSetsProgress["SetHouse"]);
                // The set reward adds 25 gold once.
                Assert.Equal(gold + 25, user.GetGoldCount());
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ASetCompletesOnlyWhenEveryItemIsHeld(bool every)
        {
            using (GameRun run = Saves.UserWithSave(u =>
            {
                Saves.WonUpTo(u, 2);
                HoldSetHouse(u, every);
            }))
            {
                int gold = Saves.User(run).GetGoldCount();
                Saves.OnMap(run, "wait 3");
                UserData user = Saves.User(run);
                // Without Relic3 the set stays incomplete and no gold is paid.
                Assert.Equal(every, user.ArtefactSetsProgress["SetHouse"]);
                Assert.Equal(gold + (every ? 25 : 0), user.GetGoldCount());
            }
        }

        [Fact]
        public void AFoundArtefactShowsItsWindowAndALaterFindWaitsInTheQueue()
        {
            using (GameRun run = Saves.UserWithSave(u =>
            {
                DayTable(u, GameData.DailyRewardType.DRT_Artifact, 1);
                // Day 2 also gives an artefact, and a game day count of 2 lets both days be
                // collected in one visit.
                u.DailyRewardsTable[1].RewardType = GameData.DailyRewardType.DRT_Artifact;
                u.gameDayCount = 2;
            }))
            {
                // Two artefacts are collected back to back. The UICanvas samples show the first
                // found window, then the second after closing, then the artefacts window, then the
                // daily rewards window after closing that.
                string output = Saves.OnMap(run, OpenDailyRewards.Concat(new[] { "click DailyRewardsSlot_1/ButtonSlot", "click DailyRewardsSlot_2/ButtonSlot", "wait 1.5",
                    "screen UICanvas", "wait 1", "click ButtonClose", "wait 1", "screen UICanvas", "click ButtonViewArtifacts", "wait 1", "screen UICanvas",
                    "click ButtonClose", "wait 1", "screen UICanvas" }).ToArray());
                List<GameData.ItemType> found = Saves.User(run).ArtefactItems.Keys.ToList();
                Assert.Equal(2, found.Count);
                // Each command is echoed with "> ", so splitting on it and skipping the text
                // before the first sample leaves one piece per UICanvas screen, in order.
                string[] screens = output.Split("> screen UICanvas").Skip(1).ToArray();
                Assert.Contains("artifact_collected\n", screens[0]);
                Assert.Contains("AArtifactNameText \"" + Localer.GetText(found[0].ToString()) + "\"", screens[0]);
                // The second find waits until the first window closes; the artefacts are expected
                // in the order of the saved dictionary's keys.
                Assert.Contains("AArtifactNameText \"" + Localer.GetText(found[1].ToString()) + "\"", screens[1]);
                Assert.Contains("ACompletionText \"Collected: ", screens[1]);
                Assert.Contains("artefacts_window\n", screens[2]);
                Assert.Contains("ItemImage image " + found[1] + ".png", screens[2]);
                Assert.Contains("daily_rewards\n", screens[3]);
                Assert.DoesNotContain("artifact_collected", screens[3]);
            }
        }

        [Fact]
        public void TheDailyRewardsWindowShowsTheDayTableAndCollectsTheDaysReward()
        {
            // No day table is set here, so the one checked is the game's own.
            using (GameRun run = Saves.UserWithSave(u => u.UpgradesProgress["Casino"] = 1))
            {
                string output = Saves.OnMap(run, OpenDailyRewards.Concat(new[] { "screen daily_rewards", "click DailyRewardsSlot_1/ButtonSlot", "wait 0.5", "screen DailyRewardsSlot_1", "screen SlotMachineBubble(Clone)" }).ToArray());
                string table = GameRun.After(output, "screen daily_rewards");
                Assert.Contains("DailyRewardsSlot_1\n      ButtonSlot [button]\n", table);
                Assert.Contains("DailyRewardsSlot_30\n", table);
                // Only day 1 has a button on a fresh table; day 2's slot has none yet.
                Assert.DoesNotContain("DailyRewardsSlot_2\n      ButtonSlot", table);
                Assert.Contains("txtResetInfo \"29 days until a new table\"", table);
                Assert.Contains("DailyRewardsSlot_1\n  IconCheck image Check\n", GameRun.After(output, "screen DailyRewardsSlot_1"));
                // After day 1 is collected, the bubble drops its NewText marker.
                Assert.DoesNotContain("NewText", GameRun.After(output, "screen SlotMachineBubble(Clone)"));
                Assert.DoesNotContain("Exception", output);
                // The collected day records 1 in place of the -1 it started with.
                Assert.Equal(1, Saves.User(run).DailyRewardsTable[0].Collected);
            }
        }

        [Fact]
        public void ADayIsCollectedOnceAndTheNextDayOpensADayLater()
        {
            // Day 1 pays 3 gold. The second click finds no button, so the day cannot be paid
            // twice.
            using (GameRun run = Saves.UserWithSave(u => DayTable(u, GameData.DailyRewardType.DRT_Gold, 3)))
            {
                int gold = Saves.User(run).GetGoldCount();
                string first = Saves.OnMap(run, OpenDailyRewards.Concat(new[] { "click DailyRewardsSlot_1/ButtonSlot", "wait 1", "click DailyRewardsSlot_1/ButtonSlot", "wait 1" }).ToArray());
                Assert.Contains("click: nothing named DailyRewardsSlot_1/ButtonSlot", first);
                Assert.Equal(gold + 3, Saves.User(run).GetGoldCount());
                // Reopening on the same day shows no slot with a button.
                string sameDay = Saves.OnMap(run, OpenDailyRewards.Concat(new[] { "screen SlotsContainer" }).ToArray());
                Assert.DoesNotContain("ButtonSlot", GameRun.After(sameDay, "screen SlotsContainer"));
                // Moving the last login back one day makes the next run a new day.
                Saves.EditUser(run, u => u.lastLoginDate = DateTime.Now.AddDays(-1));
                // Puts a RemainingTokens screen after the bubble opens and before the daily
                // rewards button, then samples the slots at the end.
                string nextDay = Saves.OnMap(run, OpenDailyRewards.Take(2).Append("screen RemainingTokens").Concat(OpenDailyRewards.Skip(2)).Append("screen SlotsContainer").ToArray());
                // The new day's slot token shows at the machine's first opening.
                Assert.Contains("RemainingTokens [button, off]\n  TokenCount \"1\"", nextDay);
                Assert.Contains("DailyRewardsSlot_1\n    IconCheck image Check\n", nextDay);
                Assert.Contains("DailyRewardsSlot_2\n    ButtonSlot [button]\n", nextDay);
                // Gold is unchanged because day 2 is only opened, not collected.
                Assert.Equal(gold + 3, Saves.User(run).GetGoldCount());
            }
        }

        [Theory]
        [InlineData(GameData.DailyRewardType.DRT_Gold)]
        [InlineData(GameData.DailyRewardType.DRT_GoldKey)]
        [InlineData(GameData.DailyRewardType.DRT_PhoenixFeather)]
        [InlineData(GameData.DailyRewardType.DRT_PowerUp)]
        [InlineData(GameData.DailyRewardType.DRT_SlotTocken)]
        public void ADaysRewardGivesItsAmountOfItsKind(GameData.DailyRewardType reward)
        {
            // Reads the counter each reward type adds to; any other type, here the slot token,
            // falls through to SlotTokens.
            Func<UserData, int> held = u => reward == GameData.DailyRewardType.DRT_Gold ? u.GetGoldCount()
                : reward == GameData.DailyRewardType.DRT_GoldKey ? u.GetItemsCount(GameData.ItemType.gold_treasure_chest_key)
                : reward == GameData.DailyRewardType.DRT_PhoenixFeather ? u.Feathers
                : reward == GameData.DailyRewardType.DRT_PowerUp ? u.PowerUpCounter.Values.Sum()
                : u.SlotTokens;
            using (GameRun run = Saves.UserWithSave(u => DayTable(u, reward, 2)))
            {
                int before = held(Saves.User(run));
                Saves.OnMap(run, OpenDailyRewards.Concat(new[] { "click DailyRewardsSlot_1/ButtonSlot", "wait 1" }).ToArray());
                // Each reward type adds the table's amount of 2.
                Assert.Equal(before + 2, held(Saves.User(run)));
            }
        }

        [Fact]
        public void TheSlotMachineSpinsForATokenPaysItsRewardAndSellsMoreTokens()
        {
            using (GameRun run = Saves.UserWithSave(u =>
            {
                u.UpgradesProgress["Casino"] = 1;
                u.SlotTokens = 1;
            }))
            {
                // One token pays for a spin, and the reward popup is dismissed with a press at
                // 500,300. Tokens are then bought through ButtonBuy#2 and ButtonBuy.
                string output = Saves.OnMap(run, "screen SlotMachineBubble(Clone)", "hover SlotMachineBubble(Clone)", "click SlotMachineBubble(Clone)", "wait 1", "screen SlotMachine",
                    "click knobeUp", "wait 1.5", "screen SlotMachine", "wait 8", "screen AfterQuestPopup(Clone)",
                    "mouse down 500 300", "mouse up 500 300", "wait 1", "screen SlotMachine",
                    "click RemainingTokens", "wait 1", "click ButtonBuy#2", "wait 1", "click ButtonBuy", "wait 1", "click ButtonClose", "wait 1.5", "screen SlotMachine");
                Assert.Contains("SlotMachineBubble(Clone)\n  NewText sprite NewText", output);
                // The trailing newline keeps the SlotMachineBubble(Clone) screen out of the split,
                // leaving four machine samples: before the spin, during it, after the reward, and
                // after buying.
                string[] machine = output.Split("> screen SlotMachine\n").Skip(1).ToArray();
                Assert.Contains("knobeUp [button]", machine[0]);
                Assert.Contains("RemainingTokens [button, off]\n    TokenCount \"1\"", machine[0]);
                Assert.Contains("knobeDown\n", machine[1]);
                Assert.Contains("TokenCount \"Buy more\"", machine[1]);
                Assert.Contains("BonusNameText", GameRun.After(output, "screen AfterQuestPopup(Clone)"));
                // With no tokens left the lever is off and the token button offers "Buy more".
                Assert.Contains("knobeUp [button, off]", machine[2]);
                Assert.Contains("RemainingTokens [button]\n    TokenCount \"Buy more\"", machine[2]);
                Assert.Contains("knobeUp [button]", machine[3]);
                Assert.Contains("TokenCount \"5\"", machine[3]);
                Assert.DoesNotContain("Exception", output);
                // The spin used up the one token, so the 5 held now are the bought ones.
                Assert.Equal(5, Saves.User(run).SlotTokens);
                Assert.Equal(12, Saves.User(run).TradeTickets);
            }
        }

        [Theory]
        [InlineData(-1, false)]
        [InlineData(0, true)]
        public void TheSlotMachineBubbleShowsOnceTheCasinoIsBuilt(int casino, bool shown)
        {
            // A Casino value of -1 hides the bubble, and 0 shows it.
            using (GameRun run = Saves.UserWithSave(u => u.UpgradesProgress["Casino"] = casino))
            {
                string output = Saves.OnMap(run, "screen SlotMachineBubble(Clone)");
                Assert.Equal(shown, output.Contains("SlotMachineBubble(Clone)\n  NewText sprite NewText"));
            }
        }

        [Theory]
        [InlineData(3, 3, 3, 5)]
        [InlineData(3, 0, 3, 1)]
        public void ThreePowerUpIconsGiveFivePowerUpsAndTwoGiveOne(int reel1, int reel2, int reel3, int powerUps)
        {
            UserData user = InProcess.Settings().User;
            int before = user.PowerUpCounter.Values.Sum();
            // The test's name ties icon 3 to power-ups. Three of them give 5 power-ups, and two
            // with a different middle icon give 1.
            Stop(reel1, reel2, reel3);
            Assert.Equal(before + powerUps, user.PowerUpCounter.Values.Sum());
        }

        [Fact]
        public void NoMatchingIconsGiveASmallReward()
        {
            UserData user = InProcess.Settings().User;
            // Adds up every counter the small reward might go to, so whichever it picks, the total
            // rises by one of 2, 50 or 1.
            Func<int> held = () => user.GetGoldCount() + (int)user.Resources.Values.Sum() + user.GetItemsCount(GameData.ItemType.silver_treasure_chest_key) + user.Lives;
            int before = held();
            Stop(0, 1, 2);
            Assert.Contains(held() - before, new[] { 2, 50, 1 });
        }

        [Fact]
        public void ThreeFeathersShowAFeatherAsTheReward()
        {
            // Stop returns the reward name shown in the popup.
            Assert.Equal("1 phoenix feather", Stop(1, 1, 1));
        }

        [Fact]
        public void TheSecondReelCopiesTheFirstFourTimesInTen()
        {
            GameObject form;
            SlotMachineController machine = Machine(out form);
            int same = 0;
            for (int i = 0; i < 200; i++)
            {
                // Each StartTween picks new reel stops, which are read straight from the private
                // field and counted when the first two match.
                machine.StartTween();
                int[] reels = (int[])WinPositions.GetValue(machine);
                same += reels[0] == reels[1] ? 1 : 0;
            }
            Close(form);
            // 0.4 + 0.6 / 5 of the spins: about 104 of 200; without the copy about 40.
            Assert.InRange(same, 80, 130);
        }

        /// <summary>
        /// The private field holding the reels' stop positions; Stop writes it and the copy test
        /// reads it.
        /// </summary>
        private static readonly FieldInfo WinPositions = typeof(SlotMachineController).GetField("winPositions", BindingFlags.Instance | BindingFlags.NonPublic);

        private static SlotMachineController Machine(out GameObject form)
        {
            // The in-process manager is set up before the slot machine prefab is created, and one
            // frame is run before the controller is looked up.
            InProcess.Manager();
            form = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("prefabs/UI/UIPages/slot_machine"));
            EngineLoop.Frame();
            return form.transform.Find("SlotMachineObj/SlotMachine").GetComponent<SlotMachineController>();
        }

        /// <summary>
        /// The random numbers then start again as in a fresh process, for the other tests made in this one.
        /// </summary>
        private static void Close(GameObject form)
        {
            // Object.Destroy only takes effect at the end of a frame, so a frame is run before the
            // random state is reset.
            UnityEngine.Object.Destroy(form);
            EngineLoop.Frame();
            UnityEngine.Random.InitState(0);
        }

        /// <summary>
        /// A slot machine whose reels stopped on these icons, run until its reward shows; the reward's
        /// name as shown.
        /// </summary>
        private static string Stop(params int[] icons)
        {
            GameObject form;
            SlotMachineController machine = Machine(out form);
            // Writes the chosen icons over the machine's positions and calls OnStopSpin as if the
            // reels had stopped there. Ninety frames are run so the reward popup can appear before
            // its text is read.
            WinPositions.SetValue(machine, icons);
            machine.OnStopSpin();
            for (int i = 0; i < 90; i++)
            {
                EngineLoop.Frame();
            }
            string shown = machine.AAfterQuestPopup.transform.Find("AfterQuestWindowInnerData(Clone)/BonusNameText").GetComponent<UnityEngine.UI.Text>().text;
            Close(form);
            return shown;
        }
    }
}
