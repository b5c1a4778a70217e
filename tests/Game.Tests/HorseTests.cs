/*
 * Checks the horse feature end to end. Most tests seed a save through Saves.UserWithSave, with the
 * food and stamina timers set as fractions of their maximums, run the built game on a commands
 * file and read the printed screens back. Sticks cuts one meter's latest print out of the output
 * and counts its coloured sticks, so a full meter reads 15. One theory calls the shared in-process
 * PlayerSettings directly instead.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class HorseTests
    {
        /// <summary>
        /// The coloured sticks a meter shows in the output of "screen" + its name, the last time it
        /// was printed.
        /// </summary>
        private static int Sticks(string output, string meter)
        {
            // After starts at the last "> screen" of this meter, so a meter printed twice is
            // judged by its latest print; if it was never printed, LastIndexOf gives -1 and
            // Substring throws, failing the test.
            string shown = GameRun.After(output, "screen " + meter);
            // The next command prompt ends this screen's text; with none, the screen runs to the
            // end of the output.
            int end = shown.IndexOf("\n> ", 1);
            // Only Red, Orange, Yellow and Green stick images count, so any other image on the
            // meter is left out.
            return Regex.Matches(end < 0 ? shown : shown.Substring(0, end), "image (Red|Orange|Yellow|Green)Stick").Count;
        }

        /// <summary>
        /// FOOD and STAMINA are fractions of the maximum timers, 1 meaning full; EDIT runs after
        /// both are set, so it can still change them.
        /// </summary>
        private static GameRun HorseAt(float food, float stamina, Action<UserData> edit = null)
        {
            return Saves.UserWithSave(u =>
            {
                u.HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME * food;
                u.HorseStaminaTimer = MapConsts.HORSE_STAMINA_MAX_TIME * stamina;
                edit?.Invoke(u);
            });
        }

        [Fact]
        public void AChosenAndNamedHorseShowsItsStateItsMetersAndItsStateWindow()
        {
            using (var run = new GameRun())
            {
                // The map's intro and its dialogue lead to the horse selection.
                string output = run.Play("wait 5", "type InputField Alice", "click NewUserButtonOkForce", "wait 2", "click RelaxedButtonYes", "wait 1",
                    "click ButtonPlay", "wait 6", "screen map_main_menu", "wait 8", "click ButtonHorse_2", "wait 1",
                    "type InputField Star", "click ButtonOk", "wait 1", "screen HorseAvatarDock", "screen HorseFoodMeterDock", "screen HorseStaminaMeterDock",
                    "click Button_0", "wait 1", "screen horse_state");
                // No horse docks before the horse is chosen.
                Assert.Contains("map_main_menu\n  MapButtonHome [button]\n  ButtonInventory [button]\n  HeartDock", output);
                Assert.Contains("NameText \"Star\"\n  StateText \"Healthy\"\n  Base\n    Button_0 [button]\n    ImageCurrent image HealthySprites2", output);
                // A new horse starts with both meters full, at 15 sticks each.
                Assert.Equal(15, Sticks(output, "HorseFoodMeterDock"));
                Assert.Equal(15, Sticks(output, "HorseStaminaMeterDock"));
                Assert.Contains("Text \"Star is healthy.\\nMoves in each level: +10.\\nFeed your horse", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        /// <summary>
        /// Food at 0.8 gives Healthy and 0.7 gives Normal, so a boundary lies between them; stamina
        /// at 0.4 gives Malnourished although food is full, which shows that the lower meter
        /// decides.
        /// </summary>
        [Theory]
        [InlineData(0.8f, 1f, GameData.HorseState.Healthy)]
        [InlineData(0.7f, 1f, GameData.HorseState.Normal)]
        [InlineData(1f, 0.4f, GameData.HorseState.Malnourished)]
        [InlineData(0.2f, 1f, GameData.HorseState.Dying)]
        public void TheHorsesStateIsSetByTheLowerOfItsMeters(float food, float stamina, GameData.HorseState state)
        {
            // The manager is made once per test process, so every case reuses the same user and
            // overwrites both timers before the state is recomputed.
            PlayerSettings settings = InProcess.Settings();
            settings.User.HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME * food;
            settings.User.HorseStaminaTimer = MapConsts.HORSE_STAMINA_MAX_TIME * stamina;
            settings.UpdateHorseState();
            Assert.Equal(state, settings.User.HorseCurrentState);
        }

        [Fact]
        public void FeedingTakesFoodFromTheStoreIntoTheFoodMeter()
        {
            using (GameRun run = HorseAt(0.5f, 1f, u => u.Resources[ResourceType.Food] = 200))
            {
                string output = Saves.OnMap(run, "screen HorseFoodMeterDock", "click HorseFoodMeterDock/Base/PlusButton", "wait 2", "screen HorseFoodMeterDock");
                // Cutting the output before the click keeps Sticks on the first print, where a
                // half meter shows 7 sticks.
                Assert.Equal(7, Sticks(output.Substring(0, output.IndexOf("> click HorseFood")), "HorseFoodMeterDock"));
                Assert.Equal(10, Sticks(output, "HorseFoodMeterDock"));
                // The store drops from 200 to 50, so the one click moved 150 food while the meter
                // rose from 7 to 10 sticks.
                Assert.Equal(50, Saves.EditUser(run, u => { }).Resources[ResourceType.Food]);
            }
        }

        [Fact]
        public void AHorseItemFromItsPopupFillsTheStaminaMeter()
        {
            using (GameRun run = HorseAt(1f, 0.5f, u => u.HorseItems[GameData.CraftItemType.Saddle] = 2))
            {
                string output = Saves.OnMap(run, "click HorseStaminaMeterDock/Base/PlusButton", "wait 1", "screen HorseStaminaMeterPopupPrefab(Clone)",
                    "click SaddleButton", "wait 2", "screen HorseStaminaMeterDock");
                Assert.Contains("SaddleButton [button]\n    CountText \"2\"\n  HorseshoeButton [button, off]\n  ReinsButton [button, off]\n  BrushButton [button, off]", output);
                Assert.Contains("SaddleButton [button]\n      CountText \"1\"", output);
                // The saddle takes stamina from half to a full 15 sticks, and its count falls from
                // 2 to 1.
                Assert.Equal(15, Sticks(output, "HorseStaminaMeterDock"));
            }
        }

        [Theory]
        [InlineData(1, "StateText \"Healthy\"")]
        [InlineData(0, "StateText \"Dying\"")]
        public void ADyingHorseAsksForAPhoenixFeatherThatRevivesIt(int feathers, string state)
        {
            // Food at 0.1 makes the horse Dying, so the food meter's plus button opens the feather
            // popup.
            using (GameRun run = HorseAt(0.1f, 1f, u => u.Feathers = feathers))
            {
                string output = Saves.OnMap(run, "screen HorseAvatarDock", "click HorseFoodMeterDock/Base/PlusButton", "wait 1", "screen HorseFeatherPopup(Clone)",
                    "click HorseFeatherPopup(Clone)/FeatherButton", "wait 1", "screen map_main_menu", "screen shop");
                Assert.Contains("StateText \"Dying\"", output);
                Assert.Contains("Text \"Revive your horse with a phoenix feather.\"", output);
                // Only the map printed after the feather click is searched, so the Dying state
                // shown before it can't satisfy the check.
                Assert.Contains(state, GameRun.After(output, "screen map_main_menu"));
                // Comparing booleans checks both ways: the feather effect appears with one feather
                // and not with none.
                Assert.Equal(feathers == 1, output.Contains("PhoenixFeatherEffect\n"));
                Assert.Equal(feathers == 0, output.Contains("ShopTabButton_2 [button, off]"));
            }
        }

        [Fact]
        public void TimeAwayWearsTheHorseDown()
        {
            // Three days since the saved UTC time wear the full meters down, to Normal with food
            // at 9 of 15 sticks.
            using (GameRun run = HorseAt(1f, 1f, u => u.HorseLastTime = DateTime.UtcNow.AddDays(-3)))
            {
                string output = Saves.OnMap(run, "screen HorseAvatarDock", "screen HorseFoodMeterDock");
                Assert.Contains("StateText \"Normal\"", output);
                Assert.Equal(9, Sticks(output, "HorseFoodMeterDock"));
            }
        }

        [Fact]
        public void AWonLevelWearsTheHorseDownAStepAndItsStateGivesTheLevelsExtraMoves()
        {
            // Food at 0.75 lies between the 0.7 and 0.8 of the theory above.
            using (GameRun run = LevelRuns.Before(4, u => u.HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME * 0.75f))
            {
                string output = Saves.OnMap(run, LevelRuns.Play(4, LevelRuns.Finish.Concat(new[] { "wait 6", "click statistic_window/ButtonYes", "wait 5", "screen HorseAvatarDock" }).ToArray()));
                // Level 4's 15 moves and 10 for a healthy horse.
                Assert.Contains("CounterText \"25\"", output);
                // After with a plain "screen" takes the last screen command, the avatar dock
                // printed after the win, one state lower.
                Assert.Contains("StateText \"Normal\"", GameRun.After(output, "screen"));
            }
        }
    }
}
