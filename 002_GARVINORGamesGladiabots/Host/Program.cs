// The start: the host's part of the player. It registers the Boot and Game scenes, loads Boot, then runs
// frames on the headless engine, reading one typed line at a time between frames, until Application.Quit
// or the end of input.
using System;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots.Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("Gladiabots (headless). Server: " + Settings.ServerURL + ", player prefs: " + PlayerPrefs.Folder);
			Boot();

			HeadlessPlayer.Play();
			return 0;
		}

		/// <summary>Registers the scenes and loads Boot, as the player does when it starts.</summary>
		public static void Boot()
		{
			Headless.Reset();
			Headless.RegisterScene("Boot", Scenes.BuildBoot);
			Headless.RegisterScene("Game", Scenes.BuildGame);
			Headless.LoadSceneNow("Boot");
		}
	}

	/// <summary>The start's settings, from environment variables.</summary>
	public static class Settings
	{
		/// <summary>Base URL of the player-data server (GLADIABOTS_SERVER_URL).</summary>
		public static string ServerURL
		{
			get
			{
				string url = Environment.GetEnvironmentVariable("GLADIABOTS_SERVER_URL");
				return string.IsNullOrEmpty(url) ? "http://127.0.0.1:8642" : url.TrimEnd('/');
			}
		}

		/// <summary>Folder of the data files (GLADIABOTS_DATA_DIR), by default Data beside the program.</summary>
		public static string DataFolder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("GLADIABOTS_DATA_DIR");
				return string.IsNullOrEmpty(folder) ? System.IO.Path.Combine(AppContext.BaseDirectory, "Data") : folder;
			}
		}
	}
}
