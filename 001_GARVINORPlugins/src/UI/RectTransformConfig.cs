using System;
using UnityEngine;

namespace GARVINOR.Plugins.UI
{
	/// <summary>
	/// A RectTransform's placement (anchors, pivot, position and size), saved and applied as a whole.
	/// </summary>
	[Serializable]
	public class RectTransformConfig
	{
		public Vector2 AnchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 AnchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 Pivot = new Vector2(0.5f, 0.5f);
		public Vector2 AnchoredPosition;
		public Vector2 SizeDelta;
	}
}
