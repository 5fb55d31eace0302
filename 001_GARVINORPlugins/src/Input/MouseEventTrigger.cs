/*
 * Passes Unity's mouse-down and mouse-up messages for this object to inspector-set UnityEvents; on
 * mobile platforms each message is ignored unless exactly one touch is active.
 */
using UnityEngine.Events;

namespace GARVINOR.Plugins.Input
{
	using UnityEngine;
	public class MouseEventTrigger:MonoBehaviour
	{
		[SerializeField] private UnityEvent onMouseDown;
		[SerializeField] private UnityEvent onMouseUp;
		
		private void OnMouseDown()
		{
			if (Application.isMobilePlatform && UnityEngine.Input.touchCount!=1) return;
			if(onMouseDown!=null)onMouseDown.Invoke();
		}

		private void OnMouseUp()
		{
			if (Application.isMobilePlatform && UnityEngine.Input.touchCount!=1) return;
			if(onMouseUp!=null)onMouseUp.Invoke();
		}
	}
}
