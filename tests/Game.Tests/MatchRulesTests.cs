using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The board's rules in-process: a MatchBoard built from a small map whose rows give the chip
    /// types, driven frame by frame.
    /// </summary>
    public class MatchRulesTests
    {
        [Theory]
        [InlineData(new[] { "1121", "2343" }, 2, 0, 3, 0, true)]        // three in a row
        [InlineData(new[] { "12", "21", "13", "24" }, 0, 1, 1, 1, true)] // three in a column
        [InlineData(new[] { "1123", "2345" }, 2, 0, 3, 0, false)]       // two side by side
        [InlineData(new[] { "113", "425", "231" }, 1, 0, 1, 1, false)]  // three on a diagonal
        public void ASwapUsesAMoveOnlyWhenItMakesALineOfThree(string[] rows, int x1, int y1, int x2, int y2, bool match)
        {
            TestBoard t = new TestBoard(rows, 10);
            Assert.True(t.Board.SwapCell(t.Board.GetCell(x1, y1), t.Board.GetCell(x2, y2)));
            t.Run(2f);
            Assert.Equal(match ? 9 : 10, t.Board.MatchBoardData.MoveCount);
            Assert.Equal(match ? 1 : 0, t.Board.MatchBoardData.Match3);
        }

        [Fact]
        public void ChipsThatFallIntoALineAreClearedToo()
        {
            // Clearing the 1s of the middle row lets the 2 above the first one fall onto two 2s.
            TestBoard t = new TestBoard(new[] { "3452", "2534", "1141", "2353", "2425" }, 10);
            t.Board.SwapCell(t.Board.GetCell(2, 2), t.Board.GetCell(3, 2));
            t.Run(3f);
            // New chips fall in at random and may line up too, so the cascade makes at least the second match.
            Assert.True(t.Board.MatchBoardData.Match3 >= 2);
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        public void TheLevelFailsWhenTheLastMoveIsUsed(int moves, bool outOfMoves)
        {
            TestBoard t = new TestBoard(new[] { "1121", "2343", "3454" }, moves);
            t.Board.SwapCell(t.Board.GetCell(2, 0), t.Board.GetCell(3, 0));
            t.Run(3f);
            Assert.Equal(outOfMoves, t.Values.Contains(BoardValueType.BVT_OutOfMoves));
        }

        [Fact]
        public void NoSwapIsMadeWithoutMovesLeft()
        {
            TestBoard t = new TestBoard(new[] { "1121", "2343", "3454" }, 0);
            Assert.False(t.Board.SwapCell(t.Board.GetCell(2, 0), t.Board.GetCell(3, 0)));
        }

        /// <summary>
        /// A board per test from the rows, starting from the same random numbers, with a recorder of
        /// the values the board sets.
        /// </summary>
        private sealed class TestBoard
        {
            public readonly MatchBoard Board;
            private readonly InProcess.Recorder _recorder = new InProcess.Recorder();

            public TestBoard(string[] rows, int moves)
            {
                UnityEngine.Random.InitState(0);
                Board = InProcess.Board(Tmx(rows, moves), LevelType.Normal, new StatisticStrategy(), _recorder);
            }

            public List<BoardValueType> Values
            {
                get { return _recorder.Values; }
            }

            public void Run(float seconds)
            {
                InProcess.Run(Board, seconds);
            }

            private static string Tmx(string[] rows, int moves)
            {
                int width = rows[0].Length;
                string pieces = string.Join(",", rows.SelectMany(r => r.Select(c => (c - '0' + 1).ToString())));
                // The last cell holds the level's one goal tile, so no test board starts with its goal met.
                string cells = string.Join(",", Enumerable.Repeat("1", width * rows.Length - 1)) + ",7";
                string chips = string.Concat(Enumerable.Range(1, 5).Select(i =>
                    "<tile id=\"" + i + "\"><properties><property name=\"chip_type\" value=\"" + i + "\"/></properties></tile>"));
                return "<map width=\"" + width + "\" height=\"" + rows.Length + "\" tilewidth=\"62\" tileheight=\"62\">"
                    + "<properties><property name=\"scores\" value=\"100\"/><property name=\"moveslimit\" value=\"" + moves + "\"/></properties>"
                    + "<tileset firstgid=\"1\" name=\"cells\" tilewidth=\"62\" tileheight=\"62\"><tile id=\"0\"><properties><property name=\"cell_type\" value=\"empty\"/></properties></tile>" + chips
                    + "<tile id=\"6\"><properties><property name=\"cell_type\" value=\"leveltile\"/></properties></tile></tileset>"
                    + "<layer name=\"Main\"><data encoding=\"csv\">" + cells + "</data></layer>"
                    + "<layer name=\"Game Pieces\"><data encoding=\"csv\">" + pieces + "</data></layer></map>";
            }
        }
    }
}
