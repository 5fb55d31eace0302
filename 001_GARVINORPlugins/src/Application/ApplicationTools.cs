/*
 * Static helpers over Unity's Application, SceneManager and SystemInfo: set the target frame rate,
 * reload the current scene, quit, and read the device identifier.
 */
namespace GARVINOR.Plugins.Application
{
    using UnityEngine;

    public class ApplicationTools : MonoBehaviour
    {
        public static void SetTargetFPS(int targetFPS)
        {
            UnityEngine.Application.targetFrameRate = targetFPS;
        }

        public static void ReloadLevel()
        {
            // Reloads by the active scene's build index in single mode, so any additively loaded
            // scenes are unloaded as well.
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }

        public static void Quit()
        {
            UnityEngine.Application.Quit();
        }

        public static string GetPlayerID()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }
}
