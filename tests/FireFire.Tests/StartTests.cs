/*
 * Two xUnit tests drive a Game through its screen text: one checks the main menu's buttons, the
 * other starts a game and runs it until Level 1 shows and GetWohnungen reports burning entries.
 */
using System.Linq;
using FireFire.UI;
using Xunit;

namespace FireFire.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheMenuShowsItsButtons()
        {
            var game = new Game();
            // Single throws unless the menu layer is the scene's only child.
            Assert.IsType<MainMenuLayer>(game.Scene.Children.Single());
            var screen = game.Screen;
            Assert.Contains("StartGame.png", screen);
            Assert.Contains("HighScore.png", screen);
            Assert.Contains("ExitGame.png", screen);
            Assert.DoesNotContain("Upgrade.png", screen);
        }

        [Fact]
        public void ANewGameShowsLevel1WithFiresHeroAndRamp()
        {
            var game = new Game();
            game.Choose("StartGame");
            // The quotes keep a label such as "Level 10" from matching.
            Assert.True(game.RunUntil(() => game.Screen.Contains("\"Level 1\""), 2));
            Assert.True(game.RunUntil(() => game.Level.GetWohnungen(WSelector.Burning).Count > 0, 15));
            Assert.Contains("CCProtagonist", game.Screen);
            Assert.Contains("CCRampe", game.Screen);
            // First throws unless some emitting fire line exists outside CCBrandloch.
            Assert.Contains("CCParticleFire", game.Screen.Split('\n').First(l => l.Contains("emitting") && l.Contains("CCParticleFire") && !l.Contains("CCBrandloch")));
        }
    }
}
