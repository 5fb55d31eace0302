/*
 * Keeps a list of StorableObjects, stored as one JSON serial through jsonSettings. The list is
 * loaded on first use from ReadObjectsSerial and written back with WriteObjectsSerial; where the
 * serial lives is up to each subclass.
 */
using System.Collections.Generic;
using GARVINOR.Plugins.Transform;
using Newtonsoft.Json;
using UnityEngine;

namespace GARVINOR.Plugins.DataStorage
{
	/// <summary>
	/// Non-generic base, so a stored object can reach its manager without knowing its type.
	/// </summary>
	public abstract class DataStorageManager : AdvancedMonoBehaviour
	{
		/// <summary>Returns the live List of the stored objects, typed as object.</summary>
		public abstract object GetObjects_Generic();

		public abstract void SaveObjects();
	}

	public abstract class DataStorageManager<T_DATA> : DataStorageManager where T_DATA : StorableObject, new()
	{
		protected JsonSerializerSettings jsonSettings = new JsonSerializerSettings();

		private List<T_DATA> objects;

		protected abstract string ReadObjectsSerial();

		protected abstract void WriteObjectsSerial(string objectsSerial);

		public void AssertObjectsAreLoaded()
		{
			if (objects == null)
			{
				LoadObjects(ReadObjectsSerial());
			}
		}

		protected void LoadObjects(string objectsSerial)
		{
			objects = string.IsNullOrEmpty(objectsSerial)
				? new List<T_DATA>()
				: JsonConvert.DeserializeObject<List<T_DATA>>(objectsSerial, jsonSettings) ?? new List<T_DATA>();
			for (int i = 0; i < objects.Count; i++)
			{
				objects[i].StorageManager = this;
			}
		}

		protected void ReloadObjects()
		{
			objects = null;
			AssertObjectsAreLoaded();
		}

		public override void SaveObjects()
		{
			AssertObjectsAreLoaded();
			WriteObjectsSerial(JsonConvert.SerializeObject(objects, jsonSettings));
		}

		public List<T_DATA> GetObjects()
		{
			AssertObjectsAreLoaded();
			return objects;
		}

		public override object GetObjects_Generic()
		{
			return GetObjects();
		}

		/// <summary>Returns the object with that name, or null.</summary>
		public T_DATA GetObject(string name, bool logIfMissing = true)
		{
			List<T_DATA> list = GetObjects();
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Name == name)
				{
					return list[i];
				}
			}
			if (logIfMissing)
			{
				Debug.LogWarningFormat("{0}: no object named '{1}'", GetType(), name);
			}
			return null;
		}

		public void AddObject(T_DATA obj, bool autosave)
		{
			GetObjects().Add(obj);
			obj.StorageManager = this;
			if (autosave)
			{
				SaveObjects();
			}
		}

		public void DeleteAllObjects(bool save)
		{
			objects = new List<T_DATA>();
			if (save)
			{
				SaveObjects();
			}
		}

		/// <summary>Adds a copy of each object to target, then saves target.</summary>
		public void CopyObjectsTo(DataStorageManager<T_DATA> target)
		{
			List<T_DATA> list = GetObjects();
			for (int i = 0; i < list.Count; i++)
			{
				T_DATA copy = new T_DATA();
				copy.CopyData(list[i]);
				target.AddObject(copy, false);
			}
			target.SaveObjects();
		}
	}
}
