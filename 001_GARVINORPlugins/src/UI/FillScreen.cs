/*
 * Keeps this element covering its parent canvas by copying the canvas's position and size on
 * enable, from the inspector button, and whenever its transform changes while shown.
 */
using UnityEngine;

namespace GARVINOR.Plugins.UI
{
	public class FillScreen : AdvancedUIMonoBehaviour
	{
		[HeavyDutyInspector.Button("Force full screen position", "ForceFullScreen")]
		public bool _ForceFullScreenButton;

        private void OnEnable()
        {
            this.ForceFullScreen();
        }

        private void Update()
		{
			if (this.RectTfm.hasChanged && this.RectTfm.IsShown())
			{
				this.ForceFullScreen();
			}
		}

		[ContextMenu("ForceFullScreen")]
		private void ForceFullScreen()
		{
			var canvas = this.RectTfm.GetComponentInParent<Canvas>();
			var canvasRT = canvas.GetComponent<RectTransform>();
			this.RectTfm.position = canvasRT.position;
			this.RectTfm.sizeDelta = canvasRT.sizeDelta;
			// Clearing the flag after its own writes stops Update from repeating the copy every
			// frame.
			this.RectTfm.hasChanged = false;
		}
	}
}
