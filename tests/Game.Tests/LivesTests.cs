/*
 * Tests of the lives and gold docks on the map. Each test starts the game from a save prepared by
 * LivesSince or LevelRuns.Before, drives it with scripted commands through Saves.OnMap, and checks
 * the printed screen dumps. LivesSince backdates the life counter's start so that the refill timer
 * has already run for the given minutes when the game opens. The lost-level and gold tests instead
 * play a level through LevelRuns.Play. After a run, Saves.EditUser with an empty edit reads the
 * saved user back.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class LivesTests
    {
        /// <summary>
        /// Sets the saved lives and feathers and puts the counter's start the given minutes before
        /// now, in DateTime ticks, so a half-hour refill has partly or fully passed. For example, 2
        /// lives and 75 minutes gives two earned lives plus 15 minutes toward the next one.
        /// </summary>
        private static GameRun LivesSince(int lives, int minutes, int feathers = 1)
        {
            return Saves.UserWithSave(u =>
            {
                u.Lives = lives;
                u.LivesStartCounterTime = DateTime.Now.AddMinutes(-minutes).Ticks;
                u.Feathers = feathers;
            });
        }

        [Fact]
        public void TheHeartDockCountsDownToTheNextLifeAndAFeatherRefillsThem()
        {
            using (GameRun run = LivesSince(2, 75))
            {
                // Screens are taken before and after the feather popup, so the output holds the
                // dock's countdown, the popup with its feather count, and the refilled dock.
                string output = Saves.OnMap(run, "screen HeartDock", "click HeartDock/PlusButton", "wait 1", "screen LivesFeatherPopup(Clone)",
                    "click LivesFeatherPopup(Clone)/FeatherButton", "wait 1", "screen map_main_menu");
                // Two lives came while the game was closed; a quarter hour of the next one has passed.
                Assert.Matches("HeartDock\n  PlusButton \\[button\\]\n  CountText \"4\"\n  DescriptionText \"14:[0-5][0-9]\"", output);
                Assert.Contains("FeatherButton [button]\n    CountText \"1\"\n  Text \"Refill your lives with a phoenix feather.\"", output);
                // This dump is taken from map_main_menu, so HeartDock sits one level deeper and
                // its children are indented four spaces.
                Assert.Contains("HeartDock\n    CountText \"5\"\n    DescriptionText \"Full\"", output);
                Assert.Contains("PhoenixFeatherEffect\n", output);
                // The one saved feather was spent on the refill.
                Assert.Equal(0, Saves.EditUser(run, u => { }).Feathers);
            }
        }

        [Theory]
        [InlineData(1, 200, "CountText \"5\"\n  DescriptionText \"Full\"")]
        [InlineData(4, 10, "PlusButton [button]\n  CountText \"4\"\n  DescriptionText \"19:")]
        public void LivesComeOneEachHalfHourUpToTheMost(int lives, int minutes, string shown)
        {
            using (GameRun run = LivesSince(lives, minutes))
            {
                Assert.Contains("HeartDock\n  " + shown, Saves.OnMap(run, "screen HeartDock"));
            }
        }

        [Fact]
        public void WithoutFeathersTheLivesPopupOpensTheShopsFeatherTab()
        {
            using (GameRun run = LivesSince(3, 0, 0))
            {
                string output = Saves.OnMap(run, "click HeartDock/PlusButton", "wait 1", "click LivesFeatherPopup(Clone)/FeatherButton", "wait 1", "screen shop", "screen HeartDock");
                // The popup sent the player to the shop instead of refilling, and the next check
                // shows the lives unchanged at 3.
                Assert.Contains("ShopTabButton_2 [button, off]", output);
                Assert.Contains("CountText \"3\"", output);
            }
        }

        [Fact]
        public void ALostLevelCostsALifeAndStartsTheCountdown()
        {
            // A horse in normal state gives no extra moves, so level 8's one move is lost with the swap.
            using (GameRun run = LevelRuns.Before(8, u => u.HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME * 0.6f))
            {
                // The level is lost, the resurrect window is dumped, ExitButton leaves, and the
                // dock is dumped after the return to the map.
                string output = Saves.OnMap(run, LevelRuns.Play(8, "wait 4", "screen resurrect_window", "click ExitButton", "wait 5", "screen HeartDock"));
                Assert.Contains("ExitButton [button]", GameRun.Screens(output)[1]);
                // One of 5 lives is gone, and the new countdown starts just under the full half
                // hour.
                Assert.Matches("HeartDock\n  PlusButton \\[button\\]\n  CountText \"4\"\n  DescriptionText \"29:[0-5][0-9]\"", GameRun.After(output, "screen"));
            }
        }

        [Fact]
        public void TheGoldDockCountsUpToABadgeReward()
        {
            // The third badge pays 10 gold when the next level is won.
            using (GameRun run = LevelRuns.Before(4, u => { }))
            {
                // After the win and 3 seconds, the gold dock is dumped 60 times 0.033 seconds
                // apart, about two seconds in all, to catch the count while it rises.
                string output = Saves.OnMap(run, LevelRuns.Play(4, LevelRuns.Finish.Concat(new[] { "wait 3" })
                    .Concat(Enumerable.Repeat(new[] { "wait 0.033", "screen GoldDock" }, 60).SelectMany(c => c)).ToArray()));
                // Reads every printed gold count in the order the dumps came.
                int[] shown = Regex.Matches(output, "GoldDock\n  CountText \"(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
                Assert.Equal(100, shown[0]);
                Assert.Equal(110, shown[shown.Length - 1]);
                Assert.Contains(shown, n => n > 100 && n < 110);
                // Equal to its sorted copy means the count never dropped between two samples.
                Assert.Equal(shown.OrderBy(n => n), shown);
                Assert.Contains("HeartDockPlusPopup(Clone)\n    CounterText \"+10\"", output);
            }
        }
    }
}
