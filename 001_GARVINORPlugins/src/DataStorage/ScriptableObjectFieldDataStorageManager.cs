/*
 * Keeps the objects' serial in a serialized field set in the scene, as data shipped with the game.
 * Writes only change the field in memory.
 */
using UnityEngine;

namespace GARVINOR.Plugins.DataStorage
{
	public class ScriptableObjectFieldDataStorageManager<T_DATA> : DataStorageManager<T_DATA> where T_DATA : StorableObject, new()
	{
		[SerializeField]
		[TextArea]
		protected string objectsSerial;

		protected override string ReadObjectsSerial()
		{
			return objectsSerial;
		}

		protected override void WriteObjectsSerial(string objectsSerial)
		{
			this.objectsSerial = objectsSerial;
		}
	}
}
