/*
 * Storage manager for AI objects on the web-synced PlayerPrefs base; it exposes the last
 * constructed instance and registers the Vector2 JSON converter.
 */
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.JsonDotNet;
using Newtonsoft.Json;

namespace GARVINOR.Games.Gladiabots
{
	public class PlayerAIStorageManager : WebSyncPlayerPrefsDataStorageManager<AI>
	{
		public static PlayerAIStorageManager Instance { get; private set; }

		public PlayerAIStorageManager() : base()
		{
			Instance = this;

			jsonSettings.Converters.Add(new Vector2Converter());
		}
	}
}
