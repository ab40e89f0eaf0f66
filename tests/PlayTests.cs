using Xunit;

namespace SmallPusher.Tests
{
    public class PlayTests
    {
        [Fact]
        public void FirstStartShowsTheNewPlayerPanelOnMap1()
        {
            Game game = new Game();
            string output = game.Run("tree");
            string tree = Game.After(output, "tree");
            Assert.Contains("PanelNewUser(Clone)", tree);
            Assert.DoesNotContain("PanelGame(Clone)", tree);
            Assert.Contains("Map1(Clone)", tree);
        }
    }
}
