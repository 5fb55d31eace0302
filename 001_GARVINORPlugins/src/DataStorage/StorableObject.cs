/*
 * Base of every object a DataStorageManager keeps. Only members tagged [JsonProperty] are stored;
 * Name is the key the manager finds the object by, and StorageManager is the manager that holds it.
 */
using System;
using Newtonsoft.Json;

namespace GARVINOR.Plugins.DataStorage
{
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class StorableObject
	{
		[JsonProperty]
		public string Name { get; set; }

		/// <summary>Set by the manager when it loads or adds the object.</summary>
		public DataStorageManager StorageManager { get; set; }

		public StorableObject()
		{
		}

		public StorableObject(string name)
		{
			Name = name;
		}

		/// <summary>Copies the stored data of originalObject into this one.</summary>
		public virtual void CopyData(StorableObject originalObject)
		{
			Name = originalObject.Name;
		}

		/// <summary>Saves every object of the manager that holds this one.</summary>
		public void Save()
		{
			StorageManager.SaveObjects();
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
