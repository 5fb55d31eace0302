/*
 * Tells a short tap from a long press on a UI element and drives the shared LongTouchIcon's fill
 * as the press goes on. OnPointerDown records the start time and pointer position. Update fills
 * the icon once the warmup has passed and fires OnLongTouch when the icon is full. OnPointerUp
 * picks the release event from the fill amount. Moving the pointer too far cancels the press by
 * emptying the fill.
 */
using UnityEngine.EventSystems;

namespace GARVINOR.Plugins.UI
{
	using UnityEngine;
	public class LongTouch : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public delegate void OnShortTouchHandler();
		public delegate void OnLongTouchHandler();
		public delegate void OnLongTouchAndUpHandler();

		public event OnShortTouchHandler OnShortTouch;
		public event OnLongTouchHandler OnLongTouch;
		public event OnLongTouchAndUpHandler OnLongTouchAndUp;

		[SerializeField]
		private float warmup = 0.1f;
		[SerializeField]
		private float duration = 0.5f;
		/// <summary>
		/// Pixel distance from the press position beyond which the press is abandoned.
		/// </summary>
		[SerializeField]
		private float maxScreenPosDelta = 10.0f;
		private bool isTouched;
		private float touchTime;
		private Vector3 touchStartScreenPos;

		public void OnPointerDown(PointerEventData eventData)
		{
			this.touchTime = Time.realtimeSinceStartup;
			this.touchStartScreenPos = Input.mousePosition;
			LongTouchIcon.Instance.RectTfm.position = (Vector3)eventData.position;
			this.isTouched = true;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
            if (eventData.dragging) return;

            // A full icon means a completed long press. An empty one means release before the
            // warmup or after a cancel, and either counts as a short touch. A partly filled icon
            // fires neither event.
            if (LongTouchIcon.Instance.Icon.fillAmount >= 1.0f)
			{
				if (this.OnLongTouchAndUp != null)
				{
					this.OnLongTouchAndUp();
				}
			}
			else if (LongTouchIcon.Instance.Icon.fillAmount <= 0.0f)
			{
				if (this.OnShortTouch != null)
				{
					this.OnShortTouch();
				}
			}

			this.StopLongTouch();
		}

		private void StopLongTouch()
		{
			LongTouchIcon.Instance.Icon.fillAmount = 0.0f;
			this.isTouched = false;
		}

		private void Update()
		{
			if (this.isTouched == false) return;

			// A completed long press is not cancelled by moving away before the release.
			if (LongTouchIcon.Instance.Icon.fillAmount < 1.0f && Vector3.Distance(this.touchStartScreenPos, Input.mousePosition) > this.maxScreenPosDelta)
			{
				this.StopLongTouch();
				return;
			}

			// Once full, the icon stays full until release, so OnLongTouch fires only once per
			// press.
			if (LongTouchIcon.Instance.Icon.fillAmount >= 1.0f) return;

			float dt = Time.realtimeSinceStartup - this.touchTime;

			if (dt > this.warmup)
			{
				// With warmup 0.1 and duration 0.5, holding for 0.35 seconds gives a fill of 0.5,
				// and holding for 0.6 seconds gives 1.
				LongTouchIcon.Instance.Icon.fillAmount = Mathf.Clamp((dt - this.warmup) / (this.duration), 0.0f, 1.0f); 

				if (LongTouchIcon.Instance.Icon.fillAmount >= 1.0f)
				{
					if (this.OnLongTouch != null)
					{
						this.OnLongTouch();
					}
				}
			}		
		}
	}
}
