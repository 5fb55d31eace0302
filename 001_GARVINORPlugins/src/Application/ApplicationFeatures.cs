/*
 * Instance wrappers around the static ApplicationTools calls for frame rate, scene reload and
 * quit, so a scene object can expose them.
 */
namespace GARVINOR.Plugins.Application
{
    using UnityEngine;

    public class ApplicationFeatures : MonoBehaviour
    {
        public void SetTargetFPS(int targetFPS)
        {
            ApplicationTools.SetTargetFPS(targetFPS);
        }

        public void ReloadLevel()
        {
            ApplicationTools.ReloadLevel();
        }

        public void Quit()
        {
            ApplicationTools.Quit();
        }
    }
}
