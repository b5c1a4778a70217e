/*
 * Plays the editor's level list: a challenge level and a cave level are entered from it and each
 * is left through the menu, then the save is read back. Screens splits the output on "> screen",
 * so screens[0] to [4] are the map, the list, level 9, the map again and level 6.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class LevelListTests
    {
        /// <summary>
        /// In the editor, level 1's menu opens the level list; a challenge level played from it and left
        /// brings the map back to level 1, whose menu opens the list again for a cave level.
        /// </summary>
        [Fact]
        public void TheEditorsLevelListPlaysAnyLevelAndTheMapReturnsToThePlayersLevel()
        {
            using (GameRun run = Saves.UserWithSave(u => { }, GameRun.Editor))
            {
                // Menu, quit and confirm leave a level and lead back to the map.
                string[] leave = { "click ButtonMenu", "wait 1", "click ButtonQuit", "wait 1", "click confirm_window/ButtonYes", "wait 5" };
                List<string> screens = GameRun.Screens(Saves.OnMap(run, new[] { "screen map_main_menu" }.Concat(Saves.ToLevelList)
                    .Concat(new[] { "screen LevelsList", "click LevelBtn_9", "wait 5", "screen UICanvas" }).Concat(leave)
                    .Concat(new[] { "screen map_main_menu", "click ButtonSelectLevel", "wait 3", "click LevelBtn_6", "wait 5", "screen match_3_main_menu" }).Concat(leave).ToArray()));

                // The exact level-list button line is absent from the first map screen but present
                // once a level has been left.
                Assert.DoesNotContain("ButtonSelectLevel [button]", screens[0]);
                Assert.Contains("LevelBtn_6 [button]\n    New Game Object \"6CV\"", screens[1]);
                Assert.Contains("LevelBtn_9 [button]\n    New Game Object \"9CH\"", screens[1]);
                Assert.Contains("LevelBtn_200 [button]", screens[1]);
                Assert.Contains("challenge_main_menu\n    RestartCLButton [button]", screens[2]);
                Assert.Contains("Text \"Level 9\"", screens[2]);
                Assert.Contains("ButtonSelectLevel [button]", screens[3]);
                Assert.Contains("CaveMeter", screens[4]);
                Assert.Contains("Text \"Level 6\"", screens[4]);
                UserData user = Saves.User(run);
                // After both levels, the saved current level is still 1 and the value restored
                // after the list is back to 0.
                Assert.Equal(1, user.CurrentLevelNumber);
                Assert.Equal(0, user.RestoreLevelNumberAfterLevelList);
            }
        }
    }
}
