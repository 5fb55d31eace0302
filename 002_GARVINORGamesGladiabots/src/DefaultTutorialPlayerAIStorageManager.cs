/*
 * Storage manager for AI objects on the scriptable-object field base; it exposes the last
 * constructed instance and registers the Vector2 JSON converter too.
 */
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.JsonDotNet;
using Newtonsoft.Json;

namespace GARVINOR.Games.Gladiabots
{
	public class DefaultTutorialPlayerAIStorageManager : ScriptableObjectFieldDataStorageManager<AI>
	{
		public static DefaultTutorialPlayerAIStorageManager Instance { get; private set; }

		public DefaultTutorialPlayerAIStorageManager() : base()
		{
			Instance = this;

			jsonSettings.Converters.Add(new Vector2Converter());
		}
	}
}
