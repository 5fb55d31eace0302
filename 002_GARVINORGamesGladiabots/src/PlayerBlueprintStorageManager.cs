/*
 * Storage manager for Blueprint objects on the PlayerPrefs base; it exposes the last constructed
 * instance.
 */
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.JsonDotNet;
using Newtonsoft.Json;

namespace GARVINOR.Games.Gladiabots
{
	public class PlayerBlueprintStorageManager : PlayerPrefsDataStorageManager<Blueprint>
	{
		public static PlayerBlueprintStorageManager Instance { get; private set; }
		
		public PlayerBlueprintStorageManager() : base()
		{
			Instance = this;
		}
	}
}
