/*
 * A toggle list of target types, with nothing beyond ToggleList.
 */
using GARVINOR.Plugins.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class AINodeTargetTypeUIList : ToggleList<AINodeTargetType>
	{
	}
}
