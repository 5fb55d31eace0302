/*
 * Turns the object by rotationSpeed degrees per second; with unscaledTime set, it keeps turning
 * when time is scaled to zero.
 */
using UnityEngine;

namespace GARVINOR.Plugins.Transform
{
	public class Rotator:AdvancedMonoBehaviour
	{
		[SerializeField] private Vector3 rotationSpeed;
		[SerializeField] private bool unscaledTime;

		private void Update()
		{
			Tfm.Rotate(rotationSpeed*(unscaledTime?Time.unscaledDeltaTime:Time.deltaTime));
		}
	}
}
