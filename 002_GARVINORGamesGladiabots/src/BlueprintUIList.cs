/*
 * A toggle list of blueprints, with nothing beyond ToggleList.
 */
using GARVINOR.Plugins.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class BlueprintUIList : ToggleList<Blueprint>
	{
	}
}
