/*
 * Empty marker component with no fields or methods of its own.
 */
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public class WeaponSlot : MonoBehaviour {
	}
}
