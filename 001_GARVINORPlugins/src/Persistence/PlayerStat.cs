/*
 * A storable stat record whose value is kept as a string and whose name goes to the base
 * constructor.
 */
using GARVINOR.Plugins.DataStorage;
using Newtonsoft.Json;

namespace GARVINOR.Plugins.Persistence
{
	[System.Serializable]
	public class PlayerStat:StorableObject
	{
		[JsonProperty] public string ValueStr;

		public PlayerStat()
		{
		}

		public PlayerStat(string markerName) : base(markerName)
		{
		}
	}
}
