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
                string output = run.Play("wait 5", "screen main_menu", "screen new_user_window");
                Assert.Contains("ButtonPlay [button]", output);
                Assert.Contains("Placeholder \"Enter your name\"", output);
            }
        }
    }
}
