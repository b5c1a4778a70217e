/*
 * Tests of the world map. Each test opens the game from a save built by UserWithSave, scripts
 * clicks, hovers, drags and waits through OnMap or run.Play, and checks the printed screen dumps.
 * The saved progress (won levels, gate progress, upgrade progress, stars and badges) decides which
 * sprites the points and gates show. As these tests use them, StateSprites0 marks a blocked point,
 * StateSprites1 an open one, and StateSprites2 a won one. Some tests read the save back afterwards
 * with an empty EditUser.
 */
using System;
using System.IO;
using Xunit;
using static Game.Tests.Saves;

namespace Game.Tests
{
    public class MapTests
    {
        [Fact]
        public void PlayOpensTheMapOfTheSavedProgressAndItsHomeButtonLeadsBack()
        {
            // Eight levels won, the first gate fully opened at 2, and the bridge upgrade done.
            using (GameRun run = UserWithSave(u =>
            {
                WonUpTo(u, 8);
                u.MapGatesProgress[0] = 2;
                u.UpgradesProgress["Bridge"] = 1;
            }))
            {
                string output = OnMap(run, "screen", "click ArtifactsBubblePrefab(Clone)", "wait 1", "screen artefacts_window", "click MapButtonHome", "wait 4", "screen main_menu");
                // Points lie 504 pixels apart, running leftward as their numbers rise: 8 at 1227,
                // 9 at 723, 10 at 219. Gate 0 sits one step further right, at 1731.
                Assert.Contains("  8\n    Back sprite StateSprites2 at (1227, 340)\n    Stars sprite StarsSprites2 at (1227, 340)\n", output);
                Assert.Contains("  9\n    Back sprite StateSprites1 at (723, 340)\n  10\n    Back sprite StateSprites0 at (219, 340)\n", output);
                Assert.Contains("gate_0\n    Back sprite StateSprites1 at (1731, 340)\n", output);
                Assert.Contains("BoatUpgrade\n  Boat sprite Boat", output);
                Assert.Contains("Zones1\n  Cloud sprite Cloud", output);
                Assert.Contains("ArtifactsBubblePrefab(Clone)\n  Back sprite StateSprites0", output);
                Assert.Contains("map_main_menu\n    MapButtonHome [button]", output);
                Assert.Contains("artefacts_window\n", output);
                Assert.Contains("ButtonPlay [button]", GameRun.After(output, "screen main_menu"));
                // No exception text may appear anywhere in the log.
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void DraggingScrollsTheMapUntilItsEdge()
        {
            using (GameRun run = UserWithSave(u => { }))
            {
                // First a 100-pixel drag to the left, then a 900-pixel drag to the right, each
                // followed by a wait for the map to settle.
                string output = OnMap(run, "mouse move 600 384", "mouse down 600 384", "mouse move 500 384", "mouse up 500 384", "wait 3", "screen PointsBaseTransform/1",
                    "mouse down 100 384", "mouse move 1000 384", "mouse up 1000 384", "wait 5", "screen PointsBaseTransform/1");
                Assert.Contains("Back sprite StateSprites1 at (-5, 151)", output);
                // A free 900-pixel move would take point 1 from -5 to 895. It stops at 882 because
                // the scroll ends at the map's edge.
                Assert.Contains("Back sprite StateSprites1 at (882, 151)", output);
            }
        }

        [Theory]
        [InlineData(18, 2, "[button]\n      Label \"Open the gate\"", "StateSprites1")]
        [InlineData(15, 2, "[button, off]\n      Label \"Locked\"", "StateSprites0")]
        [InlineData(18, 1, "[button, off]\n      Label \"Locked\"", "StateSprites0")]
        public void AGateOpensWithTheStarsAndBadgesItNeedsAndLetsItsPointOpen(int stars, int badges, string button, string look)
        {
            using (GameRun run = UserWithSave(u =>
            {
                WonUpTo(u, 9);
                u.Stars = stars;
                u.Badges = badges;
                u.MapGatesProgress[0] = 2;
                // Gate 0 counts as opened, while gate 1 is left at progress 1, not yet opened.
                u.MapGatesProgress[1] = 1;
                u.UpgradesProgress["Bridge"] = 1;
            }))
            {
                // When the button is off the click changes nothing, so the later gate and point
                // dumps show whichever look the save allows.
                string output = OnMap(run, "hover gate_1", "wait 1", "screen gates_pop-up", "click ButtonOpenGate", "wait 4", "screen gate_1", "screen PointsBaseTransform/10");
                Assert.Contains("StarsNeededText \"16 stars needed\"", output);
                Assert.Contains("BadgesNeededText \"2 badges needed\"\n    ButtonOpenGate " + button, output);
                Assert.Contains("gate_1\n  Back sprite " + look, output);
                Assert.Contains("10\n  Back sprite " + look, output);
            }
        }

        [Theory]
        [InlineData(-1, "StateSprites0")]
        [InlineData(1, "StateSprites1")]
        public void AnObstaclePointStaysBlockedUntilItsUpgradeIsUnlocked(int bridge, string look)
        {
            using (GameRun run = UserWithSave(u =>
            {
                WonUpTo(u, 4);
                u.UpgradesProgress["Bridge"] = bridge;
            }))
            {
                string output = OnMap(run, "screen PointsBaseTransform/5");
                Assert.Contains("5\n  Back sprite " + look, output);
            }
        }

        [Fact]
        public void APointOpensItsPlayWindowWhichClosesOrStartsTheLevel()
        {
            using (GameRun run = UserWithSave(u => { }))
            {
                // The first click on point 1 opens the play window and its close button shuts it,
                // so the UICanvas dump has no play_window. The second click goes on into the
                // level.
                string output = OnMap(run, "click PointsBaseTransform/1", "wait 1", "click StatisticWindowCloseButton", "wait 1", "screen UICanvas",
                    "click PointsBaseTransform/1", "wait 1", "screen play_window", "click PlayWindowPlayButton", "wait 3", "screen match_3_main_menu");
                Assert.DoesNotContain("play_window", GameRun.Screens(output)[0]);
                Assert.Contains("ValueText_3 \"5\"", output);
                Assert.Contains("LevelText \"Level 1\"", output);
                Assert.Contains("Score \"30 pts\"", output);
                Assert.Contains("NameText \"Alice\"\n    PlaceText \"11\"", output);
                Assert.Contains("match_3_main_menu\n", output);
            }
        }

        [Fact]
        public void PlayingAnotherLevelThanTheSavedOneAsksToAbandonItAndSpendsALife()
        {
            using (GameRun run = UserWithSave(u =>
            {
                WonUpTo(u, 1);
                // The saved mid-level game is level 2 while level 1 is chosen, so playing asks to
                // abandon it.
                u.SavedLevel = 2;
            }))
            {
                string output = OnMap(run, "click PointsBaseTransform/1", "wait 1", "click PlayWindowPlayButton", "wait 1", "screen confirm_window", "click ButtonYes", "wait 3", "screen match_3_main_menu");
                Assert.Contains("match_3_main_menu\n", output);
                UserData user = EditUser(run, u => { });
                // Abandoning cost one life from the full count and cleared the saved level to -1.
                Assert.Equal(Consts.MAX_LIVES_COUNT - 1, user.Lives);
                Assert.Equal(-1, user.SavedLevel);
            }
        }

        [Theory]
        [InlineData(true, "StateSprites2")]
        [InlineData(false, "RelaxedPointNormal")]
        public void AfterAWinTheMapShowsItsStarsAndTheNextPointOpen(bool normalMode, string look)
        {
            using (GameRun run = UserWithSave(u => WonUpTo(u, 1, normalMode: normalMode)))
            {
                string output = OnMap(run, "screen PointsBaseTransform");
                Assert.Contains("  1\n    Back sprite " + look + " at (219, 151)\n    Stars sprite StarsSprites2 at (219, 151)\n  2\n    Back sprite StateSprites1", output);
            }
        }

        [Fact]
        public void ACavePointOpensTheSpecialPlayWindow()
        {
            using (GameRun run = UserWithSave(u =>
            {
                WonUpTo(u, 5);
                u.UpgradesProgress["Bridge"] = 1;
            }))
            {
                // The level 6 point opens special_play_window instead of the usual play window.
                string output = OnMap(run, "click PointsBaseTransform/6", "wait 1", "screen special_play_window");
                Assert.Contains("LevelText \"Level 6\"", output);
                Assert.Contains("PlayWindowPlayButton [button]", output);
            }
        }

        [Fact]
        public void MapUpgradesUnlockInTurn()
        {
            using (GameRun run = UserWithSave(u =>
            {
                // Both upgrades start at 0, and after entering the map each of them ends at 1.
                u.UpgradesProgress["Windmill"] = 0;
                u.UpgradesProgress["Ship"] = 0;
            }))
            {
                string output = run.Play("wait 5", "click ButtonPlay", "wait 4", "screen UpgradesBaseTransform", "wait 3", "screen UpgradesBaseTransform");
                // Splits the log at the second dump. Before it, the windmill shows its upgraded
                // sprite while the ship still shows Ship_D. After it, the ship shows BoatUpgrade,
                // so the ship's upgrade comes after the windmill's.
                int second = output.LastIndexOf("> screen UpgradesBaseTransform");
                Assert.Contains("Windmill\n    WindmillUpgrade sprite WindmillUpgrade", output.Substring(0, second));
                Assert.Contains("Ship\n    Ship_D sprite", output.Substring(0, second));
                Assert.Contains("Ship\n    BoatUpgrade sprite BoatUpgrade", output.Substring(second));
                UserData user = EditUser(run, u => { });
                Assert.Equal(1, user.UpgradesProgress["Windmill"]);
                Assert.Equal(1, user.UpgradesProgress["Ship"]);
            }
        }
    }
}
