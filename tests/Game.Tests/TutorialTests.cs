using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Levels 1 to 9 won: the map then asks for tutorials 17, 18, 19 and 29.
        /// </summary>
        private static void WonUpTo9(UserData user)
        {
            for (int i = 1; i <= 9; i++)
            {
                user.MapPointsData[i.ToString()] = new MapPointData { Id = i.ToString(), State = (int)MapPointState.MPS_COMPLETED, Stars = 2, AnimationShowed = true, NormalModeEnded = true };
            }
            user.Stars = 18;
        }

        private static UserData SeenAfter(GameRun run)
        {
            return Saves.EditUser(run, u => { });
        }

        [Fact]
        public void TheMapShowsOneTutorialAtATimeAndTheQueuedOneAfterOkThenTheArrowAtTheInventory()
        {
            using (GameRun run = Saves.UserWithSave(u =>
            {
                u.Tutorials = true;
                WonUpTo9(u);
                u.SetTutorialShowed("17");
                u.SetTutorialShowed("18");
            }))
            {
                string output = Saves.OnMap(run, "screen tutor", "click ButtonOk", "wait 1", "screen tutor", "click ButtonOk", "wait 2", "screen tutor", "screen map_main_menu");
                Assert.Contains("tutor\n  ButtonOk [button]\n    Text \"OK\"\n  Tutor\n    tutor_19\n      Text \"A gate bars the road.", output);
                Assert.Contains("    tutor_29\n      Text \"Things you find go into your inventory: click the bag to look inside.\"", output);
                Assert.Contains("screen: nothing named tutor", output);
                Assert.Contains("  arrow\n    Image image arrow", output.Substring(output.LastIndexOf("> screen map_main_menu")));
                Assert.Equal(new[] { "17", "18", "19", "29" }, SeenAfter(run).TutorialsShowed.OrderBy(s => s));
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void WithTutorialsOffNoneShowsButEachIsMarkedSeen()
        {
            using (GameRun run = Saves.UserWithSave(WonUpTo9))
            {
                string output = Saves.OnMap(run, "screen tutor");
                Assert.Contains("screen: nothing named tutor", output);
                Assert.Equal(new[] { "17", "18", "19", "29" }, SeenAfter(run).TutorialsShowed.OrderBy(s => s));
            }
        }
    }
}
