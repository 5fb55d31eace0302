/*
 * Describes a stored arena as a list of typed, owned, positioned entity records, and finds maps by
 * numeric ID through a storage manager.
 */
using System;
using System.Collections.Generic;
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.Vector;
using Newtonsoft.Json;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// An arena: the entities a match starts with, where positions are in thousandths of a unit.
	/// </summary>
	[Serializable]
	public class Map : StorableObject
	{
		[Serializable]
		public class EntityData
		{
			public EntityType Type;
			public int PlayerID;
			public Vector3L Position;
		}

		[JsonProperty]
		public int ID;

		[JsonProperty]
		public List<EntityData> Entities = new List<EntityData>();
	}

	public class MapStorageManager : ScriptableObjectFieldDataStorageManager<Map>
	{
		/// <summary>
		/// Set by the constructor, so it points to the most recently built manager.
		/// </summary>
		public static MapStorageManager Instance { get; private set; }

		public MapStorageManager() : base()
		{
			Instance = this;
		}

		/// <summary>
		/// Returns the first map in storage order whose ID matches. An unknown ID logs an error and
		/// returns null.
		/// </summary>
		public Map GetMap(int mapID)
		{
			List<Map> maps = GetObjects();
			for (int i = 0; i < maps.Count; i++)
			{
				if (maps[i].ID == mapID)
					return maps[i];
			}
			UnityEngine.Debug.LogErrorFormat("MapStorageManager.GetMap: no map #{0}", mapID);
			return null;
		}
	}
}
