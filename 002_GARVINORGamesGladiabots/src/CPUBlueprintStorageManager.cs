/*
 * Storage manager for Blueprint objects on the scriptable-object field base, exposing the last
 * constructed instance.
 */
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.JsonDotNet;
using Newtonsoft.Json;

namespace GARVINOR.Games.Gladiabots
{
	public class CPUBlueprintStorageManager : ScriptableObjectFieldDataStorageManager<Blueprint>
	{
		public static CPUBlueprintStorageManager Instance { get; private set; }
		
		public CPUBlueprintStorageManager() : base()
		{
			Instance = this;
		}
	}
}
