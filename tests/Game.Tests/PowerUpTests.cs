/*
 * Starts the game as its own process through GameRun, with Alice made by a first run in User and
 * her save edited before the run that plays, reaches level 11 (or level 8) through the level list,
 * and reads the output back. Commands are strings: ToLevel11 reaches the level, Use and Tap turn a
 * cell into mouse commands at its pixel, and GameRun.Screens cuts out each "screen" command's text
 * in order, which Board turns into rows comparable with Start. Each test indexes screens by the
 * order of its screen commands, so adding or removing one shifts every index after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Power-ups taken from the dock and used on level 11 (reached through the level list), from the
    /// program's start. Its board: a ring of cells without tiles round 8 x 8 cells, cell (x, y) at
    /// screen pixel (357 + 62x, 570 - 62y); a crate at (0, 1), ice at (5, 4), a chain at (2, 5); the
    /// 1s of (0, 0), (1, 0), (1, 1), (2, 1), (2, 2), (3, 2) touch one another; three moves.
    /// </summary>
    public class PowerUpTests
    {
        /// <summary>
        /// Level 11's cells in the form Board returns, row y at index y and cell x at split index
        /// x; "C" the crate, "I5" a 5 under ice, "H4" a 4 in a chain. Tests compare screens against
        /// it whole, so it must match the level's map.
        /// </summary>
        private static readonly string[] Start =
        {
            "1 1 2 3 4 5 2 3", "C 1 1 4 5 2 3 4", "3 4 1 1 2 3 4 5", "4 5 2 5 3 4 5 1",
            "5 2 3 4 1 I5 1 2", "2 3 H4 5 2 1 3 4", "3 4 5 2 3 4 5 1", "4 5 2 3 4 5 4 2"
        };

        [Fact]
        public void ABombClearsTheThreeByThreeCellsAroundTheCellItIsPutOn()
        {
            // screens[0] is the board half a second after the bomb, screens[1] the dock,
            // screens[2] the board three seconds later.
            string output = OnLevel11(u => Owns(u, 3), Use("PowerUpBomb", 1, 1).Concat(new[] { "wait 0.5", "screen Map", "screen PowerUpsDock", "wait 3", "screen Map" }));
            List<string> screens = GameRun.Screens(output);
            string[] board = Board(screens[0]);

            Assert.Contains("PwrUp Bomb - Finished", output);
            // Cells (0..2, 0..2) around (1, 1) are empty at the first screen, but the crate at (0,
            // 1) still shows.
            Assert.Equal(new[] { ". . . 3 4 5 2 3", "C . . 4 5 2 3 4", ". . . 1 2 3 4 5" }, board.Take(3));
            // At that moment rows 3 to 7 are still as the level starts.
            Assert.Equal(Start.Skip(3), board.Skip(3));
            // Three bombs owned, one used.
            Assert.Contains("PowerUpBombCounter\n    LabelCount \"2\"", screens[1]);
            // The crate in the blast breaks after the chips.
            Assert.NotEqual("C", Cell(Board(screens[2]), 0, 1));
        }

        [Fact]
        public void FireBurnsTheTouchingChipsOfItsColourOneStepAtATime()
        {
            // The first board screen comes 0.3 s after the tap, then five more 0.4 s apart, so
            // screens[0] to screens[5] line up with the six cells of steps.
            var commands = Use("PowerUpFire", 0, 0).Concat(new[] { "wait 0.3", "screen Map" }).ToList();
            for (int step = 1; step < 6; step++)
            {
                commands.AddRange(new[] { "wait 0.4", "screen Map" });
            }
            // screens[6] is the board two seconds after the last step, screens[7] the dock.
            List<string> screens = GameRun.Screens(OnLevel11(u => Owns(u, 3), commands.Concat(new[] { "wait 2", "screen Map", "screen PowerUpsDock" })));

            // The cell of each step is burnt (empty) at its step; (7, 3), a 1 that touches none, stays.
            int[][] steps = { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 1, 1 }, new[] { 2, 1 }, new[] { 2, 2 }, new[] { 3, 2 } };
            for (int step = 0; step < steps.Length; step++)
            {
                Assert.Equal(".", Cell(Board(screens[step]), steps[step][0], steps[step][1]));
            }
            // Start's row 3 ends in that 1, touching no other 1.
            Assert.Equal("1", Cell(Board(screens[6]), 7, 3));
            Assert.Contains("PowerUpFireCounter\n    LabelCount \"2\"", screens[7]);
        }

        [Fact]
        public void LightningStrikesEveryChipOfTheTypeItIsPutOn()
        {
            // (3, 0) holds a 3 in Start's first row, so the expected board is Start with every '3'
            // turned into ".".
            string[] board = Board(GameRun.Screens(OnLevel11(u => Owns(u, 3), Use("PowerUpLighting", 3, 0).Concat(new[] { "wait 0.7", "screen Map" })))[0]);

            // Every 3 is struck, the rest stays.
            Assert.Equal(Start.Select(r => r.Replace('3', '.')), board);
        }

        [Fact]
        public void ATornadoBlowsAwayTwoOfTheThreeCratesIceAndChains()
        {
            // The tornado takes no cell: it works from the click alone. screens[0] and [1] come
            // one second on, screens[2] four seconds later.
            List<string> screens = GameRun.Screens(OnLevel11(u => Owns(u, 3), new[] { "click PowerUpTornado", "wait 1", "screen Map", "screen PowerUpsDock", "wait 4", "screen Map" }));

            // One second after the click no blocker is gone yet.
            Assert.Equal(Start, Board(screens[0]));
            Assert.Contains("PowerUpTornado [button, off]", screens[1]);
            // The one left is the ice: the crate and the chain are blown away.
            Assert.Single(Regex.Matches(screens[2], "Blockers sprite"));
            // (5, 4) is Start's "I5", so the ice and its chip both stay.
            Assert.Equal("I5", Cell(Board(screens[2]), 5, 4));
        }

        [Fact]
        public void AMorningstarSmashesAsManyChipsAsItsUpgradeLevelGives()
        {
            // Upgrade level 2: 3 + 2 blows, one a tapped chip; the chips above a smashed one fall.
            var commands = new List<string>
            {
                "hover PowerUpMorningstar", "wait 1", "screen PowerUpMorningstar", "leave PowerUpMorningstar", "click PowerUpMorningstar", "wait 0.5", "screen MovesCounter"
            };
            // The first blow, at (4, 7), is followed by a board screen and the moves counter; the
            // other four taps take the count from 5 to 0.
            commands.AddRange(Tap(4, 7).Concat(new[] { "wait 1", "screen Map", "screen MovesCounter" }));
            // Four more blows along row 7 make five in all, 3 + 2 for upgrade level 2.
            foreach (int x in new[] { 3, 2, 1, 5 })
            {
                commands.AddRange(Tap(x, 7).Concat(new[] { "wait 0.5" }));
            }
            List<string> screens = GameRun.Screens(OnLevel11(u => { Owns(u, 3); u.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] = 2; }, commands.Concat(new[] { "wait 1", "screen MovesCounter", "screen PowerUpsDock" })));

            Assert.Contains("AText \"Morningstar: smashes 5 chips of your choice, one a blow.\"", screens[0]);
            Assert.Contains("MorningstarCounter \"5\"", screens[1]);
            // After (4, 7) is smashed, each chip of Start's column 4 from row 0 to 6 is found one
            // row index further on.
            Assert.Equal(Enumerable.Range(0, 7).Select(y => Cell(Start, 4, y)), Enumerable.Range(1, 7).Select(y => Cell(Board(screens[2]), 4, y)));
            Assert.Contains("MorningstarCounter \"4\"", screens[3]);
            // The five blows used no move: the counter still shows level 11's three.
            Assert.Contains("CounterText \"3\"", screens[4]);
            // With no blows left, the morningstar's counter is gone.
            Assert.DoesNotContain("MorningstarCounter", screens[4]);
            Assert.Contains("PowerUpMorningCounter\n    LabelCount \"2\"", screens[5]);
        }

        [Fact]
        public void BootsGiveTwentyMoreMoves()
        {
            // 3 moves, and 3 + 20 = 23 after the boots; the dock's count drops from 3 to 2.
            List<string> screens = GameRun.Screens(OnLevel11(u => Owns(u, 3), new[] { "screen MovesCounter", "click PowerUpJump", "wait 1", "screen MovesCounter", "screen PowerUpsDock" }));

            Assert.Contains("CounterText \"3\"", screens[0]);
            Assert.Contains("CounterText \"23\"", screens[1]);
            Assert.Contains("PowerUpJumpCounter\n    LabelCount \"2\"", screens[2]);
        }

        [Fact]
        public void OwnedBootsResurrectALevelOutOfMovesAndPlayGoesOn()
        {
            // Level 8 has one move; after the resurrect, a swap in column 5 lines up three 4s in row 5.
            string output = Play(u => Owns(u, 1), Saves.ToMap.Concat(Saves.ToLevelList).Concat(new[] { "click LevelBtn_8", "wait 5" })
                .Concat(Saves.Swap(2, 5, 3, 5)).Concat(new[] { "wait 4", "screen resurrect_window", "click ResurrectButton", "wait 3", "screen UICanvas" })
                .Concat(Saves.Swap(5, 4, 5, 5)).Concat(new[] { "wait 3", "screen MovesCounter" }));
            // screens[0] is the resurrect window, screens[1] the canvas after the resurrect,
            // screens[2] the moves after the second swap.
            List<string> screens = GameRun.Screens(output);

            Assert.Contains("You are out of moves!!!!!", output);
            Assert.Contains("ResurrectButton [button]", screens[0]);
            Assert.Contains("Use powerup:Boots", output);
            Assert.DoesNotContain("resurrect_window", screens[1]);
            // The resurrect gives 20 moves; the next swap leaves 19.
            Assert.Contains("CounterText \"20\"", screens[1]);
            Assert.Contains("PowerUpJumpAdd [button]", screens[1]);
            Assert.Contains("CounterText \"19\"", screens[2]);
        }

        [Fact]
        public void APowerUpPutDownWhereItMayNotBeUsedIsGivenBack()
        {
            // Lightning may not strike a crate: put on it, nothing happens and it stays taken; the
            // right button gives it back.
            List<string> screens = GameRun.Screens(OnLevel11(u => Owns(u, 3), Use("PowerUpLighting", 0, 1)
                .Concat(new[] { "wait 1", "screen Map", "screen PowerUpsDock", "mouse rdown 357 508", "mouse rup 357 508", "wait 0.5", "screen PowerUpsDock" })));

            // Board unchanged, the slot off and its count 2 while the lightning is held over the
            // crate.
            Assert.Equal(Start, Board(screens[0]));
            Assert.Contains("PowerUpLighting [button, off]", screens[1]);
            Assert.Contains("PowerUpLightingCounter\n    LabelCount \"2\"", screens[1]);
            // The right click at 357 508, Tap's pixel of cell (0, 1), gives the lightning back:
            // slot on and count 3 again.
            Assert.Contains("PowerUpLighting [button]", screens[2]);
            Assert.Contains("PowerUpLightingCounter\n    LabelCount \"3\"", screens[2]);
        }

        [Fact]
        public void TheBuyWindowSpendsGoldBarsAndWithTooFewSendsThePlayerToTheShopsGoldTab()
        {
            // Gold is set to exactly 25 whatever the new user had; with no bombs owned the dock
            // shows only the add button.
            using (GameRun run = User(u => { Owns(u, 0); u.AddGoldWithoutMessage(25 - u.GetGoldCount()); }))
            {
                // Two buys at 10 each leave 5 gold and 2 bombs; the swap then uses one of the
                // three moves; the fire buy, with 5 gold under its cost of 10, opens the shop on
                // its gold tab.
                List<string> screens = GameRun.Screens(run.Play(ToLevel11.Concat(new[]
                {
                    "screen PowerUpsDock", "click PowerUpBombAdd", "wait 1", "screen powerup_buy", "click PowerupBuyButton", "wait 1",
                    "click PowerupBuyButton", "wait 1", "screen PowerUpsDock", "click ButtonClose", "wait 1"
                }).Concat(Saves.Swap(5, 6, 5, 7)).Concat(new[]
                {
                    "wait 4", "screen UICanvas", "click PowerUpFireAdd", "wait 1", "click PowerupBuyButton", "wait 2", "screen UICanvas"
                }).ToArray()));

                Assert.Contains("PowerUpBombAdd [button]", screens[0]);
                Assert.DoesNotContain("PowerUpBomb [button]", screens[0]);
                Assert.Contains("NameText \"Bomb\"\n    DescriptionText \"Blows up the chips around the cell it is put on.\"\n    CostText \"10\"", screens[1]);
                Assert.Contains("PowerUpBomb [button]", screens[2]);
                Assert.Contains("PowerUpBombCounter\n    LabelCount \"2\"", screens[2]);
                // Closed by its button, the window lets the board take the next swap.
                Assert.DoesNotContain("powerup_buy", screens[3]);
                Assert.Contains("CounterText \"2\"", screens[3]);
                Assert.DoesNotContain("powerup_buy", screens[4]);
                Assert.Contains("  shop\n", screens[4]);
                Assert.Contains("ItemsSlotsContainer_0", screens[4]);
                Assert.Contains("ShopTabButton_1 [button, off]", screens[4]);
                // Reads the save the run left, after the play.
                UserData user = Saves.EditUser(run, u => { });
                Assert.Equal(5, user.GetGoldCount());
                Assert.Equal(2, user.PowerUpCounter[GameData.PowerUpType.Bomb]);
            }
        }

        [Fact]
        public void OnlyAFullMeterShowsTheButtonThatGivesAFreePowerUpToTheSlotClicked()
        {
            // The meter stands one short of full; a line of three 4s (the power-up chips) fills it.
            using (GameRun run = User(u => { Owns(u, 3); u.BluePotionsMeter = PowerupMetter.MAX_FILLER_VALUE - 1; }))
            {
                // screens[0] is the meter before the swap, screens[1] after it, screens[2] the
                // dock after the meter's button, screens[3] the dock after the fire slot is
                // clicked, screens[4] the meter at the end.
                List<string> screens = GameRun.Screens(run.Play(ToLevel11.Concat(new[] { "screen PowerupMetter" }).Concat(Saves.Swap(5, 6, 5, 7)).Concat(new[]
                {
                    "wait 4", "screen PowerupMetter", "click ButtonComponent", "wait 1", "screen PowerUpsDock",
                    "click PowerUpFire", "wait 1", "screen PowerUpsDock", "screen PowerupMetter"
                }).ToArray()));

                Assert.DoesNotContain("arrow", screens[0]);
                Assert.DoesNotContain("ButtonComponent [button]", screens[0]);
                Assert.Contains("ButtonComponent [button]", screens[1]);
                Assert.Contains("arrow_tutor_B image free_powerup_arrow", screens[1]);
                Assert.Contains("arrow_PowerUpFire image free_powerup_arrow", screens[2]);
                // Three fire owned plus the free one.
                Assert.Contains("PowerUpFireCounter\n    LabelCount \"4\"", screens[3]);
                Assert.DoesNotContain("arrow", screens[3]);
                Assert.DoesNotContain("arrow", screens[4]);
                Assert.DoesNotContain("ButtonComponent [button]", screens[4]);
                // Giving the free power-up empties the saved meter.
                Assert.Equal(0, Saves.EditUser(run, u => { }).BluePotionsMeter);
            }
        }

        /// <summary>
        /// Shared by the tests and by the buy and meter tests that play through their own GameRun.
        /// </summary>
        private static readonly string[] ToLevel11 = Saves.ToMap.Concat(Saves.ToLevelList).Concat(new[] { "click LevelBtn_11", "wait 5" }).ToArray();

        /// <summary>
        /// Every power-up unlocked, COUNT of each.
        /// </summary>
        private static void Owns(UserData user, int count)
        {
            // Every enum value but None is set, so a power-up added to the enum is owned too.
            foreach (GameData.PowerUpType type in Enum.GetValues(typeof(GameData.PowerUpType)))
            {
                if (type != GameData.PowerUpType.None)
                {
                    // 1 unlocks the power-up's slot.
                    user.PowerUpsState[type] = 1;
                    user.PowerUpCounter[type] = count;
                }
            }
        }

        /// <summary>
        /// The user Alice made from the start, her save edited; no horse, so a level has its own moves.
        /// </summary>
        private static GameRun User(Action<UserData> edit)
        {
            // Editor mode, so the level list the tests go through is shown.
            var run = new GameRun(GameRun.Editor);
            // This first run only makes Alice and ends; the instance keeps its HOME, so the save
            // edited next is the one the later run loads.
            run.Play("wait 5", "type InputField Alice", "click NewUserButtonOkForce", "wait 1");
            Saves.EditUser(run, edit);
            return run;
        }

        /// <summary>
        /// The run is disposed, and its HOME deleted, before the output is returned, so a caller
        /// that must read the save afterwards uses User itself.
        /// </summary>
        private static string Play(Action<UserData> edit, IEnumerable<string> commands)
        {
            using (GameRun run = User(edit))
            {
                return run.Play(commands.ToArray());
            }
        }

        private static string OnLevel11(Action<UserData> edit, IEnumerable<string> commands)
        {
            // Every level 11 command list runs after the way into the level.
            return Play(edit, ToLevel11.Concat(commands));
        }

        /// <summary>
        /// A power-up taken from its dock slot and put on cell (x, y) of level 11.
        /// </summary>
        private static IEnumerable<string> Use(string slot, int x, int y)
        {
            // Clicking the slot takes the power-up; the tap then puts it down.
            return new[] { "click " + slot }.Concat(Tap(x, y));
        }

        private static IEnumerable<string> Tap(int x, int y)
        {
            // For example (4, 7) gives 357 + 248 = 605 and 570 - 434 = 136.
            string at = (357 + 62 * x) + " " + (570 - 62 * y);
            // The move and wait before the press let the held power-up follow the pointer to the
            // cell.
            return new[] { "mouse move " + at, "wait 0.5", "mouse down " + at, "mouse up " + at };
        }

        private static string Cell(string[] board, int x, int y)
        {
            // Row first, then the cell in the row.
            return board[y].Split(' ')[x];
        }

        /// <summary>
        /// The 8 x 8 cells of a `screen Map` of level 11, rows split by spaces: a chip's type, "C" a
        /// crate, "I" ice and "H" a chain before the chip they hold, "." nothing shown.
        /// </summary>
        private static string[] Board(string screen)
        {
            // Cells seen in the screen, keyed by 0-based (x, y); a cell with no entry shows ".".
            var cells = new Dictionary<(int, int), string>();
            (int, int) cell = (0, 0);
            foreach (string line in screen.Split('\n'))
            {
                // A cell's header line, four spaces in, numbered from 1 as the map's cells are.
                Match m = Regex.Match(line, "^    Cell_(\\d+)_(\\d+)$");
                if (m.Success)
                {
                    // Becomes the current cell for the sprite lines that follow it.
                    cell = (int.Parse(m.Groups[1].Value) - 1, int.Parse(m.Groups[2].Value) - 1);
                    // A cell with a header but no counted sprite stays empty and shows ".".
                    cells[cell] = string.Empty;
                    continue;
                }
                // Sprite lines six spaces in; other sprites are ignored.
                m = Regex.Match(line, "^      \\S+ sprite (crate|ice|chain|Chip_(\\d))");
                if (m.Success)
                {
                    // Sprites are appended in the order of their lines, so ice listed before its
                    // chip gives "I5"; a chip adds its digit.
                    cells[cell] += m.Groups[2].Success ? m.Groups[2].Value : m.Groups[1].Value == "crate" ? "C" : m.Groups[1].Value == "ice" ? "I" : "H";
                }
            }
            // Rows by y outside, cells by x inside, each row joined by spaces like Start.
            return Enumerable.Range(0, 8).Select(y => string.Join(" ", Enumerable.Range(0, 8).Select(x =>
                cells.TryGetValue((x, y), out string c) && c.Length > 0 ? c : "."))).ToArray();
        }
    }
}
