/*
 * Storage manager for AI objects on the PlayerPrefs base; it exposes the last constructed instance
 * and registers the Vector2 JSON converter.
 */
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.JsonDotNet;
using Newtonsoft.Json;

namespace GARVINOR.Games.Gladiabots
{
	public class TutorialPlayerAIStorageManager : PlayerPrefsDataStorageManager<AI>
	{
		public static TutorialPlayerAIStorageManager Instance { get; private set; }

		public TutorialPlayerAIStorageManager() : base()
		{
			Instance = this;

			jsonSettings.Converters.Add(new Vector2Converter());
		}
	}
}
