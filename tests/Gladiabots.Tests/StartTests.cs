/*
 * Boots a full Game once and checks the first-launch state: the main menu shows its tutorial
 * label, the launch count is one, and the default AI and both blueprints are in player storage.
 */
using GARVINOR.Games.Gladiabots;
using Xunit;

namespace Gladiabots.Tests
{
	public class StartTests
	{
		[Fact]
		public void BootShowsTheMainMenuWithTheDefaultsCopied()
		{
			using var game = new Game();
			Assert.Contains("Canvas/MainMenuScreen/TutorialButton/Label: TUTORIAL", game.Screen);
			Assert.Equal(1, GladiabotsPlayerStatManager.Instance.GetStatInt(GladiabotsPlayerStatManager.GameLaunchCount));
			Assert.Equal("My AI", PlayerAIStorageManager.Instance.GetObjects()[0].Name);
			Assert.Equal(new[] { "Scout", "Tank" }, PlayerBlueprintStorageManager.Instance.GetObjects().ConvertAll(b => b.Name));
		}
	}
}
