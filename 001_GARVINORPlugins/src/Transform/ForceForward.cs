/*
 * Each frame, in edit mode too, turns this object to face away from targetTfm, kept level.
 */
using UnityEngine;

namespace GARVINOR.Plugins.Transform
{
	[ExecuteInEditMode]
	public class ForceForward:AdvancedMonoBehaviour
	{
		[SerializeField] private UnityEngine.Transform targetTfm;
		
		private void Update()
		{
			Tfm.forward = Tfm.position - targetTfm.position;
			Tfm.forward -= Tfm.forward.y * Vector3.up;//remove y axis
		}
	}
}
