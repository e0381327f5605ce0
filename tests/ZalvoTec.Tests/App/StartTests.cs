using Xunit;
using ZalvoTec.Pages;

namespace ZalvoTec.Tests.App
{
    public class StartTests
    {
        [Fact]
        public void AppStartsOnMainPageAndPlayOpensTheGame()
        {
            using var driver = new AppDriver(firstRun: true);
            Assert.IsType<MainPage>(driver.Top);
            Assert.Contains("Label", driver.Tree);
            Assert.Contains("\"1\"", driver.Tree);

            driver.Tap("ic_play.svg");

            // The first time, the rules open by themselves over the game.
            Assert.IsType<RulesPage>(driver.Top);
            driver.Back();
            // Back at the game, it waits under the pause popup.
            Assert.IsType<PausePage>(driver.Top);
            driver.Tap("ic_play.svg");
            Assert.IsType<GamePage>(driver.Top);
            Assert.Contains("\"00:00\"", driver.Tree);
            Assert.Contains("SKGLView", driver.Tree);
        }
    }
}
