/*
 * Base for pop-up panels. On show it also shows an optional overlay and can move the panel to a
 * fixed anchored position. On hide it hides the overlay and puts the panel back at the local
 * position recorded in Awake. Each completed show sends a Panel analytics event with the panel's
 * scene path when an analytics manager exists.
 */
using System.Collections.Generic;

using UnityEngine;

using GARVINOR.Plugins.Analytics;
using GARVINOR.Plugins.Transform;

namespace GARVINOR.Plugins.UI
{
	public class UIPanel : AdvancedUIMonoBehaviour
	{
		[SerializeField]
		protected bool overridePositionOnShow = true;
		[SerializeField]
		protected Vector3 showPosition;
        [SerializeField]
        protected RectTransform overlay;
    
        private Vector3 initLocalPosition;

        protected override void Awake()
		{
			base.Awake();

			this.initLocalPosition = this.RectTfm.localPosition;
		}
	
		protected override void DoShow()
		{
			if (this.overlay != null)
			{
				this.overlay.Show();
			}

			base.DoShow();

			if (this.overridePositionOnShow)
			{
				// showPosition is a Vector3, but anchoredPosition keeps only its x and y.
				this.RectTfm.anchoredPosition = this.showPosition;
			}
		}
	
		protected override void PostShow()
		{
			base.PostShow();

			if (AnalyticsManager.Instance != null)
			{
				AnalyticsManager.Instance.CustomEvent(
					"Panel",
					new Dictionary<string, object>()
					{
						{ "ScenePath", this.RectTfm.GetScenePath() },
					}
				);
			}
		}
	
		protected override void DoHide()
		{
			if (this.overlay != null)
			{
				this.overlay.Hide();
			}

			base.DoHide();

			if (this.overridePositionOnShow)
			{
				this.RectTfm.localPosition = this.initLocalPosition;
			}
		}
	}
}
