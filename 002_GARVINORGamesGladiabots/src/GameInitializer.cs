/*
 * Boot sequence run as a coroutine from Start. It initialises crash reporting and picks a frame
 * rate for mobile or other platforms. It then asks the AI and stat managers to load and waits each
 * frame until both report their player data pull complete. On a first launch (launch count below
 * 1), the player's blueprints and AIs are replaced with copies of the defaults. Finally it
 * increments the launch count, records version and device stats, sets IsInitialized and starts
 * loading the game scene.
 */
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.Transform;
using System.Collections;
using UnityEngine;
using UnityEngine.CrashLog;
using UnityEngine.SceneManagement;

namespace GARVINOR.Games.Gladiabots
{
    public class GameInitializer : AdvancedMonoBehaviour
    {
        // Instance ////////////////////////////////////////////////////////////
        public static GameInitializer Instance { get; private set; }
        public GameInitializer() { Instance = this; }

        // UI //////////////////////////////////////////////////////////////////
        public bool IsInitialized { get; private set; }

        // Config //////////////////////////////////////////////////////////////
        [SerializeField]
        private int defaultTargetFrameRate;
        [SerializeField]
        private int modileTargetFrameRate;
        [SerializeField]
        private string gameSceneName = "Game";

        // Lifecycle ///////////////////////////////////////////////////////////
        private IEnumerator Start()
        {
            // Init native plugins
            CrashReporting.Init("YOUR_CRASH_REPORTING_APP_ID", "0.1", SystemInfo.deviceUniqueIdentifier);
            Debug.LogFormat("SystemInfo.deviceUniqueIdentifier={0}", SystemInfo.deviceUniqueIdentifier);

            // Set platform specific values
            Debug.Log("Setting target frame rate");
            // Mobile platforms use modileTargetFrameRate; every other platform uses
            // defaultTargetFrameRate.
            Application.targetFrameRate = Application.isMobilePlatform ? modileTargetFrameRate : defaultTargetFrameRate;

            // Fetch data from the web
            Debug.Log("Syncing player data from the web");
            PlayerAIStorageManager.Instance.AssertObjectsAreLoaded();
            GladiabotsPlayerStatManager.Instance.AssertObjectsAreLoaded();
            // Polls once per frame; if either pull never completes, the coroutine stays here and
            // the game scene is never loaded.
            while(
                !PlayerAIStorageManager.Instance.IsPlayerDataPullRequestComplete ||
                !GladiabotsPlayerStatManager.Instance.IsPlayerDataPullRequestComplete)
            {
                yield return null;
            }
            Debug.Log("Player data synched");

            // Not initialized yet
            int launchCount = GladiabotsPlayerStatManager.Instance.GetStatInt(GladiabotsPlayerStatManager.GameLaunchCount);
            // The check runs before the launch count is incremented below, so once that increment
            // is stored, later launches skip this block.
            if(launchCount < 1)
            {
                Debug.Log("Initializing player data");

                // Replace all objects in blueprints
                PlayerBlueprintStorageManager.Instance.DeleteAllObjects(false);
                // The copy runs after the delete, so the player ends up with the default objects
                // and not a mix of old and default ones.
                DefaultPlayerBlueprintStorageManager.Instance.CopyObjectsTo(PlayerBlueprintStorageManager.Instance);

                // Replace all objects in AIs
                PlayerAIStorageManager.Instance.DeleteAllObjects(false);
                DefaultPlayerAIStorageManager.Instance.CopyObjectsTo(PlayerAIStorageManager.Instance);
            }

            // Update general stats
            GladiabotsPlayerStatManager.Instance.IncrementStat(GladiabotsPlayerStatManager.GameLaunchCount);

            // Update session stats
            GladiabotsPlayerStatManager.Instance.SetStat(GladiabotsPlayerStatManager.GameVersion, "Alpha 2");
            GladiabotsPlayerStatManager.Instance.SetStat(GladiabotsPlayerStatManager.DeviceModel, SystemInfo.deviceModel);
            // Stored as width x height @ refresh rate and window mode; e.g. 1920, 1080, 60 and
            // full screen give "1920x1080@60fps (Fullscreen)".
            GladiabotsPlayerStatManager.Instance.SetStat(GladiabotsPlayerStatManager.DeviceResolution, string.Format("{0}x{1}@{2}fps ({3})", Screen.currentResolution.width, Screen.currentResolution.height, Screen.currentResolution.refreshRate, Screen.fullScreen ? "Fullscreen" : "Windowed"));
            GladiabotsPlayerStatManager.Instance.SetStat(GladiabotsPlayerStatManager.DeviceOS, SystemInfo.operatingSystem);

            // Load the actual game scene
            Debug.Log("Initialization complete, load game scene...");
            // IsInitialized is set before the load is requested, because GameInitializerAssertor
            // checks this flag in the loaded scenes.
            IsInitialized = true;
            SceneManager.LoadSceneAsync(gameSceneName);
        }
    }
}
