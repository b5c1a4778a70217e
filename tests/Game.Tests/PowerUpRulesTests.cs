using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The power-ups' board rules in-process, on a small board: each row a string of cells split by
    /// spaces, "1" to "5" a chip, "C" a crate, a chip with "i" under ice, with "h" in a chain. The map
    /// has a ring of cells without tiles around it, as some levels have.
    /// </summary>
    public class PowerUpRulesTests
    {
        private static readonly string[] Rows = { "1 1 2 C", "2 1i 1 3", "1 3 1h 2", "3 1 2 1" };

        [Theory]
        [InlineData(0, 0, true)]   // a chip
        [InlineData(3, 0, true)]   // a crate
        [InlineData(-1, 0, false)] // a cell without a tile, off the board
        [InlineData(9, 9, false)]  // outside the map
        public void ABombMayBeUsedOnAChipOrACrateOnly(int x, int y, bool used)
        {
            MatchBoard board = Board(Rows);
            Assert.Equal(used, PowerUpsBase.Create(GameData.PowerUpType.Bomb, Pos(x, y), board) != null);
        }

        [Fact]
        public void NoPowerUpIsUsedWhileTheBoardIsPaused()
        {
            MatchBoard board = Board(Rows);
            board.PauseType = BoardPauseType.BPT_Input;
            Assert.Null(PowerUpsBase.Create(GameData.PowerUpType.Bomb, Pos(1, 1), board));
        }

        [Fact]
        public void ABombTakesTheThreeByThreeCellsAroundIt()
        {
            MatchBoard board = Board(Rows);
            Assert.Equal(new[] { "2,0", "2,1", "2,2", "3,0", "3,1", "3,2" }, Names(Bomb.GetCells(GameData.PowerUpType.Bomb, board, Pos(3, 1))));
        }

        [Theory]
        [InlineData(0, 0, new[] { "0,0", "1,0", "1,1", "2,1" })]       // its colour side by side, ice too; not the chained 1
        [InlineData(3, 1, new[] { "3,0", "3,1" })]                     // a crate burns whatever the colour
        [InlineData(3, 3, new[] { "3,3" })]                            // no touching chip of its colour
        public void FireSpreadsToTouchingChipsOfItsColourCratesAndIce(int x, int y, string[] burnt)
        {
            MatchBoard board = Board(Rows);
            Assert.Equal(burnt, Names(Fire.GetCells(GameData.PowerUpType.Fire, board, Pos(x, y))));
        }

        [Theory]
        [InlineData(1, 3, 0, new[] { "3,0", "4,0" })] // level 1's top row, beside a chip of its colour
        [InlineData(11, 6, 5, new[] { "6,5" })]       // level 11's ice
        public void FireBurnsOnTheBoardsEdgeAndOnIce(int level, int x, int y, string[] burnt)
        {
            MatchBoard board = InProcess.Board(UnityEngine.Resources.Load<UnityEngine.TextAsset>("Levels/level_" + level).text, LevelType.Normal, new StatisticStrategy());
            BoardPos pos = new BoardPos(x, y);
            List<Cell> cells = Fire.GetCells(GameData.PowerUpType.Fire, board, pos);
            Assert.Equal(burnt, cells.Select(c => c.BoardPos.x + "," + c.BoardPos.y).OrderBy(s => s));
            // Each burnt cell scores where it lies; the chips that fall in after may score too.
            var scored = new HashSet<(int, int)>();
            EventController.MethodContainer count = e => scored.Add(((int)e.Data["x"], (int)e.Data["y"]));
            EventManager.OnAddScorePoints += count;
            board.PowerUpWorker.AddParalelAction(PowerUpsBase.Create(GameData.PowerUpType.Fire, pos, board));
            InProcess.Run(board, 2f);
            EventManager.OnAddScorePoints -= count;
            Assert.All(cells.Select(c => board.ConvertPositionFromLocalToScreenSpace(c.transform.position)), p => Assert.Contains(((int)p.x, (int)p.y), scored));
            Assert.False(board.GetCell(pos).IsIce());
        }

        [Fact]
        public void LightningStrikesEveryChipOfTheTappedTypeUnderIceAndInChainsToo()
        {
            MatchBoard board = Board(Rows);
            Assert.Equal(new[] { "0,0", "0,2", "1,0", "1,1", "1,3", "2,1", "2,2", "3,3" }, Names(Lightning.GetCells(GameData.PowerUpType.Lightning, board, Pos(0, 0))));
        }

        [Fact]
        public void LightningMayNotBeUsedOnACrate()
        {
            Assert.Null(PowerUpsBase.Create(GameData.PowerUpType.Lightning, Pos(3, 0), Board(Rows)));
        }

        private static BoardPos Pos(int x, int y)
        {
            return new BoardPos(x + 1, y + 1);
        }

        private static string[] Names(List<Cell> cells)
        {
            return cells.Select(c => (c.BoardPos.x - 1) + "," + (c.BoardPos.y - 1)).OrderBy(s => s).ToArray();
        }

        private static MatchBoard Board(string[] rows)
        {
            return InProcess.Board(Tmx(rows.Select(r => r.Split(' ')).ToArray()), LevelType.Normal, new StatisticStrategy());
        }

        private static string Tmx(string[][] cells)
        {
            int width = cells[0].Length + 2;
            int height = cells.Length + 2;
            // gid 1 an empty tile, 2 the goal tile (under the last cell, so no board starts with its
            // goal met), 11 to 15 the chips, 21 a crate, 22 ice, 23 a chain; 0 around the rows.
            Func<Func<string, int, int>, string> layer = tile => string.Join(",", Enumerable.Range(0, width * height).Select(i =>
                i % width == 0 || i < width || i % width == width - 1 || i >= width * (height - 1) ? 0 : tile(cells[i / width - 1][i % width - 1], i)));
            string main = layer((c, i) => i == width * (height - 1) - 2 ? 2 : 1);
            string pieces = layer((c, i) => c == "C" ? 0 : 10 + (c[0] - '0'));
            string blockers = layer((c, i) => c == "C" ? 21 : c.EndsWith("i") ? 22 : c.EndsWith("h") ? 23 : 0);
            string tiles = "<tile id=\"0\"><properties><property name=\"cell_type\" value=\"empty\"/></properties></tile>"
                + "<tile id=\"1\"><properties><property name=\"cell_type\" value=\"leveltile\"/></properties></tile>"
                + string.Concat(Enumerable.Range(1, 5).Select(i => "<tile id=\"" + (9 + i) + "\"><properties><property name=\"chip_type\" value=\"" + i + "\"/></properties></tile>"))
                + "<tile id=\"20\"><properties><property name=\"cell_type\" value=\"crate\"/></properties></tile>"
                + "<tile id=\"21\"><properties><property name=\"cell_type\" value=\"ice\"/><property name=\"broken\" value=\"1\"/></properties></tile>"
                + "<tile id=\"22\"><properties><property name=\"cell_type\" value=\"chain\"/><property name=\"type\" value=\"single\"/></properties></tile>";
            return "<map width=\"" + width + "\" height=\"" + height + "\" tilewidth=\"62\" tileheight=\"62\">"
                + "<properties><property name=\"scores\" value=\"100\"/><property name=\"moveslimit\" value=\"10\"/></properties>"
                + "<tileset firstgid=\"1\" name=\"cells\" tilewidth=\"62\" tileheight=\"62\">" + tiles + "</tileset>"
                + "<layer name=\"Main\"><data encoding=\"csv\">" + main + "</data></layer>"
                + "<layer name=\"Game Pieces\"><data encoding=\"csv\">" + pieces + "</data></layer>"
                + "<layer name=\"Blockers\"><data encoding=\"csv\">" + blockers + "</data></layer></map>";
        }
    }
}
