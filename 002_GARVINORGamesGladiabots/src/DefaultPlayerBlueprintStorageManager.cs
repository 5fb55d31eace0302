/*
 * Storage manager for Blueprint objects on the scriptable-object field base; it exposes the last
 * constructed instance.
 */
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.JsonDotNet;
using Newtonsoft.Json;

namespace GARVINOR.Games.Gladiabots
{
	public class DefaultPlayerBlueprintStorageManager : ScriptableObjectFieldDataStorageManager<Blueprint>
	{
		public static DefaultPlayerBlueprintStorageManager Instance { get; private set; }
		
		public DefaultPlayerBlueprintStorageManager() : base()
		{
			Instance = this;
		}
	}
}
