/*
 * Component exposing an inspector-assigned ArmorModule value as a read-only property for other
 * code.
 */
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public class ArmorElement : MonoBehaviour {

		#region Serialized fields
		[SerializeField]
		private ArmorModule armorModule;
		#endregion

		#region Properties
		public ArmorModule ArmorModule { get { return armorModule; } }
		#endregion
	}
}
