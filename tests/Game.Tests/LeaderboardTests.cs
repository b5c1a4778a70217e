/*
 * Checks the leaderboard list and the avatar dock. Two tests play levels and parse the printed
 * rows. A theory builds a LeaderBoardList in the shared in-process manager, adds profiles to it
 * and removes them again.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LeaderboardTests
    {
        /// <summary>
        /// The rows of the last printed leaderboard, "place name points" each.
        /// </summary>
        private static string Rows(string output)
        {
            // Starting at the last "LeaderBoardList\n" judges only the latest print of the list.
            string shown = output.Substring(output.LastIndexOf("LeaderBoardList\n"));
            // Each row's name, place and points are reordered as "place name points": name "Jon",
            // place 1 and points 52 give "1 Jon 52"; only one-word names match \w+.
            return string.Join(", ", Regex.Matches(shown, "NameText \"(\\w+)\"\n\\s+PlaceText \"(\\d+)\"\n\\s+PointsText \"(\\d+)\"")
                .Select(m => m.Groups[2].Value + " " + m.Groups[1].Value + " " + m.Groups[3].Value));
        }

        [Fact]
        public void TheAvatarDockShowsTheRivalAheadAndTheLeaderboardKeepsThePlayerInViewAsPointsCome()
        {
            using (GameRun run = Saves.UserWithSave(u => { }))
            {
                string[] leaderboard = { "click AvatarButton", "wait 2", "screen leaderboard", "mouse down 10 10", "mouse up 10 10", "wait 1" };
                string output = Saves.OnMap(run, new[] { "click PointsBaseTransform/1", "wait 1", "click PlayWindowPlayButton", "wait 7", "screen AvatarDock" }
                    .Concat(leaderboard).Concat(LevelRuns.Match).Concat(new[] { "wait 3", "screen AvatarDock" }).Concat(leaderboard).ToArray());
                // Everything before the first swap command is what was printed before the level
                // was played.
                string before = output.Substring(0, output.IndexOf("> mouse down 481"));
                // Rivals score a share of the level's three-star points; the player is last, her row kept in view.
                Assert.Contains("AvatarDock\n  NameText \"Ann\"\n  ScoreText \"7\"", before);
                // With 0 points the player is 11th; the rows jump from place 4 to 10, so her own
                // row stays shown with the one just above it.
                Assert.Equal("1 Jon 52, 2 Ida 47, 3 Hugo 42, 4 Greta 37, 10 Ann 7, 11 Alice 0", Rows(before));
                Assert.Contains("AvatarDock\n  NameText \"Finn\"\n  ScoreText \"32\"", output);
                // After the match her 30 points place her sixth, and the dock names the rival just
                // ahead, with 32.
                Assert.Equal("1 Jon 52, 2 Ida 47, 3 Hugo 42, 4 Greta 37, 5 Finn 32, 6 Alice 30", Rows(output));
                Assert.Contains("Highlight image DarkHighlight\n      NameText \"Alice\"", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void TheStatisticsRowsMoveThePlayerUpAsHerPointsCountAndTheDockThenCallsHerNumberOne()
        {
            using (GameRun run = LevelRuns.Before(4, u => { }))
            {
                string output = Saves.OnMap(run, LevelRuns.Play(4, LevelRuns.Finish.Concat(new[]
                {
                    "wait 2", "screen LeaderBoardList", "wait 4", "screen LeaderBoardList", "click statistic_window/ButtonYes", "wait 5",
                    "click PointsBaseTransform/4", "wait 1", "click PlayWindowPlayButton", "wait 7", "screen AvatarDock"
                }).ToArray()));
                int last = output.LastIndexOf("> screen LeaderBoardList");
                // While the statistics still count, the player's row shows 30 and keeps place 11.
                Assert.Equal("1 Jon 315, 2 Ida 285, 3 Hugo 255, 4 Greta 225, 10 Ann 45, 11 Alice 30", Rows(output.Substring(0, last)));
                // Each row keeps its rival and takes the new place; the player's row moves to the top.
                Assert.Equal("2 Jon 315, 3 Ida 285, 4 Hugo 255, 5 Greta 225, 11 Ann 45, 1 Alice 510", Rows(output));
                Assert.Matches("Item_0\n    Avatar image \\w+\n    NameText \"Alice\"", output.Substring(last));
                Assert.Contains("AvatarDock\n  NameText \"You are\"\n  ScoreText \"number one!\"", GameRun.After(output, "screen AvatarDock"));
            }
        }

        [Theory]
        [InlineData(100, "1 Jon 110, 2 default 100, 3 Ida 100, 4 Hugo 90, 5 Greta 80, 6 Finn 70")]
        [InlineData(42, "1 Jon 110, 2 Ida 100, 3 Hugo 90, 4 Greta 80, 8 Bob 45, 9 default 42")]
        public void ThePlayerRanksAheadOfEqualPointsAndStaysInTheRowsWithProfilesThatScored(int points, string rows)
        {
            // This runs in the shared manager, so the finally block removes the added profiles and
            // score before later tests run.
            PlayerSettings settings = InProcess.Settings();
            settings.AddUser("Bob");
            settings.AddUser("Cleo");
            // Only this added profile scores on point 20; the other has no points there and never
            // appears in the rows.
            settings.Users["Bob"].MapPointsData["20"] = new MapPointData { Id = "20", MaxPoints = 45 };
            settings.User.MapPointsData["20"] = new MapPointData { Id = "20", MaxPoints = points };
            try
            {
                LeaderBoardList list = new GameObject("LeaderBoardList").AddComponent<LeaderBoardList>();
                list.ScrollObject = new GameObject("Scroll");
                list.ScrollObject.AddComponent<Scrollbar>();
                list.Init(20, 100);
                // With 100 points the player, named "default" here, ties a rival's 100 and is
                // placed ahead of it; with 42 she falls below the added profile's 45 and is 9th.
                Assert.Equal(rows, string.Join(", ", list.GetComponentsInChildren<PlayListItem>().Select(i => i.PlaceText.text + " " + i.NameText.text + " " + i.PointsText.text)));
            }
            finally
            {
                settings.RemoveUser("Bob");
                settings.RemoveUser("Cleo");
                settings.User.MapPointsData.Remove("20");
            }
        }
    }
}
