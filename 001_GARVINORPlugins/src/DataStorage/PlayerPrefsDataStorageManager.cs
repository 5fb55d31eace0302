/*
 * Keeps the objects' serial in PlayerPrefs, under storagePlayerPrefKey and the serialization
 * version, so a new version starts from empty data instead of reading an old format.
 */
using UnityEngine;

namespace GARVINOR.Plugins.DataStorage
{
	public class PlayerPrefsDataStorageManager<T_DATA> : DataStorageManager<T_DATA> where T_DATA : StorableObject, new()
	{
		[SerializeField]
		protected string storagePlayerPrefKey;

		[SerializeField]
		protected int serializationVersion;

		private string GetObjectsPlayerPrefKey()
		{
			return string.Format("{0}_v{1}", storagePlayerPrefKey, serializationVersion);
		}

		protected override string ReadObjectsSerial()
		{
			return PlayerPrefs.GetString(GetObjectsPlayerPrefKey(), string.Empty);
		}

		protected override void WriteObjectsSerial(string objectsSerial)
		{
			PlayerPrefs.SetString(GetObjectsPlayerPrefKey(), objectsSerial);
			PlayerPrefs.Save();
		}
	}
}
