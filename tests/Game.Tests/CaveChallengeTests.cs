using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The cave level (map point 6, level_6) and the challenge level (point 9, level_9) played from
    /// the map, then the rules they rest on in-process: the cave's depth step and the badge milestones
    /// of the challenge statistic window.
    /// </summary>
    public class CaveChallengeTests
    {
        /// <summary>
        /// A swap of two cells, given as screen pixels.
        /// </summary>
        private static string[] Swap(int x1, int y1, int x2, int y2)
        {
            return new[] { "mouse down " + x1 + " " + y1, "mouse up " + x1 + " " + y1, "mouse down " + x2 + " " + y2, "mouse up " + x2 + " " + y2 };
        }

        [Fact]
        public void DiggingTheCaveMovesTheViewDownToItsBottomAndItsStatisticPaysTheBadgeMilestone()
        {
            using (GameRun run = Saves.UserWithSave(u =>
            {
                Saves.WonUpTo(u, 5, 2);
                u.UpgradesProgress["Bridge"] = 1;
                u.RelaxedMode = true;
            }))
            {
                // Cell (x, y) shows at (357 + 62x, 694 - 62y) while the view is on row 5, 62 pixels
                // higher once it is on row 6.
                string output = Saves.OnMap(run, new[] { "click PointsBaseTransform/6", "wait 1", "click PlayWindowPlayButton", "wait 8", "screen" }
                    .Concat(Swap(605, 446, 605, 384)).Concat(new[] { "wait 3", "screen Cell_7_6" })
                    .Concat(Swap(481, 384, 543, 384)).Concat(new[]
                    {
                        "wait 6", "screen MatchManager", "wait 7", "screen UICanvas", "hover CaveStatisticWindowFon/BadgeBack", "wait 1",
                        "screen PlayWindowBadgePopup(Clone)", "click cave_statistic_window/ButtonYes", "wait 5", "screen PointsBaseTransform/6"
                    }).ToArray());

                Assert.Contains("    lantern_0(Clone) image lantern_0\n", output);
                Assert.Contains("    CaveMeter\n      Marker image cave_marker\n", output);
                // Relaxed mode adds its 10 cave moves to the level's 10.
                Assert.Contains("CounterText \"20\"\n      Moves \"20 moves\"", output);
                Assert.Contains("Cell_7_6\n      BaseTile sprite empty_0 at (791, 322)\n      Blockers sprite ground_0 at (791, 322)", output);
                // The first ground line dug takes the view down a row, the last one to the bottom.
                Assert.Contains("> wait 3\n6\n> screen Cell_7_6\nCell_7_6\n  BaseTile sprite empty_0 at (791, 384)\n  Blockers sprite ground_0 at (791, 384)", output);
                Assert.Contains("> wait 6\n7\n", output);
                Assert.Contains("Cave_bottom(Clone)\n      Plant sprite hemlock_dew", GameRun.After(output, "screen MatchManager"));
                string end = GameRun.After(output, "screen UICanvas");
                Assert.Contains("Level finished!!!!!", output);
                Assert.Contains("    lantern_0(Clone) image lantern_0\n", end);
                Assert.Contains("  cave_statistic_window\n    CaveStatisticWindowFon\n      Check image check\n      BadgeBack\n        Badge image badge_cave\n"
                    + "      LevelText \"Level 6\"\n    ButtonYes [button]\n    BadgeCompleteAnimation(Clone)\n      AText \"10\"", end);
                Assert.Contains("CountText \"3\"\n  NeededText \"Next reward at 6 badges\"\n  RewardAmount \"20\"", end);
                Assert.Contains("6\n  Back sprite RelaxedPointCave", GameRun.After(output, "screen PointsBaseTransform/6"));

                UserData user = Saves.EditUser(run, u => { });
                Assert.Equal(Consts.START_GOLD_COUNT + 10, user.GetGoldCount());
                Assert.Equal(1, user.BadgesStage);
                Assert.Equal(3, user.Badges);
            }
        }

        [Fact]
        public void AChallengeFromItsPlayWindowGreetsWithAmadeusCountsTheMovesRestartsAndEndsInItsStatistic()
        {
            using (GameRun run = Saves.UserWithSave(u =>
            {
                Saves.WonUpTo(u, 8, 2);
                u.UpgradesProgress["Bridge"] = 1;
                u.MapGatesProgress[0] = 2;
                u.SavedLevel = 1;
                u.HorseType = -1;
            }))
            {
                // The level's data as the win of level 8 preloads it.
                string file = Saves.SaveFile(run);
                var saved = (StandaloneSavedData)BinarySaver.Load(file);
                saved.LevelsInfo[9] = new MatchLevelInfo { LevelNumber = 9, LevelType = LevelType.Challenge, FewestMoves = 2 };
                BinarySaver.Save(saved, file);

                // Cells (2..4, 5..7) show at (419 + 62(x - 2), 415 - 62(y - 5)).
                string output = Saves.OnMap(run, new[]
                {
                    "click PointsBaseTransform/9", "wait 1", "screen challenge_play_window", "click PlayWindowPlayButton", "wait 1",
                    "click confirm_window/ButtonNo", "wait 1", "screen challenge_play_window", "click PlayWindowPlayButton", "wait 1",
                    "click confirm_window/ButtonYes", "wait 3", "screen DialogsViewer(Clone)", "wait 6", "screen Amadeus"
                }.Concat(Swap(543, 353, 543, 415)).Concat(new[] { "wait 2", "screen Amadeus", "click RestartCLButton", "screen challenge_main_menu", "wait 3", "screen Amadeus", "screen Map" })
                    .Concat(Swap(543, 353, 543, 415)).Concat(new[] { "wait 2" }).Concat(Swap(543, 353, 543, 291)).Concat(new[]
                    {
                        "wait 5", "screen challenge_statistic_window", "click challenge_statistic_window/ButtonYes", "wait 5", "screen PointsBaseTransform/9"
                    }).ToArray());

                string level = "challenge_play_window\n  PlayWindowPlayButton [button]\n    Text \"Play\"\n  StatisticWindowCloseButton [button]\n  ChallengePlayWindowFon\n    LevelText \"Level 9\"\n"
                    + "    LevelDescriptionText \"A challenge level: clear every piece in as few moves as you can.\"\n"
                    + "    FewestMovesText \"Fewest moves: 2\"";
                Assert.Contains(level, GameRun.After(output, "screen challenge_play_window"));
                Assert.Contains(level, GameRun.After(output, "click confirm_window/ButtonNo"));
                Assert.Contains("RightSpeakers0\n    Amadeus\n      Portrait image Amadeus_Main\n      BubblePlace\n        big\n"
                    + "          m_Text \"No new pieces fall here", output);
                string[] bubbles = output.Split("> screen Amadeus").Skip(1).ToArray();
                Assert.Contains("Amadeus\n  BubbleText \"I cleared this board in 2 moves. Can you?\"\n  MovesText \"2 moves left\"", bubbles[0]);
                Assert.Contains("MovesText \"1 moves left\"", bubbles[1]);
                Assert.Contains("RESTARTING....", bubbles[1]);
                Assert.Contains("RestartCLButton [button, off]", bubbles[1]);
                Assert.Contains("MovesText \"2 moves left\"", bubbles[2]);
                Assert.Contains("Chip_1_1(Clone) sprite Chip_1_1 at (543, 415)", bubbles[2]);
                Assert.Contains("challenge_statistic_window\n  ChallengeStatisticWindowFon\n    MovesCheck image check\n    TokenCheck image check\n"
                    + "    RewardIcon image slot_token\n    BadgeBack\n      Badge image badge_challenge\n    LevelText \"Level 9\"\n"
                    + "    FewestMovesText \"Fewest moves: \"\n    FewestMovesCounterText \"2\"\n    MovesUsedText \"Moves used: \"\n"
                    + "    MovesUsedCounterText \"2\"\n  ButtonYes [button]\n  BadgeCompleteAnimation(Clone)\n    AText \"10\"", output);
                Assert.Contains("9\n  Back sprite StateSprites2", GameRun.After(output, "screen PointsBaseTransform/9"));

                UserData user = Saves.EditUser(run, u => { });
                Assert.Equal(1, user.HorseType);
                Assert.Equal(Consts.MAX_LIVES_COUNT - 1, user.Lives);
                Assert.Equal(1, user.SlotTokens);
                Assert.Equal(1, user.BadgesStage);
                Assert.Equal(Consts.START_GOLD_COUNT + 10, user.GetGoldCount());
                Assert.True(user.MapPointsData["9"].Badge);
            }
        }

        [Fact]
        public void AWonReplayAfterALostChallengeShowsItsBadge()
        {
            using (GameRun run = Saves.UserWithSave(u =>
            {
                Saves.WonUpTo(u, 8, 2);
                u.UpgradesProgress["Bridge"] = 1;
                u.MapGatesProgress[0] = 2;
            }))
            {
                // Level 9 is cleared in its fewest two moves at best: after one move it is left (and
                // saved), and its saved moves raised by one, so that the second move loses.
                string[] toLevel = { "click PointsBaseTransform/9", "wait 1", "click PlayWindowPlayButton", "wait 10" };
                Saves.OnMap(run, toLevel.Concat(Swap(543, 353, 543, 415))
                    .Concat(new[] { "wait 2", "click ButtonMenu", "wait 1", "click ButtonQuit", "wait 1", "click confirm_window/ButtonYes", "wait 5" }).ToArray());
                Saves.EditUser(run, u => u.SavedLevelData.BoardData.MovesUsed++);
                string output = Saves.OnMap(run, toLevel.Concat(Swap(543, 353, 543, 291))
                    .Concat(new[] { "wait 5", "screen challenge_statistic_window", "click ChallengeStatisticRestartButton", "wait 10" })
                    .Concat(Swap(543, 353, 543, 415)).Concat(new[] { "wait 2" }).Concat(Swap(543, 353, 543, 291))
                    .Concat(new[] { "wait 5", "screen challenge_statistic_window" }).ToArray());

                string[] windows = output.Split("> screen challenge_statistic_window").Skip(1).ToArray();
                Assert.Contains("MovesCross image cross", windows[0]);
                Assert.Contains("MovesCheck image check", windows[1]);
                Assert.Contains("BadgeBack\n      Badge image badge_challenge", windows[1]);
            }
        }

        /// <summary>
        /// A cave board three cells wide: rows 0 to 2 chips, row 3 the top ground, row 4 the last; the
        /// view starts on row 5. The i-th cell cleared is (i, row), by the game's GetTileAction.
        /// </summary>
        [Theory]
        [InlineData(new[] { 3 }, 6, new[] { 0.5f }, false)]
        [InlineData(new[] { 3, 3 }, 6, new[] { 0.5f }, false)]
        [InlineData(new[] { 2 }, 5, new float[0], false)]
        [InlineData(new[] { 4 }, 4, new float[0], true)]
        public void OnlyANewDeepestGroundLineMovesTheViewAndTheMeterAndTheLastOneFinishesTheCave(int[] dug, int viewRow, float[] meter, bool finished)
        {
            var positions = new List<float>();
            EventController.MethodContainer record = e =>
            {
                if (e.Data.ContainsKey("Position"))
                {
                    positions.Add((float)e.Data["Position"]);
                }
            };
            EventManager.OnCaveMarkerPositionChangedEvent += record;
            try
            {
                var recorder = new InProcess.Recorder();
                MatchBoard board = CaveBoard(recorder);
                for (int i = 0; i < dug.Length; i++)
                {
                    board.AddParalelAction(new GetTileAction(board, board.GetCell(i, dug[i])));
                    InProcess.Run(board, 1.5f);
                }
                InProcess.Run(board, 9f);

                Assert.Equal(viewRow, board.MatchBoardData.AreaData[0].Center.y);
                Assert.Equal(meter, positions);
                Assert.Equal(finished, recorder.Values.Contains(BoardValueType.BVT_CaveLevelFinished));
            }
            finally
            {
                EventManager.OnCaveMarkerPositionChangedEvent -= record;
            }
        }

        /// <summary>
        /// The challenge statistic window opened after level 9 with the given moves used (the level's
        /// fewest is 2), the player holding badges on levels 1 to badged and at the given milestone
        /// stage (Badges.xml: 3 badges pay 10 gold, 6 pay 20, 10 pay 40).
        /// </summary>
        [Theory]
        [InlineData(2, 0, 2, 1, 10, 1, false)]   // the win's badge reaches the next milestone
        [InlineData(1, 0, 2, 0, 0, 1, false)]    // a win short of it
        [InlineData(9, 3, 2, 3, 0, 1, false)]    // past the last milestone
        [InlineData(3, 0, 3, 0, 0, 0, true)]     // a loss pays nothing and offers a replay
        public void TheChallengeWinsItsBadgeAndTokenWithinTheFewestMovesAndPaysOneMilestoneAtATime(int badged, int stage, int movesUsed, int stageAfter, int gold, int tokens, bool replay)
        {
            InProcess.Manager();
            UserData user = InProcess.Settings().User;
            user.MapPointsData.Clear();
            Saves.WonUpTo(user, 10, badged);
            user.MapPointsData["9"].Badge = false;
            user.MapPointsData["9"].State = (int)MapPointState.MPS_ACTIVE;
            user.BadgesStage = stage;
            user.CurrentLevelNumber = 9;
            user.RestoreLevelNumberAfterLevelList = 0;
            user.MatchBoardData = new MatchBoardData();
            user.MatchBoardData.InitData(100);
            user.MatchBoardData.FewestMoves = 2;
            user.MatchBoardData.MovesUsed = movesUsed;
            int goldBefore = user.GetGoldCount();
            int tokensBefore = user.SlotTokens;

            GameObject form = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("prefabs/UI/UIPages/challenge_statistic_window"));
            var window = form.AddComponent<ChallengeStatisticWindowController>();
            EngineLoop.Frame();
            window.OpenForm(new EventData("OnOpenFormNeededEvent"));
            form.SetActive(true);
            for (int i = 0; i < 60; i++)
            {
                EngineLoop.Frame();
            }

            Assert.Equal(stageAfter, user.BadgesStage);
            Assert.Equal(gold, user.GetGoldCount() - goldBefore);
            Assert.Equal(tokens, user.SlotTokens - tokensBefore);
            Assert.Equal(replay, window.ReplayButton.activeSelf);
            UnityEngine.Object.Destroy(form);
            EngineLoop.Frame();
        }

        private static MatchBoard CaveBoard(InProcess.Recorder recorder)
        {
            string rows = "1,1,1,\n1,1,1,\n1,1,1,\n1,1,1,\n1,1,1";
            string chips = string.Concat(Enumerable.Range(1, 3).Select(i =>
                "<tile id=\"" + (i + 2) + "\"><properties><property name=\"chip_type\" value=\"" + i + "\"/></properties></tile>"));
            string tmx = "<map width=\"3\" height=\"5\" tilewidth=\"62\" tileheight=\"62\">"
                + "<properties><property name=\"leveltype\" value=\"cave\"/><property name=\"scores\" value=\"100\"/><property name=\"moveslimit\" value=\"10\"/></properties>"
                + "<tileset firstgid=\"1\" name=\"cells\" tilewidth=\"62\" tileheight=\"62\"><tile id=\"0\"><properties><property name=\"cell_type\" value=\"empty\"/></properties></tile>"
                + "<tile id=\"1\"><properties><property name=\"cell_type\" value=\"topground\"/></properties></tile>"
                + "<tile id=\"2\"><properties><property name=\"cell_type\" value=\"ground\"/></properties></tile>" + chips + "</tileset>"
                + "<layer name=\"Main\"><data encoding=\"csv\">" + rows + "</data></layer>"
                + "<layer name=\"Blockers\"><data encoding=\"csv\">0,0,0,0,0,0,0,0,0,2,2,2,3,3,3</data></layer>"
                + "<layer name=\"Game Pieces\"><data encoding=\"csv\">4,5,6,5,6,4,6,4,5,0,0,0,0,0,0</data></layer></map>";
            return InProcess.Board(tmx, LevelType.Cave, new CaveLevelStrategy(), recorder);
        }
    }
}
