/*
 * Abstract base that runs the subclass Sync on enable and in every LateUpdate, after Update
 * scripts have moved the model. The element it moves is synchedRectTfm, which falls back to this
 * object's own RectTransform when left unset.
 */
using UnityEngine;

namespace GARVINOR.Plugins.UI
{
	/// <summary>
	/// This class provides automatic UI size and position synchronisation between a UI element
	/// and a model reference point (UIRectTransformSync for a 2D UI model element, WorldRectTransformSync for a 3D asset).
	/// Also handles visibility syncrhonisation.
	/// </summary>
	public abstract class RectTransformSync : AdvancedUIMonoBehaviour
	{
		[HeavyDutyInspector.Button("Sync position", "Sync")]
		public bool _SyncButton;

		[SerializeField]
		protected RectTransform synchedRectTfm;
		// Visual offset from the position of the model RectTransform.
		[SerializeField]
		protected Vector3 screenOffset;
		// Visual size offset
		[SerializeField]
		protected Vector2 screenSize;

		/// <summary>
		/// Subclasses hide the element when the model is unavailable and show it otherwise, so
		/// visibility follows the model too.
		/// </summary>
		[ContextMenu("Sync")]
		protected abstract void Sync();

        private void Reset()
        {
			this.synchedRectTfm = this.RectTfm;
        }
    
		protected override void Awake()
        {
            base.Awake();

            if (this.synchedRectTfm == null)
			{
			    this.synchedRectTfm = this.RectTfm;
            }
        }

        private void LateUpdate()
		{
            this.Sync();
		}

		private void OnEnable()
		{
			this.Sync();
		}
	}
}
