using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class ScriptPlayTests
    {
        /// <summary>
        /// In the editor, once a level has been entered, the main menu's scripted-play button opens the
        /// report; its start button plays the levels one after another, a row for each normal level, and
        /// level 17's chests take the keys found there. The run is closed after a few levels.
        /// </summary>
        [Fact]
        public void TheScriptPlayReportPlaysLevelsOneAfterAnotherAndSpendsTheKeysItCounts()
        {
            using (GameRun run = Saves.UserWithSave(u => { }, GameRun.Editor))
            {
                List<string> screens = GameRun.Screens(Saves.OnMap(run, "click PointsBaseTransform/1", "wait 1", "click PlayWindowPlayButton", "wait 1",
                    "click ButtonMenu", "wait 1", "click ButtonQuit", "wait 1", "click confirm_window/ButtonYes", "wait 5", "click MapButtonHome", "wait 3",
                    "screen main_menu", "click ButtonScriptPlayGame", "wait 1", "screen script_play_report", "click ScriptPlayReportStartPlayButton", "wait 0.7",
                    "screen script_play_report", "click ScriptPlayReportButtonClose", "wait 1", "screen UICanvas"));

                Assert.Contains("ButtonScriptPlayGame [button]", screens[0]);
                Assert.Contains("TextReport \"---- press \"Start play\" to start analyzing gameplay\"", screens[1]);
                Assert.Contains("ScriptPlayReportStartPlayButton [button, off]", screens[2]);
                Assert.Contains("TextReport \"Started analyzing gameplay. Please wait...\\n| Level 1 | Feathers | S.Tokens | T.Tickets | S.Keys | G.Keys | Artefacts |----------\\n"
                    + "   001             1                 0               0             0           0            0/42\\n   002 ", screens[2]);
                Assert.Contains("\\n   015 ", screens[2]);
                Assert.DoesNotContain("\\n   006 ", screens[2]);
                Assert.Contains("\\n   017             1                 0               0             0           0            0/42\\n", screens[2]);
                Assert.DoesNotContain("script_play_report", screens[3]);
                Assert.Contains("main_menu", screens[3]);
            }
        }
    }
}
