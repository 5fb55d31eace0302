/*
 * Pins the synchronised element to the screen projection of a 3D transform plus a world offset,
 * centring its anchors and pivot and adding a screen offset. The element is hidden while the model
 * is missing or its own active flag is off; the active flags of its parents are not checked.
 */

using GARVINOR.Plugins.Transform;

namespace GARVINOR.Plugins.UI
{
	using UnityEngine;
	public class WorldRectTransformSync : RectTransformSync
	{
		// 3D asset reference point
		[SerializeField]
		private UnityEngine.Transform modelTfm;
		// World space offset from modelTfm
		[SerializeField]
		private Vector3 worldOffset;
		[SerializeField]
		private Camera referenceCamera;

		public void SetModel(UnityEngine.Transform modelTfm)
		{
			this.modelTfm = modelTfm;

			this.Sync();
		}
		public void SetModel(UnityEngine.Transform modelTfm, Vector3 worldOffset, Vector3 screenOffset, Vector2 screenSize)
		{
			this.worldOffset = worldOffset;
			this.screenOffset = screenOffset;
			this.screenSize = screenSize;
            this.SetModel(modelTfm);
		}

		protected override void Sync()
		{
            // Hide synchronized element when synchronization below (inclusive) is not possible
            if (this.modelTfm == null || this.modelTfm.gameObject.activeSelf == false)
			{
				this.synchedRectTfm.Hide();
				return;
			}

			if (this.referenceCamera == null)
			{
				// Falls back to the main camera once and keeps it for later syncs.
				this.referenceCamera = Camera.main;
			}

			// Center the RectTransform
			this.synchedRectTfm.anchorMin = 0.5f * Vector2.one;
			this.synchedRectTfm.anchorMax = 0.5f * Vector2.one;
			this.synchedRectTfm.pivot = 0.5f * Vector2.one;

			// Synch-ed with modelTfm
			this.synchedRectTfm.position = this.referenceCamera.WorldToScreenPoint(this.modelTfm.position + this.worldOffset);
			this.synchedRectTfm.position += this.screenOffset;
			// A zero screenSize leaves the current size untouched; any non-zero value replaces the
			// size outright rather than being added to it.
			if (this.screenSize.sqrMagnitude > 0.0f)
			{
				this.synchedRectTfm.sizeDelta = this.screenSize;
			}

			this.synchedRectTfm.Show();
		}
	}
}
