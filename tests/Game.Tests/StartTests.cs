/*
 * Starts the game from a fresh GameRun with no edited save and scripts its first minutes: the
 * splash with its loading bar, the main menu and the prompt for a new user's name. It then checks
 * both answers of the exit window. The file is also checked to exist afterwards, found through
 * Saves.SaveFile.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartGoesThroughTheSplashToTheMainMenuAndAsksForANewUser()
        {
            using (var run = new GameRun())
            {
                string output = run.Play("screen", "wait 5", "screen main_menu", "screen new_user_window");
                Assert.Contains("LoadingScene\n    Progress slider", output);
                Assert.Contains("ButtonPlay [button]", output);
                Assert.Contains("Placeholder \"Enter your name\"", output);
            }
        }

        [Fact]
        public void ExitWindowsNoClosesItAndYesSavesAndQuits()
        {
            using (var run = new GameRun())
            {
                string output = run.Play("wait 5", "type InputField Alice", "click NewUserButtonOkForce", "wait 2",
                    "click ButtonExit", "wait 1", "screen exit_game_window", "click ButtonNo", "wait 1", "screen exit_game_window",
                    "click ButtonExit", "wait 1", "click ButtonYes", "wait 1", "screen main_menu");
                Assert.Contains("Do you really want to leave the game?", output);
                // After No the window is gone, so the screen command finds nothing by that name.
                Assert.Contains("screen: nothing named exit_game_window", output);
                // After Yes the run ends before the last command, so that command is never echoed.
                Assert.DoesNotContain("> screen main_menu", output);
                Assert.True(File.Exists(Saves.SaveFile(run)));
            }
        }
    }
}
