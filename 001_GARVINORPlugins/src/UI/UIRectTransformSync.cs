/*
 * Places and sizes the synchronised element over a 2D UI model element. It copies the model's
 * anchors, pivot, world position and rect size, then adds the screen offsets. The element stays
 * hidden while the model is missing or not shown in the hierarchy.
 */
using UnityEngine;

using GARVINOR.Plugins.Transform;

namespace GARVINOR.Plugins.UI
{
	public class UIRectTransformSync : RectTransformSync
	{
		// 2D UI model reference point
		[SerializeField]
		private RectTransform modelRectTfm;
	
		public void SetModel(RectTransform modelRectTfm)
		{
			this.modelRectTfm = modelRectTfm;

			this.Sync();
		}
		/// <summary>
		/// Offsets are set before the model, so the immediate Sync already uses them.
		/// </summary>
		public void SetModel(RectTransform modelRectTfm, Vector3 screenOffset, Vector2 screenSize)
		{
			this.screenOffset = screenOffset;
			this.screenSize = screenSize;
            this.SetModel(modelRectTfm);
		}
	
		protected override void Sync()
		{
			// Hide synchronized element when synchronization below (inclusive) is not possible
			if (this.modelRectTfm == null || this.modelRectTfm.IsShownInHierarchy() == false)
			{
				this.synchedRectTfm.Hide();
				return;
			}

			// Synch-ed with modelTfm
			this.synchedRectTfm.anchorMin = this.modelRectTfm.anchorMin;
			this.synchedRectTfm.anchorMax = this.modelRectTfm.anchorMax;
			this.synchedRectTfm.position = this.modelRectTfm.position;
			// Example: a model rect 200 by 50 with screenSize (20, 10) ends with a sizeDelta of
			// 220 by 60.
			this.synchedRectTfm.sizeDelta = new Vector2(this.modelRectTfm.rect.width, this.modelRectTfm.rect.height);
			this.synchedRectTfm.pivot = this.modelRectTfm.pivot;

			// Adjusted with screenOffset
			this.synchedRectTfm.position += this.screenOffset;
			this.synchedRectTfm.sizeDelta += this.screenSize;
		
			this.synchedRectTfm.Show();
		}
	}
}
