/*
 * Copies this element's scaled size, plus a margin, to another RectTransform every frame. It can
 * also set that object's LayoutElement preferred height, and a minimum size applies to both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
	public class SizePropagator : AdvancedUIMonoBehaviour
	{
		[HeavyDutyInspector.Button("Propagate size", "PropagateSize")]
		public bool _PropagateSizeButton;

		[SerializeField]
		private RectTransform propagationRectTfm;
		[SerializeField]
		private Vector2 margin;
		[SerializeField]
		private Vector2 minSize;
		[SerializeField]
		private bool sizeDelta = true;
		[SerializeField]
		private bool layoutHeight = true;
	
		private LayoutElement layoutElement;
	
		protected override void Awake()
		{
			base.Awake();
		
			// Looked up only once, so propagationRectTfm must be assigned before Awake, and a
			// LayoutElement added later is not seen.
			this.layoutElement = this.propagationRectTfm.GetComponent<LayoutElement>();
		}

		private void Update()
		{
			this.PropagateSize();
		}

		[ContextMenu("PropagateSize")]
		private void PropagateSize()
		{
			if (this.sizeDelta)
			{
				// Example: size (100, 40), scale (2, 1) and margin (10, 10) give (210, 50); with
				// minSize (0, 60), x stays 210 because a zero minimum is ignored, and y rises to
				// 60.
				Vector2 newSize = new Vector2(this.RectTfm.sizeDelta.x * this.RectTfm.localScale.x, this.RectTfm.sizeDelta.y * this.RectTfm.localScale.y) + this.margin;
				if (this.minSize.x > 0.0f && newSize.x < this.minSize.x)
				{
					newSize.x = this.minSize.x;
				}
				if (this.minSize.y > 0.0f && newSize.y < this.minSize.y)
				{
					newSize.y = this.minSize.y;
				}
			
				if (this.propagationRectTfm.sizeDelta != newSize)
				{
					this.propagationRectTfm.sizeDelta = newSize;
				}
			}

			if (this.layoutHeight && this.layoutElement != null)
			{
				// The preferred height uses the unscaled height with no margin, clamped only by
				// minSize.y.
				float newHeight = this.RectTfm.sizeDelta.y;
				if (this.minSize.y > 0.0f && newHeight < this.minSize.y)
				{
					newHeight = this.minSize.y;
				}
				if (this.layoutElement.preferredHeight != newHeight)
				{
					this.layoutElement.preferredHeight = newHeight;
				}
			}
		}
	}
}
