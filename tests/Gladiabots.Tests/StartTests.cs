using GameServer;
using GARVINOR.Games.Gladiabots;
using Xunit;

namespace Gladiabots.Tests
{
	public class StartTests
	{
		[Fact]
		public void BootShowsTheMainMenuAndCopiesTheDefaultsOnce()
		{
			using var server = new PlayerDataServer(PlayerDataServer.FreePort());
			string prefs;
			using (var game = new Game(server))
			{
				prefs = game.PrefsFolder;
				Assert.Contains("Canvas/MainMenuScreen/TutorialButton/Label: TUTORIAL", game.Screen);
				Assert.Equal(1, GladiabotsPlayerStatManager.Instance.GetStatInt(GladiabotsPlayerStatManager.GameLaunchCount));
				Assert.Equal("My AI", PlayerAIStorageManager.Instance.GetObjects()[0].Name);
				Assert.Equal(new[] { "Scout", "Tank" }, PlayerBlueprintStorageManager.Instance.GetObjects().ConvertAll(b => b.Name));
				game.Do("wait 2");
			}
			using (var game = new Game(server, prefs))
			{
				Assert.Equal(2, GladiabotsPlayerStatManager.Instance.GetStatInt(GladiabotsPlayerStatManager.GameLaunchCount));
				Assert.Single(PlayerAIStorageManager.Instance.GetObjects());
				Assert.Equal(2, PlayerBlueprintStorageManager.Instance.GetObjects().Count);
			}
		}
	}
}
