/*
 * Storage manager for AI objects on the scriptable-object field base; it exposes the last
 * constructed instance and registers the Vector2 JSON converter.
 */
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.JsonDotNet;
using Newtonsoft.Json;

namespace GARVINOR.Games.Gladiabots
{
	public class DefaultPlayerAIStorageManager : ScriptableObjectFieldDataStorageManager<AI>
	{
		public static DefaultPlayerAIStorageManager Instance { get; private set; }

		public DefaultPlayerAIStorageManager() : base()
		{
			Instance = this;

			jsonSettings.Converters.Add(new Vector2Converter());
		}
	}
}
