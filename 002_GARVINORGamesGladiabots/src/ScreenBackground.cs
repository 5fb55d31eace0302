/*
 * Shared background. Its constructor stores the newest instance in the static Instance, which
 * screens use to show or hide it.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class ScreenBackground : AdvancedUIMonoBehaviour
    {
        public static ScreenBackground Instance { get; private set; }

        public ScreenBackground()
        {
            Instance = this;
        }
    }
}
