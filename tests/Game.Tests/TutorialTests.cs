/*
 * Checks the tutorial windows: on the map, which ones are asked for after nine wins and how they
 * queue, and in levels, those for a full power-up meter, a challenge and the first level. Saves
 * set which tutorials count as seen, and Saves.User reads the seen list back after the run. Level
 * runs chain Play, a quit through the level menu, and a confirm for playing over the level left
 * before. GameRun.Screens then splits the output so each tutorial is checked in its own screen.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Commands that click a map point and press its play button.
        /// </summary>
        private static string[] Play(int point)
        {
            return new[] { "click PointsBaseTransform/" + point, "wait 1", "click PlayWindowPlayButton", "wait 1" };
        }

        [Fact]
        public void TheMapShowsOneTutorialAtATimeAndTheQueuedOneAfterOkThenTheArrowAtTheInventory()
        {
            using (GameRun run = Saves.UserWithSave(u =>
            {
                // Tutorials are turned on here; 17 and 18 are marked seen, so of the four asked
                // for only 19 and then 29 show.
                u.Tutorials = true;
                // Levels 1 to 9 won: the map then asks for tutorials 17, 18, 19 and 29.
                Saves.WonUpTo(u, 9);
                u.SetTutorialShowed("17");
                u.SetTutorialShowed("18");
            }))
            {
                string output = Saves.OnMap(run, "screen tutor", "click ButtonOk", "wait 1", "screen tutor", "click ButtonOk", "wait 2", "screen tutor", "screen map_main_menu");
                Assert.Contains("tutor\n  ButtonOk [button]\n    Text \"OK\"\n  Tutor\n    tutor_19\n      Text \"A gate bars the road.", output);
                Assert.Contains("    tutor_29\n      Text \"Things you find go into your inventory: click the bag to look inside.\"", output);
                Assert.Contains("screen: nothing named tutor", output);
                Assert.Contains("  arrow\n    Image image arrow", GameRun.After(output, "screen map_main_menu"));
                // All four are seen afterwards: two from the edit and two from the OK clicks.
                Assert.Equal(new[] { "17", "18", "19", "29" }, Saves.User(run).TutorialsShowed.OrderBy(s => s));
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void APowerUpAChallengeAndTheFirstLevelShowTheirTutorials()
        {
            // The four map tutorials are marked seen so none blocks the map; the bomb count is 0
            // and the meter is full.
            using (GameRun run = LevelRuns.Before(9, u =>
            {
                u.Tutorials = true;
                foreach (string seen in new[] { "17", "18", "19", "29" })
                {
                    u.SetTutorialShowed(seen);
                }
                u.PowerUpsState[GameData.PowerUpType.Bomb] = 0;
                u.BluePotionsMeter = PowerupMetter.MAX_FILLER_VALUE;
            }))
            {
                // Leaves a level through its menu and confirms quitting.
                string[] quit = { "click ButtonMenu", "wait 1", "click ButtonQuit", "wait 1", "click confirm_window/ButtonYes", "wait 5" };
                // Confirms playing over the level left before, then prints the tutorial shown.
                string[] overTheLeftLevel = { "click confirm_window/ButtonYes", "wait 5", "screen tutor" };
                // The meter is full from the start of level 4; the challenge and level 1 are each played over the level left before.
                string output = Saves.OnMap(run, Play(4).Concat(new[] { "wait 4", "screen tutor" }).Concat(quit)
                    .Concat(Play(9)).Concat(overTheLeftLevel).Concat(new[] { "click ButtonOk", "wait 1" }).Concat(quit)
                    .Concat(Play(1)).Concat(overTheLeftLevel).ToArray());
                // Screens 0, 1 and 2 are the tutorials of level 4, level 9's challenge and level
                // 1.
                List<string> screens = GameRun.Screens(output);
                Assert.Contains("tutor_9\n      Text \"The power-up meter is full: click its button to take a free power-up.\"", screens[0]);
                Assert.Contains("tutor_7\n      Text \"Amadeus tells you his count of moves: clear the board within it to win the challenge's badge.\"", screens[1]);
                Assert.Contains("tutor_1\n      Text \"Swap two neighbouring pieces to line up three or more of a kind.\"", screens[2]);
            }
        }

        [Fact]
        public void WithTutorialsOffNoneShowsButEachIsMarkedSeen()
        {
            // UserWithSave turns tutorials off, yet the four asked for are still saved as seen.
            using (GameRun run = Saves.UserWithSave(u => Saves.WonUpTo(u, 9)))
            {
                string output = Saves.OnMap(run, "screen tutor");
                Assert.Contains("screen: nothing named tutor", output);
                Assert.Equal(new[] { "17", "18", "19", "29" }, Saves.User(run).TutorialsShowed.OrderBy(s => s));
            }
        }
    }
}
