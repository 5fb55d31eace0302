/*
 * Shared title bar, reachable through the static Instance set in its constructor. SetTitle hides
 * the bar for null or empty text and otherwise shows it with that text.
 */
using GARVINOR.Plugins.String;
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class ScreenTitle : AdvancedUIMonoBehaviour
	{
		[SerializeField] private Text label;

        public static ScreenTitle Instance { get; private set; }

		public ScreenTitle()
		{
			Instance = this;
		}

		public void SetTitle(string title = null)
		{
			RectTfm.SetVisibility(!title.IsNullOrEmpty());

			if (!title.IsNullOrEmpty())
				label.text = title;
		}
	}
}
