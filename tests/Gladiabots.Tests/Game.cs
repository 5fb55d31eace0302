// Builds and boots the program through the start's own scene builders, against the player-data server
// stand-in on a free port, with its own PlayerPrefs folder; then drives it with the player's typed lines.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using GameServer;
using GARVINOR.Games.Gladiabots;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gladiabots.Tests
{
	public sealed class Game : IDisposable
	{
		public PlayerDataServer Server { get; }
		public string PrefsFolder { get; }

		private readonly bool ownsServer;

		public Game(PlayerDataServer server = null, string prefsFolder = null)
		{
			ownsServer = server == null;
			Server = server ?? new PlayerDataServer(PlayerDataServer.FreePort());
			PrefsFolder = prefsFolder ?? Path.Combine(Path.GetTempPath(), "gladiabots-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GLADIABOTS_SERVER_URL", Server.Url);
			Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_DIR", PrefsFolder);
			GARVINOR.Games.Gladiabots.Host.Program.Boot();
			Headless.Wait(2f);
			Assert.True(GameInitializer.Instance.IsInitialized, "the game did not boot");
		}

		/// <summary>Runs typed lines, failing the test on a line that could not be done.</summary>
		public Game Do(params string[] lines)
		{
			foreach (string line in lines)
				Assert.True(HeadlessPlayer.Execute(line), "could not do: " + line);
			return this;
		}

		public string Screen => HeadlessPlayer.Screen();

		public string Text(string path) => Headless.FindByPath(path).GetComponent<UnityEngine.UI.Text>().text;

		public bool Interactable(string path) => Headless.FindByPath(path).GetComponent<UnityEngine.UI.Selectable>().IsInteractable();

		public bool Shown(string path)
		{
			GameObject go = Headless.FindByPath(path);
			return go != null && HeadlessPlayer.IsShown(go);
		}

		/// <summary>A form of name and value pairs, as the game posts to the player-data server.</summary>
		public static NameValueCollection Form(params string[] pairs)
		{
			var form = new NameValueCollection();
			for (int i = 0; i < pairs.Length; i += 2) form.Add(pairs[i], pairs[i + 1]);
			return form;
		}

		public void Dispose()
		{
			Headless.Reset();
			if (ownsServer)
				Server.Dispose();
		}
	}
}
