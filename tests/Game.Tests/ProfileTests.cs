/*
 * Drives the game through GameRun.Play with text commands (wait, click, type, drag, screen, mouse)
 * and checks the returned text, which holds UI tree dumps and error lines such as "is not
 * interactable" or "nothing named". Most tests start from the Alice script, so the game is at the
 * main menu with Alice as the current user. Restarts are a second Play on the same GameRun. State
 * crosses between the two runs through files under run.Home, such as the player prefs file and the
 * save file. Tests that rewrite those files before the second Play check what is kept or dropped
 * on start.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Creates the first user by typing the name, pressing the forced OK button and accepting
        /// relaxed mode; after the final wait the main menu is showing.
        /// </summary>
        private static readonly string[] Alice = { "wait 5", "type InputField Alice", "click NewUserButtonOkForce", "wait 2", "click RelaxedButtonYes", "wait 1" };

        /// <summary>
        /// Puts the Alice script in front of the given commands, so they run at the main menu with
        /// Alice as the current user.
        /// </summary>
        private static string[] With(params string[] commands)
        {
            return Alice.Concat(commands).ToArray();
        }

        [Fact]
        public void ANewPlayerGivesNameAvatarAndCursorThenNamesTheHorse()
        {
            using (var run = new GameRun())
            {
                // ToRight steps the avatar before the name is typed. The horse is then picked and
                // named Star, and a second input_window screen is taken after OK.
                string output = run.Play("wait 5", "click ToRight", "click CustomCursorSelector_1", "wait 1",
                    "type InputField Alice", "screen new_user_window", "click NewUserButtonOkForce", "wait 2",
                    "screen relaxed_mode", "click RelaxedButtonYes", "wait 1", "screen main_menu",
                    // The map's intro and its dialogue lead to the horse selection.
                    "click ButtonPlay", "wait 14", "screen horse_selection",
                    "click ButtonHorse_1", "wait 1", "type InputField Star", "screen input_window", "click ButtonOk", "wait 1",
                    "screen input_window");
                // The avatar picked by one ToRight step is drawn as Sprites1.
                Assert.Contains("ImageA image Sprites1", output);
                Assert.Contains("CustomCursorSelector_1\n    CursorSelected image custom_cursor_1", output);
                Assert.Contains("relaxed_mode\n  Text \"Play in relaxed mode?\\nRelaxed mode gives extra moves in every level.\"\n  RelaxedButtonYes [button]\n    Text \"Yes\"\n  RelaxedButtonNo [button]\n    Text \"No\"", output);
                Assert.Contains("Text \"Welcome, Alice!\"", output);
                Assert.Contains("ButtonHorse_1 [button]", output);
                Assert.Contains("Text \"Name your horse\"", output);
                // The last input_window screen finds nothing, so OK closed the naming window once
                // the name Star was typed.
                Assert.Contains("screen: nothing named input_window", output);
            }
        }

        [Fact]
        public void AnEmptyDefaultOrTakenNameIsRefusedAndCancelGoesBackToTheList()
        {
            using (var run = new GameRun())
            {
                // The first new-user attempt types an empty name and the second types "default";
                // both leave the forced OK button inactive. The Alice script then makes Alice, and
                // a second new user is tried with the same name before Cancel.
                string output = run.Play(new[] { "wait 5", "type InputField", "click NewUserButtonOkForce", "type InputField default",
                    "click NewUserButtonOkForce" }.Concat(With("click UserButton", "wait 1", "click ButtonAddNew", "wait 1",
                    "type InputField Alice", "screen new_user_window", "click NewUserButtonCancel", "wait 1", "screen UICanvas")).ToArray());
                // Splitting on the message gives one more piece than it has occurrences, so the
                // subtraction counts the refusals: one for the empty name and one for "default".
                Assert.Equal(2, output.Split("click: NewUserButtonOkForce is not interactable").Length - 1);
                Assert.Contains("NotAvailableText \"This name is already taken.\"", output);
                // With a taken name the ordinary OK button is shown switched off.
                Assert.Contains("NewUserButtonOk [button, off]", output);
                // Cancel must close the new-user window and return to the user list, not to the
                // main menu.
                string after = GameRun.After(output, "screen UICanvas");
                Assert.Contains("user_selection_window\n", after);
                Assert.DoesNotContain("new_user_window", after);
            }
        }

        [Fact]
        public void UserSelectionSwitchesBetweenTwoUsersAndDeletesOneAfterConfirming()
        {
            using (var run = new GameRun())
            {
                // Alice's cursor 1 stays hers when Bob is made.
                string output = run.Play(With("click ButtonOptions", "wait 1", "click CustomCursorSelector_1", "click ButtonClose", "wait 1",
                    "click UserButton", "wait 1", "click ButtonAddNew", "wait 1",
                    "type InputField Bob", "click NewUserButtonOk", "wait 1", "click RelaxedButtonNo", "wait 1",
                    "screen user_selection_window", "click Item_0", "wait 1", "screen user_selection_window", "click ButtonClose", "wait 1", "screen main_menu",
                    "click UserButton", "wait 1", "click Item_1", "click ButtonDelete", "wait 1", "screen confirm_window",
                    "click ButtonYes", "wait 1", "screen user_selection_window"));
                // Just after Bob is made he is the current user, so his row is the one switched
                // off.
                Assert.Contains("Item_0 [button]\n    Text \"Alice\"\n  Item_1 [button, off]\n    Text \"Bob\"", output);
                // The row clicked stays off after the button's anti-double-click time.
                Assert.Contains("Item_0 [button, off]\n    Text \"Alice\"\n  Item_1 [button]\n    Text \"Bob\"", output);
                // After switching rows and closing the list, the main menu greets Alice.
                Assert.Contains("Text \"Welcome, Alice!\"", output);
                Assert.Contains("Text \"Delete the player Bob?\"", output);
                // The text before the confirm window still names Bob, so this check only passes if
                // After returns what follows the last of the three user_selection_window screens,
                // taken after the deletion.
                string after = GameRun.After(output, "screen user_selection_window");
                Assert.Contains("Item_0 [button, off]\n    Text \"Alice\"", after);
                Assert.DoesNotContain("Bob", after);
                // The cursor Alice picked before Bob existed is still hers once Bob is gone.
                Assert.Equal("custom_cursor_1", Saves.User(run).CustomCursorName);
            }
        }

        [Fact]
        public void UsersTheCurrentUserAndTheirSettingsAreThereAfterARestart()
        {
            using (var run = new GameRun())
            {
                // The first run makes Bob the current user and sets the music bar to 0.25; the
                // second Play below is the restart.
                run.Play(With("click UserButton", "wait 1", "click ButtonAddNew", "wait 1", "type InputField Bob",
                    "click NewUserButtonOk", "wait 1", "click RelaxedButtonNo", "wait 1", "click ButtonClose", "wait 1",
                    "click ButtonOptions", "wait 1", "drag ScrollBar_Music 0.25", "click ButtonClose", "wait 1"));
                string output = run.Play("wait 5", "screen main_menu", "click ButtonOptions", "wait 1", "screen ScrollBar_Music",
                    "click ButtonClose", "wait 1", "click UserButton", "wait 1", "screen user_selection_window");
                Assert.Contains("Text \"Welcome, Bob!\"", output);
                Assert.Contains("ScrollBar_Music scrollbar 0.25", output);
                Assert.Contains("Text \"Alice\"", output);
                // Bob's row is off in the list, so he is still the current user after the restart.
                Assert.Contains("[button, off]\n    Text \"Bob\"", output);
                Assert.True(File.Exists(Saves.SaveFile(run)));
                // The prefs file records settings version 85. The theory below rewrites this line
                // to show that any other value drops the save.
                Assert.Contains("SettingsVersion\t85", File.ReadAllText(Path.Combine(run.Home, ".config", "unity3d", "playerprefs.txt")));
            }
        }

        [Fact]
        public void OptionsChangesSurviveARestartAndHelpAndCreditsOpen()
        {
            using (var run = new GameRun())
            {
                // The first run changes every option. The second run only reads them back, opens
                // help, and opens the credits.
                run.Play(With("click ButtonOptions", "wait 1", "drag ScrollBar_Music 0.25", "drag ScrollBar_Sound 0.5",
                    "drag ScrollBar_Voice 0.75", "click CheckBox_Fullscreen", "click CheckBox_Tutorials", "click CheckBox_AutoDialogs",
                    "click CustomCursorSelector_2", "click ModeButton", "click ButtonClose", "wait 1"));
                // The credits are opened with "wait 3". At 8 s the main menu is still absent, and
                // at 13 s it is back.
                string output = run.Play("wait 5", "click ButtonOptions", "wait 1", "screen options_window", "click ButtonHelp",
                    "wait 1", "screen help", "click ButtonClose", "wait 1", "click ButtonCredits", "wait 3", "screen credits",
                    "wait 5", "screen main_menu", "wait 5", "screen main_menu");
                // The three volume bars keep their dragged values across the restart, formatted to
                // two decimals.
                Assert.Contains("ScrollBar_Music scrollbar 0.25\n  ScrollBar_Sound scrollbar 0.50\n  ScrollBar_Voice scrollbar 0.75\n"
                    + "  CheckBox_Fullscreen [ ]", output);
                // Both checkboxes that were clicked now read unchecked.
                Assert.Contains("CheckBox_AutoDialogs [ ]\n    Label \"Auto dialogues\"\n  CheckBox_Tutorials [ ]", output);
                // Picking a custom cursor leaves the custom cursor checkbox ticked.
                Assert.Contains("CheckBox_CustomCursor [x]", output);
                Assert.Contains("CustomCursorSelector_2\n    CursorSelected image custom_cursor_2", output);
                // Alice took the relaxed mode when she was made; the mode button turned it off.
                Assert.Contains("CheckBox_Mode [ ]", output);
                Assert.Contains("Pages0\n    Text \"Swap two neighbouring pieces", output);
                Assert.Contains("AText \"Credits\\n", output);
                // The text takes 10 s to scroll through; then the credits go back to the main menu.
                Assert.Contains("screen: nothing named main_menu", output);
                // The greeting is seen only at the last screen, after the credits have returned to
                // the main menu.
                Assert.Contains("Text \"Welcome, Alice!\"", output);
            }
        }

        /// <summary>
        /// Version 84 and an empty prefs file are both treated as a mismatch.
        /// </summary>
        [Theory]
        [InlineData("SettingsVersion\t84\n")]
        [InlineData("")]
        public void ASaveOfAnotherSettingsVersionIsDropped(string prefs)
        {
            using (var run = new GameRun())
            {
                run.Play(Alice);
                // Overwrites the whole prefs file, so no other settings remain from the first run.
                File.WriteAllText(Path.Combine(run.Home, ".config", "unity3d", "playerprefs.txt"), prefs);
                string output = run.Play("wait 5", "screen main_menu", "screen new_user_window");
                Assert.DoesNotContain("Welcome, Alice!", output);
                // The empty name field of the new-user window shows that Alice was not kept.
                Assert.Contains("Placeholder \"Enter your name\"", output);
            }
        }
    }
}
