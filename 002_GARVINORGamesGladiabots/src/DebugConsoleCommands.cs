/*
 * Debug console commands registered with the command handler system: quitting, stepping graphics
 * quality, toggling debug mode, unlocking or resetting missions, and wiping player data, prefs or
 * stats. Every handler is static, and the static constructor registers the whole type once before
 * its first use. The component instance exists so a static handler can start the server-reset
 * coroutine.
 */
using GARVINOR.Plugins.Persistence;
using Opencoding.CommandHandlerSystem;

using System.Collections.Generic;
using UnityEngine;
using GARVINOR.Plugins.Application;
using GARVINOR.Plugins.Transform;

namespace GARVINOR.Games.Gladiabots
{
	public class DebugConsoleCommands : AdvancedMonoBehaviour
	{
        public static DebugConsoleCommands Instance { get; private set; }

        /// <summary>
        /// Address that receives the player-reset form post; being serialized, the inspector value
        /// replaces this default.
        /// </summary>
        [SerializeField]
        private string resetPlayerURL = "http://game-server.example/games/Gladiabots/ResetPlayer.php";

        static DebugConsoleCommands()
        {
            CommandHandlers.RegisterCommandHandlers(typeof(DebugConsoleCommands));
        }

        /// <summary>
        /// Stores the last constructed instance for ResetPlayerData, which needs a MonoBehaviour to
        /// run its coroutine; without one that call throws NullReferenceException.
        /// </summary>
        public DebugConsoleCommands() : base()
		{
            Instance = this;
        }

        [CommandHandler(Name = "Quit", Description = "Quits application.")]
        private static void Quit()
        {
            UnityEngine.Application.Quit();
        }

        [CommandHandler(Name = "GetQuality", Description = "Prints current quality level.")]
        private static void GetQuality()
        {
            int qualityLevel = QualitySettings.GetQualityLevel();
            string qualityName = QualitySettings.names[qualityLevel];
            Debug.LogFormat("Current quality level: {0} (#{1})", qualityName, qualityLevel);
        }
        
        [CommandHandler(Name = "IncreaseQuality", Description = "Increases quality level.")]
        private static void IncreaseQuality()
        {
            int qualityLevel = QualitySettings.GetQualityLevel();
            string qualityName = QualitySettings.names[qualityLevel];
            // Levels run from 0 to names.Length - 1; with six names the top level is 5, so
            // stepping past it is refused.
            if (qualityLevel >= QualitySettings.names.Length - 1)
            {
                Debug.LogErrorFormat("Already at max quality level: {0} (#{1})", qualityName, qualityLevel);
                return;
            }

            Debug.LogFormat("Previous quality level: {0} (#{1})", qualityName, qualityLevel);

            int newQualityLevel = qualityLevel + 1;
            // The true argument applies expensive changes such as anti-aliasing at once instead of
            // deferring them.
            QualitySettings.SetQualityLevel(newQualityLevel, true);

            string newQualityName = QualitySettings.names[newQualityLevel];
            Debug.LogFormat("New quality level: {0} (#{1})", newQualityName, newQualityLevel);
        }

        [CommandHandler(Name = "DecreaseQuality", Description = "Increases quality level.")]
        private static void DecreaseQuality()
        {
            int qualityLevel = QualitySettings.GetQualityLevel();
            string qualityName = QualitySettings.names[qualityLevel];
            // Level 0 is the floor, so lowering stops there.
            if (qualityLevel <= 0)
            {
                Debug.LogErrorFormat("Already at min quality level: {0} (#{1})", qualityName, qualityLevel);
                return;
            }

            Debug.LogFormat("Previous quality level: {0} (#{1})", qualityName, qualityLevel);
            
            int newQualityLevel = qualityLevel - 1;
            QualitySettings.SetQualityLevel(newQualityLevel, true);

            string newQualityName = QualitySettings.names[newQualityLevel];
            Debug.LogFormat("New quality level: {0} (#{1})", newQualityName, newQualityLevel);
        }

        [CommandHandler(Name = "Debug", Description = "Toggles debug mode.")]
        private static void ToggleDebugMode()
        {
            GladiabotsGame.Instance.ToggleDebugMode();
            Debug.LogFormat("Debug mode {0}", GladiabotsGame.Instance.DebugMode ? "activated" : "deactivated");
        }

        [CommandHandler(Name = "UnlockMissions", Description = "Unlocks all missions.")]
        private static void UnlockMissions()
        {
            // Missions come from the offline, tutorial and test stores alike.
            List<Mission> missions = new List<Mission>();
            missions.AddRange(OfflineGameMissionStorageManager.Instance.GetObjects());
            missions.AddRange(TutorialMissionStorageManager.Instance.GetObjects());
            missions.AddRange(TestMissionStorageManager.Instance.GetObjects());

            for (int i = 0; i < missions.Count; i++)
            {
                Mission mission = missions[i];
                // Unlocking is done by reporting a game over to each mission with true and three
                // zeros, not by setting stats directly.
                mission.OnGameOver(true, 0, 0, 0);
            }

            Debug.Log("Missions unlocked");
        }
        
        [CommandHandler(Name = "ResetMissions", Description = "Reset all missions.")]
        private static void ResetMissions()
        {
            List<Mission> missions = new List<Mission>();
            missions.AddRange(OfflineGameMissionStorageManager.Instance.GetObjects());
            missions.AddRange(TutorialMissionStorageManager.Instance.GetObjects());
            missions.AddRange(TestMissionStorageManager.Instance.GetObjects());

            for (int i = 0; i < missions.Count; i++)
            {
                Mission mission = missions[i];
                // Only each mission's victory-count stat is set to 0; other stats stay.
                GladiabotsPlayerStatManager.Instance.SetStat(mission.GetVictoryCountStatKey(), 0);
            }

            Debug.Log("Missions reset");
        }
        
		[CommandHandler(Name = "ResetPlayerData", Description = "Resets player data.")]
		private static void ResetPlayerData()
		{
			DebugConsoleCommands.Instance.StartCoroutine(DebugConsoleCommands.Instance.ResetPlayerDataCoroutine());
		}
		
		/// <summary>
		/// Player prefs are wiped only after the server request finishes without error, so a failed
		/// request leaves local data untouched.
		/// </summary>
		private System.Collections.IEnumerator ResetPlayerDataCoroutine()
		{
			string resetURL = resetPlayerURL;
			WWWForm form = new WWWForm();
			form.AddField("id", ApplicationTools.GetPlayerID());
			// Sends the player ID as the id field; a WWW built with a form makes a POST.
			WWW www = new WWW(resetURL, form);
			        
			// Yielding the WWW suspends the coroutine until the request completes.
			yield return www;
			// The error is read before Dispose releases the request.
			string error = www.error;
			www.Dispose();
			if (!string.IsNullOrEmpty(error))
			{
				Debug.LogErrorFormat("Player data reset failed: {0}", error);
				yield break;
			}
			
			PlayerPrefs.DeleteAll();
			Debug.Log("Player data reset, application needs to be restarted");
		}
		
		[CommandHandler(Name = "ResetPlayerPrefs", Description = "Resets player prefs.")]
		private static void ResetPlayerPrefs()
		{
			PlayerPrefs.DeleteAll();
			Debug.Log("Player prefs reset, application needs to be restarted");
		}
		
		[CommandHandler(Name = "ResetPlayerStats", Description = "Resets player's stats.\nWARNING: THIS OPERATION IS IRREVERSIBLE!\nUse the \"CONFIRM\" parameter to confirm reset.")]
		private static void ResetPlayerStats(string confirmationStr)
		{
			// The comparison is exact and case-sensitive: "confirm" or a padded string is
			// rejected.
			if (confirmationStr == "CONFIRM")
			{
				GladiabotsPlayerStatManager.Instance.DeleteAllObjects(true);
				Debug.Log("Player stats reset, application needs to be restarted");
			}
			else
			{
                Debug.LogError("Player stats reset not confirmed, please use the \"CONFIRM\" parameter to confirm reset!");
			}
		}
	}
}
