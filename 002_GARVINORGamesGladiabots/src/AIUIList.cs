/*
 * A toggle list of AIs, with nothing beyond ToggleList.
 */
using GARVINOR.Plugins.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class AIUIList : ToggleList<AI>
	{
	}
}
