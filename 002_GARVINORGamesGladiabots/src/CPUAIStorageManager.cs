/*
 * Storage manager for AI objects on the scriptable-object field base; it exposes the last
 * constructed instance and adds a Vector2 JSON converter.
 */
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.JsonDotNet;
using Newtonsoft.Json;

namespace GARVINOR.Games.Gladiabots
{
	public class CPUAIStorageManager : ScriptableObjectFieldDataStorageManager<AI>
	{
		public static CPUAIStorageManager Instance { get; private set; }

		public CPUAIStorageManager() : base()
		{
            Instance = this;

			jsonSettings.Converters.Add(new Vector2Converter());
		}
	}
}
