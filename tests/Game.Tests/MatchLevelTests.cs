/*
 * Each test builds a command script from LevelRuns.Level(n), adds swaps from Saves.Swap along with
 * waits and screen commands, runs it in a GameRun, and splits the log with GameRun.Screens into
 * dumps in command order. Board turns a dump into rows of chip digits, so boards before and after
 * a move can be compared with Pieces or with each other. Runs made with GameRun.Editor have editor
 * settings on. In the resume test, a second Play on the same run goes from the main menu back into
 * the saved level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Match-three levels played from the program's start, reached through the map's play window or
    /// the level list (the map's select-level button, shown with cheats on); chips are swapped with
    /// mouse clicks on their screen pixels, 62 pixels a cell from cell (0, 0) at (357, 570).
    /// </summary>
    public class MatchLevelTests
    {
        // The chips that levels 1, 4 and 8 start with.
        private static readonly string[] Pieces =
        {
            "25211513", "52353254", "53212545", "44511445", "35123451", "11414123", "34512345", "31234512"
        };

        [Fact]
        public void ASwapThatMatchesClearsTheLineAndTheCascadeAndOneThatDoesNotGoesBack()
        {
            using (var run = new GameRun())
            {
                List<string> screens = GameRun.Screens(run.Play(LevelRuns.Level(1).Concat(new[] { "screen" })
                    .Concat(Saves.Swap(4, 2, 5, 2)).Concat(new[] { "wait 1", "screen" })
                    .Concat(Saves.Swap(2, 5, 3, 5)).Concat(new[] { "wait 3", "screen" }).ToArray()));

                Assert.Equal(Pieces, Board(screens[0]));
                // The level opens with 20 moves.
                Assert.Contains("CounterText \"20\"", screens[0]);
                // A player's run (no editor setting) offers no level list.
                Assert.DoesNotContain("ButtonSelectLevel", screens[0]);
                Assert.Equal(Pieces, Board(screens[1]));
                // The swap that went back cost no move.
                Assert.Contains("CounterText \"20\"", screens[1]);

                // The 1s of row 5 go, the 3s of column 0 fall into a line and go too; new chips fill
                // the tops of columns 0 to 2.
                string[] after = Board(screens[2]);
                // Row 5 is now filled from above. Column 0's 3s in rows 5 to 7 went, so the 5 from
                // row 3 falls into row 5. Columns 1 and 2 take row 4's 5 and 1, and column 3 keeps
                // the swapped-in 4.
                Assert.Equal("5514", after[5].Substring(0, 4));
                // Columns 3 to 7 of the top row were untouched by either match.
                Assert.Equal(Pieces[0].Substring(3), after[0].Substring(3));
                Assert.Contains("CounterText \"19\"", screens[2]);
                Assert.Contains("PointsText \"30\"", screens[2]);
                Assert.Contains("Glows0 image star", screens[2]);
                Assert.Contains("FoodCount \"1\"", screens[2]);
                Assert.Contains("StoneCount \"1\"", screens[2]);
                Assert.DoesNotContain("dirt_0", screens[2]);
                Assert.Equal(5, Regex.Matches(screens[2], "Icon image Chip_").Count);
            }
        }

        [Fact]
        public void MatchingTheNextChipOfTheSequenceLightsItsSlot()
        {
            // Level 1 holds a swap that lines up each chip type; the sequence is dealt at random, so a
            // first run reads which type comes first.
            var swaps = new Dictionary<string, int[]>
            {
                { "1", new[] { 3, 0, 3, 1 } }, { "2", new[] { 1, 0, 1, 1 } }, { "3", new[] { 0, 4, 0, 5 } },
                { "4", new[] { 5, 2, 6, 2 } }, { "5", new[] { 0, 0, 1, 0 } }
            };
            // The first run only reads the leftmost icon of the sequence dock, which is the chip
            // type to match first.
            string[] start = LevelRuns.Level(1).ToArray();
            string first;
            using (var run = new GameRun())
            {
                first = Regex.Match(run.Play(start.Concat(new[] { "screen SequenceDock" }).ToArray()), "Icon image Chip_(\\d)").Groups[1].Value;
            }
            int[] s = swaps[first];
            using (var run = new GameRun())
            {
                string dock = GameRun.Screens(run.Play(start.Concat(Saves.Swap(s[0], s[1], s[2], s[3])).Concat(new[] { "wait 3", "screen SequenceDock" }).ToArray()))[0];
                // After the matching swap, slot 0 glows and shows that chip type.
                Assert.Matches("\\n    0\\n      BackGlow image slot_glow\\n      Icon image Chip_" + first, dock);
                // Only that one slot glows.
                Assert.Single(Regex.Matches(dock, "BackGlow"));
            }
        }

        [Fact]
        public void ClearingTheGoalTilesLeadsThroughTheFinishWindowToTheStatisticsAndBackToTheMap()
        {
            // With editor settings on, the level list is shown and later levels can be reached.
            using (var run = new GameRun(GameRun.Editor))
            {
                // Level 4 starts with the same chips as level 1, so the same swap makes a line.
                // The script then steps through the finish animation's tutorial, the finish window
                // and the statistics.
                string output = run.Play(LevelRuns.Level(4).Concat(Saves.Swap(2, 5, 3, 5)).Concat(new[]
                {
                    "wait 6", "screen FinishLevelAnim", "click tutor/ButtonOk", "wait 1", "click FinishButton", "wait 2",
                    "screen finishlevel_window", "click FinishLevelButton", "wait 5", "screen statistic_window",
                    "click statistic_window/ButtonYes", "wait 5", "screen"
                }).ToArray());
                List<string> screens = GameRun.Screens(output);

                Assert.Contains("FinishButton [button]", screens[0]);
                Assert.Contains("FinishLevelButton [button]", screens[1]);
                // Both goal tiles are cleared.
                Assert.Contains("GroundTilesCounterText \"0/2\"", screens[1]);
                Assert.Contains("Level finished!!!!!", output);
                Assert.Equal(3, Regex.Matches(screens[2], "Stars\\d image star").Count);
                Assert.Contains("FoodCounter \"1\"", screens[2]);
                Assert.Contains("ButtonYes [button]", screens[2]);
                // After the statistics are left, the final dump no longer has the match-three
                // menu.
                Assert.DoesNotContain("match_3_main_menu", screens[3]);
            }
        }

        [Fact]
        public void OutOfMovesTheResurrectWindowRetriesTheLevelOrLeavesIt()
        {
            using (var run = new GameRun(GameRun.Editor))
            {
                // Level 8 has a single move, so one swap fails it. RetryButton reloads the level,
                // a second swap fails it again, and ExitButton leaves.
                string output = run.Play(LevelRuns.Level(8).Concat(Saves.Swap(2, 5, 3, 5)).Concat(new[]
                {
                    "wait 4", "screen resurrect_window", "click RetryButton", "wait 5", "screen match_3_main_menu"
                }).Concat(Saves.Swap(2, 5, 3, 5)).Concat(new[] { "wait 4", "click ExitButton", "wait 5", "screen" }).ToArray());
                List<string> screens = GameRun.Screens(output);

                Assert.Contains("You are out of moves!!!!!", output);
                Assert.Contains("RetryButton [button]", screens[0]);
                Assert.Contains("ExitButton [button]", screens[0]);
                Assert.Contains("Text \"Level 8\"", screens[1]);
                // Retrying gives back the single move.
                Assert.Contains("CounterText \"1\"", screens[1]);
                Assert.DoesNotContain("match_3_main_menu", screens[2]);
            }
        }

        [Fact]
        public void ABoardWithoutMovesIsReshuffled()
        {
            using (var run = new GameRun(GameRun.Editor))
            {
                // The first dump shows level 10's starting board. After 2.5 seconds the reshuffle
                // notice appears, and after 3 more the board and notice are dumped again.
                List<string> screens = GameRun.Screens(run.Play(LevelRuns.Level(10).Concat(new[]
                {
                    "screen Map", "wait 2.5", "screen reshuffle_text_animation", "wait 3", "screen Map", "screen reshuffle_text_animation"
                }).ToArray()));

                Assert.Equal("12345123", Board(screens[0])[0]);
                Assert.Contains("Text \"No moves left! Reshuffling...\"", screens[1]);
                // The reshuffle changed the chips.
                Assert.NotEqual(Board(screens[0]), Board(screens[2]));
                // By then the notice is gone.
                Assert.Contains("nothing named reshuffle_text_animation", screens[3]);
            }
        }

        [Fact]
        public void QuickRestartReloadsTheLevel()
        {
            using (var run = new GameRun(GameRun.Editor))
            {
                // One matching move is made, then the level is restarted through the menu and the
                // confirm window.
                string output = run.Play(LevelRuns.Level(4).Concat(Saves.Swap(2, 5, 3, 5)).Concat(new[]
                {
                    "wait 2", "click ButtonMenu", "wait 1", "click ButtonRestart", "wait 1",
                    "click confirm_window/ButtonYes", "wait 4", "screen Map", "screen MovesCounter"
                }).ToArray());
                List<string> screens = GameRun.Screens(output);

                Assert.Contains("RESTARTING....", output);
                // The restart brings back the starting chips and the full 15 moves.
                Assert.Equal(Pieces, Board(screens[0]));
                Assert.Contains("CounterText \"15\"", screens[1]);
            }
        }

        [Fact]
        public void InALevelTheModeButtonAsksFirstThenRestartsTheLevelInTheOtherMode()
        {
            using (var run = new GameRun(GameRun.Editor))
            {
                // The first dump shows the moves before switching; after the confirm, the level
                // starts over in the other mode.
                string output = run.Play(LevelRuns.Level(4).Concat(new[]
                {
                    "screen MovesCounter", "click ButtonMenu", "wait 1", "click ModeButton", "wait 1", "screen confirm_window",
                    "click confirm_window/ButtonYes", "wait 4", "screen MovesCounter"
                }).ToArray());
                List<string> screens = GameRun.Screens(output);

                Assert.Contains("CounterText \"15\"", screens[0]);
                Assert.Contains("Text \"Switch the relaxed mode? The level starts over.\"", screens[1]);
                Assert.Contains("RESTARTING....", output);
                // In the other mode, level 4 gives 20 moves instead of 15.
                Assert.Contains("CounterText \"20\"", screens[2]);
            }
        }

        [Fact]
        public void ALevelLeftInTheMiddleIsResumedAfterARestart()
        {
            using (var run = new GameRun())
            {
                // One matching move on level 1, then the level is quit through the menu and the
                // confirm window.
                List<string> left = GameRun.Screens(run.Play(LevelRuns.Level(1).Concat(Saves.Swap(2, 5, 3, 5)).Concat(new[]
                    {
                        "wait 3", "screen", "click ButtonMenu", "wait 1", "click ButtonQuit", "wait 1",
                        "click confirm_window/ButtonYes", "wait 5"
                    }).ToArray()));
                // The second Play goes from the main menu to point 1, whose play button now reads
                // Resume, and back into the level.
                List<string> resumed = GameRun.Screens(run.Play("wait 5", "click ButtonPlay", "wait 5", "click PointsBaseTransform/1", "wait 1",
                    "screen PlayWindowPlayButton", "click PlayWindowPlayButton", "wait 5", "screen"));

                Assert.Contains("Text \"Resume\"", resumed[0]);
                // The board, the moves and the points are as they were when the level was left.
                Assert.Equal(Board(left[0]), Board(resumed[1]));
                Assert.Contains("CounterText \"19\"", resumed[1]);
                Assert.Contains("PointsText \"30\"", resumed[1]);
            }
        }

        /// <summary>
        /// The chip types of the board's rows, "." for a cell without a chip.
        /// </summary>
        private static string[] Board(string screen)
        {
            // Keys are (row, column), so the SortedDictionary yields the rows in order, each with
            // its cells from left to right.
            var chips = new SortedDictionary<(int, int), char>();
            (int, int) cell = (-1, -1);
            foreach (string line in screen.Split('\n'))
            {
                // A Cell_x_y line starts a new cell, which counts as empty until a chip sprite
                // line follows.
                Match c = Regex.Match(line, @"^\s+Cell_(\d+)_(\d+)");
                if (c.Success)
                {
                    cell = (int.Parse(c.Groups[2].Value), int.Parse(c.Groups[1].Value));
                    chips[cell] = '.';
                }
                // Only lines with "sprite Chip_" count, so image icons such as the sequence dock's
                // are skipped.
                Match chip = Regex.Match(line, @"sprite Chip_(\d)");
                // A chip line that comes before any cell line is ignored, since cell starts at
                // (-1, -1).
                if (chip.Success && cell.Item1 >= 0)
                {
                    chips[cell] = chip.Groups[1].Value[0];
                }
            }
            // Groups the cells by row. For example, cells (0, 0) = 2 and (0, 1) = 5 start the row
            // "25...".
            return chips.GroupBy(p => p.Key.Item1).Select(row => new string(row.Select(p => p.Value).ToArray())).ToArray();
        }
    }
}
