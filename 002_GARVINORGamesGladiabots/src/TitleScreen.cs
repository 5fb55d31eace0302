/*
 * Title screen with no behaviour beyond the shared screen base.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public class TitleScreen : GladiabotsUIScreen
	{

	}
}
