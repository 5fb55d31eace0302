/*
 * A toggle list of target selectors, with nothing beyond ToggleList.
 */
using GARVINOR.Plugins.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class AINodeTargetSelectorUIList : ToggleList<AINodeTargetSelector>
	{
	}
}
