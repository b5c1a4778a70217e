/*
 * Two checks of the more-games feature. The first is a full game run that creates a user, opens
 * the window from the main menu, pages right through its entries, and checks the printed dumps and
 * the logged link. The second instantiates the main menu prefab with its controller in process,
 * under set GameData flags, and reads which of its children are active.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MoreGamesTests
    {
        [Fact]
        public void TheMoreGamesWindowPagesThroughItsGamesAndOpensTheShownOnesLink()
        {
            using (var run = new GameRun())
            {
                // A new user is created first so that the main menu appears. ButtonDownload is
                // clicked on the second page, where banner 1 is shown, before paging on.
                string output = run.Play("wait 5", "type InputField Alice", "click NewUserButtonOkForce", "wait 2", "screen main_menu",
                    "click ButtonMoreGames", "wait 1", "screen more_games", "click ButtonScrollRight", "wait 1", "screen more_games",
                    "click ButtonDownload", "click ButtonScrollRight", "wait 1", "screen MoreGamesFon", "click ButtonClose", "wait 1", "screen more_games");
                Assert.Contains("  ButtonMoreGames [button]\n    Text \"More games\"", output);
                Assert.DoesNotContain("MGLogo", output);
                Assert.Contains("  MoreGamesFon\n    ButtonScrollRight [button]\n    ButtonDownload [button]\n      Text \"Download\"\n    ButtonClose [button]\n    Cont\n"
                    + "      Banner image MoreGamesBanner_0\n      Screenshot image MoreGamesScreenshot_0\n      Text \"A puzzle journey across the sea.\"\n", output);
                // After one page to the right, the left scroll button appears as well.
                Assert.Contains("    ButtonScrollLeft [button]\n    ButtonScrollRight [button]\n", output);
                Assert.Contains("      Banner image MoreGamesBanner_1\n      Screenshot image MoreGamesScreenshot_1\n", output);
                Assert.Contains("OpenURL: https://example.com/more-games/2\n", output);
                Assert.Contains("MoreGamesFon\n  ButtonScrollLeft [button]\n  ButtonDownload [button]\n    Text \"Download\"\n  ButtonClose [button]\n  Cont(Clone)\n"
                    + "    Banner image MoreGamesBanner_2\n", output);
                // The text up to the first save after the last screen command ends with the
                // not-found message, so Close removed the window.
                Assert.EndsWith("screen: nothing named more_games\n", output.Substring(0, output.IndexOf("TrySaveGameToDisk", output.LastIndexOf("> screen"))));
                Assert.DoesNotContain("Exception", output);
            }
        }

        /// <summary>
        /// With more games hidden, the main menu shows the logo from its file only when ShowLogo is set.
        /// </summary>
        [Theory]
        [InlineData(false, null)]
        [InlineData(true, "logo")]
        public void WithoutMoreGamesTheMainMenuShowsTheLogoWhereShowLogoSays(bool showLogo, string logo)
        {
            GameData data = InProcess.Manager().GameData;
            data.ShowMoreGames = false;
            data.ShowLogo = showLogo;
            GameObject menu = (GameObject)Object.Instantiate(Resources.Load<GameObject>("prefabs/UI/UIPages/main_menu"));
            menu.AddComponent<MainMenuUIController>();
            // Two engine frames are run so the controller has set up the menu before its children
            // are read.
            EngineLoop.Frame();
            EngineLoop.Frame();
            Assert.False(menu.transform.Find("ButtonMoreGames").gameObject.activeSelf);
            Assert.Equal(logo != null, menu.transform.Find("MGLogo").gameObject.activeSelf);
            // With no sprite, ?. yields null, which matches the null case of the theory.
            Assert.Equal(logo, menu.transform.Find("MGLogo").GetComponent<Image>().sprite?.name);
            Object.Destroy(menu);
            // Object.Destroy takes effect at the end of the frame, so one more frame is run to
            // remove the menu.
            EngineLoop.Frame();
        }
    }
}
