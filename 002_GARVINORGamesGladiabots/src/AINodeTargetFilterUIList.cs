/*
 * Toggle list of AINodeTargetFilter values with nothing beyond its base.
 */
using GARVINOR.Plugins.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeTargetFilterUIList : ToggleList<AINodeTargetFilter>
    {
    }
}
