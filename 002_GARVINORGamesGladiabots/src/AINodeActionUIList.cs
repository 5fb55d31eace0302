/*
 * Toggle list of AINodeAction values, with nothing beyond its base.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeActionUIList : ToggleList<AINodeAction>
    {
    }
}
