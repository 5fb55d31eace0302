/*
 * Sends named custom events to Unity Analytics through one global AnalyticsManager instance, and
 * turns the returned AnalyticsResult into a plain success flag.
 */
namespace GARVINOR.Plugins.Analytics
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Analytics;

    public class AnalyticsManager : MonoBehaviour
    {
        public static AnalyticsManager Instance { get; private set; }

        public AnalyticsManager() // uninstantiated version : "new AnalyticsManager();" instead of "AddComponent<AnalyticsManager>();"
        {
            Instance = this;
        }

        public bool CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            AnalyticsResult analyticsResult = AnalyticsResult.AnalyticsDisabled;
            analyticsResult = Analytics.CustomEvent(customEventName, eventData);
            // Any result other than Ok is logged with its enum name and becomes false, so callers
            // learn of a failure only through the return value, never through an exception.
            if (analyticsResult != AnalyticsResult.Ok)
            {
                Debug.LogWarningFormat("Analytics custom event '{0}' > Error: {1}", customEventName, analyticsResult.ToString());
                return false;
            }
            return true;
        }
    }
}
