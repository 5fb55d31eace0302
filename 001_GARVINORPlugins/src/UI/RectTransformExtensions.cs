/*
 * Visibility and layout helpers on RectTransform. The shown state lives on the object itself, in a
 * CanvasGroup: a hidden element is transparent and lets clicks through, but stays active, so its
 * scripts keep running. updateIgnoreLayout also takes a hidden element out of its layout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
	public static class RectTransformExtensions
	{
		public static void Show(this RectTransform rectTfm, bool updateIgnoreLayout = false, bool ignoreAnimation = false)
		{
			rectTfm.SetShownState(true, updateIgnoreLayout);
		}

		public static void Hide(this RectTransform rectTfm, bool updateIgnoreLayout = false, bool ignoreAnimation = false)
		{
			rectTfm.SetShownState(false, updateIgnoreLayout);
		}

		private static void SetShownState(this RectTransform rectTfm, bool visible, bool updateIgnoreLayout)
		{
			// A missing CanvasGroup counts as shown (see IsShown), so showing needs nothing; only
			// hiding adds a group.
			CanvasGroup group = rectTfm.GetComponent<CanvasGroup>();
			if (group == null)
			{
				if (visible) return;
				group = rectTfm.gameObject.AddComponent<CanvasGroup>();
			}
			// alpha, interactable and blocksRaycasts all follow visible, so a hidden element is
			// both invisible and unclickable.
			group.alpha = visible ? 1f : 0f;
			group.interactable = visible;
			group.blocksRaycasts = visible;

			// The layout is only touched when asked and when a LayoutElement is present; hidden
			// sets ignoreLayout true.
			if (updateIgnoreLayout)
			{
				LayoutElement layoutElement = rectTfm.GetComponent<LayoutElement>();
				if (layoutElement != null)
				{
					layoutElement.ignoreLayout = !visible;
				}
			}
		}

		public static void SetVisibility(this RectTransform rectTfm, bool visible, bool updateIgnoreLayout = false)
		{
			if (visible) rectTfm.Show(updateIgnoreLayout);
			else rectTfm.Hide(updateIgnoreLayout);
		}

		public static void ToggleVisibility(this RectTransform rectTfm)
		{
			// An element with no CanvasGroup reads as shown, so its first toggle hides it and adds
			// the group.
			rectTfm.SetVisibility(!rectTfm.IsShown());
		}

		public static bool IsShown(this RectTransform rectTfm)
		{
			CanvasGroup group = rectTfm.GetComponent<CanvasGroup>();
			// Any alpha above 0 counts as shown, so 0.3 is shown.
			return group == null || group.alpha > 0f;
		}

		/// <summary>Shown, active, and under no hidden parent.</summary>
		public static bool IsShownInHierarchy(this RectTransform rectTfm)
		{
			if (!rectTfm.gameObject.activeInHierarchy) return false;
			// Walks from the element itself up to the root; a CanvasGroup at alpha 0 or below on
			// any of them hides it.
			for (UnityEngine.Transform tfm = rectTfm; tfm != null; tfm = tfm.parent)
			{
				CanvasGroup group = tfm.GetComponent<CanvasGroup>();
				if (group != null && group.alpha <= 0f) return false;
			}
			return true;
		}

		public static void SetParentAndReset(this RectTransform rectTfm, UnityEngine.Transform parent)
		{
			// The local position, rotation and scale are reset after parenting, so the element
			// sits at the parent's origin with no leftover offset.
			rectTfm.SetParent(parent, false);
			rectTfm.localPosition = Vector3.zero;
			rectTfm.localRotation = Quaternion.identity;
			rectTfm.localScale = Vector3.one;
		}

		public static Canvas GetParentCanvas(this RectTransform rectTfm)
		{
			// GetComponentInParent starts at the object itself, so a Canvas on it is returned
			// first.
			return rectTfm.GetComponentInParent<Canvas>();
		}

		public static RectTransformConfig GetConfig(this RectTransform rectTfm)
		{
			return new RectTransformConfig
			{
				AnchorMin = rectTfm.anchorMin,
				AnchorMax = rectTfm.anchorMax,
				Pivot = rectTfm.pivot,
				AnchoredPosition = rectTfm.anchoredPosition,
				SizeDelta = rectTfm.sizeDelta,
			};
		}

		public static void SetConfig(this RectTransform rectTfm, RectTransformConfig config)
		{
			rectTfm.anchorMin = config.AnchorMin;
			rectTfm.anchorMax = config.AnchorMax;
			rectTfm.pivot = config.Pivot;
			// anchoredPosition and sizeDelta are measured from the anchors and pivot, so they are
			// set after those.
			rectTfm.anchoredPosition = config.AnchoredPosition;
			rectTfm.sizeDelta = config.SizeDelta;
		}

		/// <summary>The colour of rgb with the alpha of alphaFrom.</summary>
		public static Color MixRGBAndA(this Color rgb, Color alphaFrom)
		{
			// E.g. red (1, 0, 0, 1) with alpha from (0, 0, 0, 0.5) gives (1, 0, 0, 0.5).
			return new Color(rgb.r, rgb.g, rgb.b, alphaFrom.a);
		}
	}
}
