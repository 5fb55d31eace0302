/*
 * Toggle list of AINodeCondition values, with nothing beyond its base.
 */
using GARVINOR.Plugins.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeConditionUIList : ToggleList<AINodeCondition>
    {
    }
}
