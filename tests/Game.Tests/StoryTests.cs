/*
 * Checks the story scenes the map plays: the intro of a first visit, the quest dialogues, the
 * blacksmith's first visit and the outro after level 200. Each test but the first starts from a
 * save edited through Won and other fields, then scripts clicks and waits from the main menu with
 * Saves.OnMap. It matches speakers, texts and positions in the printed screens. Where a scene
 * should be marked seen, the test reads the save back afterwards.
 */
using System;
using Xunit;

namespace Game.Tests
{
    public class StoryTests
    {
        /// <summary>
        /// A press and release at one screen point, used to close a quest's name card.
        /// </summary>
        private static readonly string[] Click = { "mouse down 500 400", "mouse up 500 400" };

        /// <summary>
        /// Unlike Saves.WonUpTo, this takes any range and leaves the Stars and Badges totals as
        /// they were.
        /// </summary>
        private static void Won(UserData user, int from, int to, bool badges = false)
        {
            for (int i = from; i <= to; i++)
            {
                user.MapPointsData[i.ToString()] = new MapPointData { Id = i.ToString(), State = (int)MapPointState.MPS_COMPLETED, Stars = 2, Badge = badges, AnimationShowed = true, NormalModeEnded = true };
            }
        }

        /// <summary>
        /// Alice's map offers the bridge quest after her third win; its bubble opens the quest's dialogue.
        /// </summary>
        private static string BridgeDialogue(bool autoDialogs, params string[] commands)
        {
            // Three wins, current level 3 and the win trigger set make the map offer the bridge
            // quest. AutoDialogs decides whether speech moves on by itself.
            using (GameRun run = Saves.UserWithSave(u =>
            {
                Won(u, 1, 3);
                u.CurrentLevelNumber = 3;
                u.LastLevelWinTrigger = true;
                u.AutoDialogs = autoDialogs;
            }))
            {
                // The fixed opening is copied ahead of the caller's commands, and the run is
                // disposed once its output is returned.
                string[] start = { "wait 2", "screen PointsBaseTransform/3", "click NewQuestBubblePrefab(Clone)" };
                string[] all = new string[start.Length + commands.Length];
                start.CopyTo(all, 0);
                commands.CopyTo(all, start.Length);
                return Saves.OnMap(run, all);
            }
        }

        [Fact]
        public void TheFirstMapVisitPlaysTheIntroAndItsDialogueThenTheHorseSelectionThenTheFirstQuestsDialogueAndTheArrowAtPoint1()
        {
            using (var run = new GameRun())
            {
                // No save is edited before this run, so nothing is skipped: naming the user and a
                // Yes come first, then the intro, its dialogue, horse selection and the first
                // quest.
                string output = run.Play("wait 5", "type InputField Alice", "click NewUserButtonOkForce", "wait 2", "click RelaxedButtonYes", "wait 1",
                    "click ButtonPlay", "wait 5", "screen intro(Clone)", "wait 5.5", "screen DialogsViewer(Clone)", "wait 4", "screen horse_selection",
                    "click ButtonHorse_0", "wait 1", "type InputField Star", "click ButtonOk", "wait 1.5", "screen DialogsViewer(Clone)", "wait 5",
                    "screen QuestName", Click[0], Click[1], "wait 3", "screen PointsBaseTransform/1", "screen QuestBubblePrefab(Clone)");
                Assert.Contains("intro(Clone)\n  AText \"Long ago the kingdom", output);
                Assert.Contains("DialogsViewer(Clone)\n  Back image dialogue_bg_1\n  LeftSpeakers0\n    Killian\n      Portrait image Killian_Main\n"
                    + "      BubblePlace\n        big\n          m_Text \"Welcome, traveller!", output);
                Assert.Contains("horse_selection\n  ButtonHorse_0 [button]", output);
                Assert.Contains("Killian\n      Portrait image Killian_Main\n      BubblePlace\n        big\n"
                    + "          m_Text \"Since the storm my forge has gone cold.\"", output);
                Assert.Contains("QuestName \"Forged in the Fire\"", output);
                // Point 1 carries the arrow as the next level to play.
                Assert.Contains("1\n  Back sprite StateSprites1 at (219, 151)\n  arrow\n    Image sprite arrow", output);
                Assert.Contains("QuestBubblePrefab(Clone)\n  Back sprite", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void AStoryDialogueShowsItsSpeakersInTurnOverABlurredZoomedMap()
        {
            string output = BridgeDialogue(true, "wait 1.5", "screen Main Camera", "screen PointsBaseTransform/3", "screen DialogsViewer(Clone)",
                "wait 2", "screen DialogsViewer(Clone)", "wait 1.5", "screen QuestName", Click[0], Click[1], "wait 3", "screen Main Camera",
                "screen PointsBaseTransform/3");
            // During the dialogue the camera reports itself blurred and point 3 is at (-275, 305).
            Assert.Contains("> screen Main Camera\nMain Camera blurred\n> screen PointsBaseTransform/3\n3\n  Back sprite StateSprites2 at (-275, 305)", output);
            Assert.Contains("RightSpeakers0\n    Mayor\n      Portrait image Mayor_Main\n      BubblePlace\n        big\n"
                + "          m_Text \"The storm swept our bridge away.\"", output);
            Assert.Contains("LeftSpeakers0\n    Killian\n      Portrait image Killian_Main\n      BubblePlace\n        big\n"
                + "          m_Text \"I will forge the ironwork, if you bring what it takes.\"", output);
            Assert.Contains("QuestName \"Bridge over Troubled Waters\"", output);
            // After the dialogue the camera no longer reports blur and point 3 is back at (-118,
            // 321), so the zoom shows as the point's moved position.
            Assert.Contains("> screen Main Camera\n> screen PointsBaseTransform/3\n3\n  Back sprite StateSprites2 at (-118, 321)", output);
        }

        [Fact]
        public void WithoutAutoDialoguesASpeechWaitsForAClick()
        {
            string output = BridgeDialogue(false, "wait 4", "screen big", "click NextButton", "wait 2", "screen big");
            // Splitting the output at the NextButton click shows the first speech held until the
            // click and the second only after it.
            int next = output.IndexOf("> click NextButton");
            Assert.Contains("m_Text \"The storm swept our bridge away.\"", output.Substring(0, next));
            Assert.Contains("m_Text \"I will forge the ironwork", output.Substring(next));
        }

        [Fact]
        public void TheBlacksmithsFirstVisitPlaysHisVoicedTutorialDialogue()
        {
            // Only the upgrade is set, so "killian" is not yet seen and his dialogue plays.
            using (GameRun run = Saves.UserWithSave(u => u.UpgradesProgress["Blacksmith"] = 1))
            {
                string output = Saves.OnMap(run, "wait 1", "click BlacksmithBubblePrefab(Clone)", "wait 1", "screen blacksmith", "wait 2", "screen big",
                    "wait 2", "screen big", "click MapButtonHome", "wait 2");
                // Close and Trade stay off while the tutorial dialogue runs.
                Assert.Contains("ButtonClose [button, off]\n  ButtonTrade [button, off]", output);
                Assert.Contains("big\n    m_Text \"Welcome to my forge! Here you make tools from what you find.\"", output);
                Assert.Contains("big\n  m_Text \"Let us begin with a bomb. Choose it in the list.\"\n> wait 2\n> screen big\n> click", output);
                // The visit marks "killian" seen in the save, which ShopTests sets to skip this
                // dialogue.
                Assert.Contains("killian", Saves.EditUser(run, u => { }).TutorialsShowed);
            }
        }

        [Fact]
        public void WinningTheLastLevelPlaysTheOutroOnceAndEndsWithItsFinalConfirm()
        {
            // Only level 200 is marked won, and that is enough for the map to open on the outro:
            // three pages, each closed with OK, then a confirm window.
            using (GameRun run = Saves.UserWithSave(u => Won(u, 200, 200)))
            {
                string output = Saves.OnMap(run, "wait 1", "screen outro", "click ButtonOk", "wait 1", "screen Outro", "click ButtonOk", "wait 1",
                    "screen Outro", "click ButtonOk", "wait 1", "screen confirm_window", "click ButtonYes", "wait 1", "screen UICanvas");
                Assert.Contains("outro\n  Outro\n    ButtonOk [button]\n    AText \"The last storm is over, and the kingdom lives again.\"", output);
                Assert.Contains("AText \"The king gives you his crown for all you have done.\"", output);
                Assert.Contains("AText \"And the villages will tell of you for a long time.\"", output);
                Assert.Contains("Text \"The kingdom is saved! Can you win every badge as well?\"\n  ButtonYes [button]\n    Text \"OK\"", output);
                // The outro is gone after the confirm, and a second OnMap in the same run does not
                // show it again.
                Assert.DoesNotContain("outro", GameRun.After(output, "screen UICanvas"));
                Assert.DoesNotContain("outro", Saves.OnMap(run, "wait 2", "screen UICanvas"));
            }
        }

        [Fact]
        public void WithEveryBadgeTheFinalConfirmCongratulatesAndIsNotShownAgain()
        {
            // All 200 levels won with badges give the congratulating text instead of the plain
            // one, and "final_200" is saved as seen.
            using (GameRun run = Saves.UserWithSave(u => Won(u, 1, 200, true)))
            {
                string output = Saves.OnMap(run, "wait 1", "click ButtonOk", "wait 1", "click ButtonOk", "wait 1", "click ButtonOk", "wait 1",
                    "screen ConfirmWindowFon", "click ButtonYes", "wait 1");
                Assert.Contains("Text \"You have won every badge in the kingdom. Well done!\"", output);
                Assert.Contains("final_200", Saves.EditUser(run, u => { }).TutorialsShowed);
            }
        }
    }
}
