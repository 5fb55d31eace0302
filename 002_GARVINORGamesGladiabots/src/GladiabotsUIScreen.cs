/*
 * Base for the game's screens. Before showing, it toggles the shared background by needBackground
 * and sets the shared title to this screen's title, which hides the title when that is empty.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class GladiabotsUIScreen : UIScreen
	{
		[SerializeField] private RectTransform helpOverlay;
		[SerializeField] private string title;
		[SerializeField] private bool needBackground = true;

		protected override void PreShow()
		{
			base.PreShow();

			ScreenBackground.Instance.SetVisibility(needBackground);
			ScreenTitle.Instance.SetTitle(title);
		}
	}
}
