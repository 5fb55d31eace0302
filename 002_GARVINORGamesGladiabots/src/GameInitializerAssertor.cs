/*
 * Guard for scenes that need the boot sequence: in Awake, if there is no GameInitializer or it has
 * not finished, it logs an error and loads the boot scene.
 */
using GARVINOR.Plugins.Transform;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GARVINOR.Games.Gladiabots
{
    public class GameInitializerAssertor : AdvancedMonoBehaviour
    {
        // Config //////////////////////////////////////////////////////////////
        [SerializeField]
        private string bootSceneName = "Boot";

        // Lifecycle ///////////////////////////////////////////////////////////
        protected override void Awake()
        {
            base.Awake();
            // The == null check uses Unity's overloaded equality, so a destroyed initializer also
            // counts as missing.
            if(GameInitializer.Instance == null || !GameInitializer.Instance.IsInitialized)
            {
                Debug.LogError("Game should have been initialized by now!");
                SceneManager.LoadScene(bootSceneName);
            }
        }
    }
}
