/*
 * Checks the console commands and how player data is synced with the player-data server. Commands
 * are typed through Game.Do and checked in the captured log messages, the game state and
 * PlayerPrefs, while the server's stored data is read with direct Pull and Push requests. The sync
 * tests boot the game several times against one server and one prefs folder to see what each boot
 * pulls or pushes.
 */
using System;
using System.Collections.Generic;
using GameServer;
using GARVINOR.Games.Gladiabots;
using UnityEngine;
using Xunit;

namespace Gladiabots.Tests
{
	public class ConsoleAndSyncTests
	{
		/// <summary>
		/// Collects only the messages logged after the call, as long as the handler stays
		/// subscribed.
		/// </summary>
		private static List<string> CaptureLogs()
		{
			var logs = new List<string>();
			Application.logMessageReceived += (message, stack, type) => logs.Add(message);
			return logs;
		}

		/// <summary>
		/// The id the game sends to the server; the tests pull its stored data with it.
		/// </summary>
		private static string Id => SystemInfo.deviceUniqueIdentifier;

		[Fact]
		public void QualityCommandsStopAtTheirEnds()
		{
			using var game = new Game();
			List<string> logs = CaptureLogs();
			game.Do("GetQuality");
			Assert.Contains("Current quality level: Good (#3)", logs);
			// From Good (#3), two increases reach 4 and then 5, and the third logs the max
			// message.
			game.Do("IncreaseQuality", "IncreaseQuality", "IncreaseQuality");
			Assert.Contains("Already at max quality level: Fantastic (#5)", logs);
			// Five decreases bring the level from 5 to 0, and the sixth logs the min message.
			for (int i = 0; i < 6; i++) game.Do("DecreaseQuality");
			Assert.Contains("Already at min quality level: Fastest (#0)", logs);
			Assert.Equal(0, QualitySettings.GetQualityLevel());

			game.Do("Quit");
			Assert.True(Headless.QuitRequested);
		}

		[Fact]
		public void DebugMissionAndStatCommandsChangeThePlayersData()
		{
			using var game = new Game();
			List<string> logs = CaptureLogs();
			game.Do("Debug");
			Assert.True(GladiabotsGame.Instance.DebugMode);
			Assert.Contains("Debug mode activated", logs);

			game.Do("UnlockMissions");
			Assert.True(OfflineGameMissionStorageManager.Instance.GetObjects().TrueForAll(m => m.IsComplete()));
			game.Do("ResetMissions");
			Assert.True(TutorialMissionStorageManager.Instance.GetObjects().TrueForAll(m => !m.IsComplete()));

			game.Do("ResetPlayerStats no");
			Assert.Contains("Player stats reset not confirmed, please use the \"CONFIRM\" parameter to confirm reset!", logs);
			// Without CONFIRM the count stays at 1, from this single boot.
			Assert.Equal(1, GladiabotsPlayerStatManager.Instance.GetStatInt(GladiabotsPlayerStatManager.GameLaunchCount));
			game.Do("ResetPlayerStats CONFIRM");
			Assert.Equal(0, GladiabotsPlayerStatManager.Instance.GetStatInt(GladiabotsPlayerStatManager.GameLaunchCount));

			game.Do("ResetPlayerPrefs");
			Assert.Equal("", PlayerPrefs.GetString("PlayerAIs_v1"));
		}

		[Fact]
		public void ResetPlayerDataMakesTheServerForgetThePlayer()
		{
			using var game = new Game();
			game.Do("wait 2");
			// The answer reads "OK<version>|<data>"; after 2 seconds the boot's data is on the
			// server, so the answer is not the empty "OK0|".
			Assert.NotEqual("OK0|", game.Server.Answer("/PlayerAIs/Pull", Game.Form("id", Id)));
			game.Do("ResetPlayerData", "wait 0.5");
			Assert.Equal("OK0|", game.Server.Answer("/PlayerAIs/Pull", Game.Form("id", Id)));
			Assert.Equal("OK0|", game.Server.Answer("/PlayerStats/Pull", Game.Form("id", Id)));
			Assert.Equal("", PlayerPrefs.GetString("PlayerAIs_v1"));
		}

		[Fact]
		public void APullKeepsMatchingDataPushesChangedDataAndTakesNewerData()
		{
			// One server serves three boots that share one prefs folder; passing it in leaves
			// ownsServer false, so no Game disposes it.
			using var server = new PlayerDataServer(PlayerDataServer.FreePort());
			string prefs;
			using (var game = new Game(server))
			{
				prefs = game.PrefsFolder;
				game.Do("wait 2");
			}
			List<string> logs;
			using (var game = new Game(server, prefs))
			{
				logs = CaptureLogs();
				game.Do("wait 2");
				Assert.DoesNotContain(logs, l => l.Contains("overriding"));
				// The defaults are copied once only.
				Assert.Equal("My AI", PlayerAIStorageManager.Instance.GetObjects()[0].Name);
				Assert.Single(PlayerAIStorageManager.Instance.GetObjects());
				Assert.Equal(2, PlayerBlueprintStorageManager.Instance.GetObjects().Count);
				// The second boot of the same prefs folder brings the launch count to 2.
				Assert.Equal(2, GladiabotsPlayerStatManager.Instance.GetStatInt(GladiabotsPlayerStatManager.GameLaunchCount));
			}

			// Same version, other data: the local data is pushed.
			PlayerPrefs.SetString("PlayerAIs_v1", "[{\"Nodes\":[],\"Name\":\"Local\"}]");
			using (var game = new Game(server, prefs))
			{
				game.Do("wait 2");
				Assert.Contains("\"Name\":\"Local\"", server.Answer("/PlayerAIs/Pull", Game.Form("id", Id)));
			}

			// Another device pushed a newer version: the next boot takes it.
			string pulled = server.Answer("/PlayerAIs/Pull", Game.Form("id", Id));
			// Takes the number between "OK" and "|": "OK7|[...]" gives 7.
			int version = int.Parse(pulled.Substring(2, pulled.IndexOf('|') - 2));
			// Pushing version + 1 acts as another device that saved newer data.
			Assert.Equal("OK", server.Answer("/PlayerAIs/Push", Game.Form("id", Id, "version", (version + 1).ToString(), "data", "[{\"Name\":\"From elsewhere\",\"Nodes\":[]}]")));
			using (var game = new Game(server, prefs))
			{
				game.Do("wait 2");
				Assert.Equal("From elsewhere", PlayerAIStorageManager.Instance.GetObjects()[0].Name);
				// Taken and saved back: the server's version is now the local one less one.
				string now = server.Answer("/PlayerAIs/Pull", Game.Form("id", Id));
				Assert.StartsWith("OK" + (PlayerPrefs.GetInt("PlayerAIs_Version_v1") - 1) + "|[{\"Nodes\":[],\"Name\":\"From elsewhere\"}]", now);
			}
		}

		[Fact]
		public void LocalChangesArePushedOneAtATimeAndAVersionMismatchReloads()
		{
			using var game = new Game();
			game.Do("wait 2");
			List<string> logs = CaptureLogs();
			AI ai = PlayerAIStorageManager.Instance.GetObjects()[0];
			ai.Name = "First";
			ai.Save();
			ai.Name = "Second";
			ai.Save();
			// The second Save comes while the first push is still in flight, so it is delayed, and
			// the later push carries "Second".
			Assert.Contains(logs, l => l.EndsWith("Already pushing player data, push delayed!"));
			game.Do("wait 2");
			Assert.Contains("\"Name\":\"Second\"", game.Server.Answer("/PlayerAIs/Pull", Game.Form("id", Id)));
			int localVersion = PlayerPrefs.GetInt("PlayerAIs_Version_v1");

			// The server moved on meanwhile: the push is refused and the data reloaded from the server.
			Assert.Equal("OK", game.Server.Answer("/PlayerAIs/Push", Game.Form("id", Id, "version", localVersion.ToString(), "data", "[{\"Name\":\"Newer\",\"Nodes\":[]}]")));
			ai.Name = "Third";
			ai.Save();
			game.Do("wait 1");
			Assert.Contains(logs, l => l.Contains("version missmatch"));
			Assert.Equal("Newer", PlayerAIStorageManager.Instance.GetObjects()[0].Name);
		}

		[Fact]
		public void WithoutAServerTheLocalDataIsUsed()
		{
			// The server is started on a free port and disposed at once, so nothing answers at its
			// URL.
			int port = PlayerDataServer.FreePort();
			var down = new PlayerDataServer(port);
			down.Dispose();
			Environment.SetEnvironmentVariable("GLADIABOTS_SERVER_URL", "http://127.0.0.1:" + port);
			using (var game = new Game(down))
			{
				Assert.Equal("My AI", PlayerAIStorageManager.Instance.GetObjects()[0].Name);
				// The boot still uses the local defaults, with a launch count of 1.
				Assert.Equal(1, GladiabotsPlayerStatManager.Instance.GetStatInt(GladiabotsPlayerStatManager.GameLaunchCount));
			}

			// A server that answers every request with a bare OK: the pulls fail, the game boots and pushes.
			using var listener = new System.Net.HttpListener();
			listener.Prefixes.Add(down.Url + "/");
			listener.Start();
			// Answers each request with a bare "OK" until the listener stops; the catch returns
			// once GetContext fails, as when the listener is disposed at the end of the test.
			System.Threading.Tasks.Task.Run(() =>
			{
				while (listener.IsListening)
				{
					try { System.Net.HttpListenerContext context = listener.GetContext(); context.Response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes("OK")); context.Response.Close(); }
					catch (Exception) { return; }
				}
			});
			List<string> logs = CaptureLogs();
			using (var game = new Game(down))
			{
				Assert.Contains(logs, l => l.EndsWith("Player data pull failed (www ok): OK"));
				Assert.Contains(logs, l => l.EndsWith("Player data successfully pushed!"));
			}
		}
	}
}
