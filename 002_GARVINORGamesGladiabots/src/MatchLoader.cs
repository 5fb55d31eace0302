/*
 * Builds the records that set up an offline Gladiabots game and tracks each mission's progress. A
 * Match is built from a Mission. The mission's map ID, victory condition, timeout, AI names and
 * bot-config names are resolved through storage managers and the game singleton into concrete
 * objects for the player and the CPU. Progress is not stored on the mission itself. It lives as
 * integer stats keyed by mission ID in the player stat manager: launch, victory and defeat calls
 * write those counters, and the completion, launch and unlock checks read them back. Unlock and
 * next-mission lookup follow the order of missions in the owning storage manager, and TutorialStep
 * holds inspector-only configuration for one tutorial step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARVINOR;
using GARVINOR.Plugins;
using GARVINOR.Plugins.Analytics;
using GARVINOR.Plugins.Application;
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.String;
using GARVINOR.Plugins.UI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    [Serializable]
    public class Match : StorableObject
    {
        [JsonProperty]
        public Map Map;
        [JsonProperty]
        public GladiabotsGame.VictoryCondition VictoryCondition;
        [JsonProperty]
        public long Timeout;
        [JsonProperty]
        public string Player1ID;
        [JsonProperty]
        public string Player2ID;
        [JsonProperty]
        public string Player1Name;
        [JsonProperty]
        public string Player2Name;
        [JsonProperty]
        public AI Player1AI;
        [JsonProperty]
        public AI Player2AI;
        [JsonProperty]
        public BotConfig Player1BotConfig;
        [JsonProperty]
        public BotConfig Player2BotConfig;

        public Match() {}

        public Match(string matchName) : base(matchName) { }

        /// <summary>
        /// Player 1 starts on the first stored player AI, and the CPU gets the mission's named CPU
        /// AI or the first CPU AI. Tutorial missions may redirect or overwrite player 1's AI. The
        /// first-launch test reads the launch counter, so this constructor must run before OnLaunch
        /// for that test to see a first launch.
        /// </summary>
        public Match(Mission mission, bool canChangeAI = true, bool keepSameAI = false)
        {
            Debug.LogFormat("Creating match mission={0} canChangeAI={1} keepSameAI={2}", mission.Name, canChangeAI, keepSameAI);
            Name = mission.Name;
            Map = MapStorageManager.Instance.GetMap(mission.MapID);
            VictoryCondition = mission.VictoryCondition;
            Timeout = mission.Timeout;
            Player1ID = ApplicationTools.GetPlayerID();
            Player2ID = null;
            Player1Name = "Player";
            Player2Name = "CPU";
            // Always replace first AI
            Player1AI = PlayerAIStorageManager.Instance.GetObjects()[0];

            // Override first AI if tutorial mission
            if(!mission.PlayerTutorialAIName.IsNullOrEmpty())
            {
                // Tutorial handling only happens on a first launch of a mission flagged
                // SetPlayerAIOnFirstLaunch, or once the mission has at least one victory. For
                // example, with the flag set, a launch count of 0 enters this branch. A launch
                // count of 2 with no victories skips it, and the player's own AI is kept.
                if ((mission.SetPlayerAIOnFirstLaunch && !mission.HasAlreadyBeenLaunched()) || mission.IsComplete())
                {
                    // Make sure we have tutorial ai in the Player storage manager
                    if (mission.IsComplete())
                    {
                        // Once the mission is complete, player 1 switches to the first AI in the
                        // tutorial store, creating one named "Tutorial" if that store is empty.
                        // The copy below then lands on that AI rather than on the player's first
                        // AI.
                        Debug.LogFormat("Tutorial: Using tutorial AI");

                        // If not, set the tutorial ai
                        if (TutorialPlayerAIStorageManager.Instance.GetObjects().Count < 1)
                            TutorialPlayerAIStorageManager.Instance.AddObject(new AI("Tutorial"), autosave: true);

                        Player1AI = TutorialPlayerAIStorageManager.Instance.GetObjects()[0];
                    }

                    if (canChangeAI)
                    {
                        // Set it on first launch or when mission is complete (failed and replayed)
                        if ((mission.SetPlayerAIOnFirstLaunch && !mission.HasAlreadyBeenLaunched()) || mission.IsComplete())
                        {
                            Debug.LogFormat("Tutorial: Reseting AI to '{0}'", mission.PlayerTutorialAIName);

                            // Load and override the first ai with the tutorial one
                            var tutorialAI = DefaultTutorialPlayerAIStorageManager.Instance.GetObject(mission.PlayerTutorialAIName);
                            // Player1AI's data is overwritten with the default tutorial AI named
                            // by the mission. On a first launch this is the player's first stored
                            // AI; after completion it is the tutorial-store AI.
                            Player1AI.CopyData(tutorialAI);
                        }
                    }
                }
           }

            // Make sure we have used the correct CPU AI
            if (!mission.CPUAIName.IsNullOrEmpty())
                Player2AI = CPUAIStorageManager.Instance.GetObject(mission.CPUAIName);
            else
                Player2AI = CPUAIStorageManager.Instance.GetObjects()[0];

            // Store the bot configs
            Player1BotConfig = GladiabotsGame.Instance.GetBotConfig(mission.PlayerBotConfigName);
            // Both bot configs are looked up by name on the game singleton.
            Player2BotConfig = GladiabotsGame.Instance.GetBotConfig(mission.CPUBotConfigName);
        }
    }

    /// <summary>
    /// A mission definition whose fields are serialized with Json.NET. Its progress is derived from
    /// player stats keyed by ID.
    /// </summary>
    [Serializable]
    public class Mission : StorableObject
    {
        [JsonProperty]
        public int ID;

        [JsonProperty]
        public int MapID;
        [JsonProperty]
        public GladiabotsGame.VictoryCondition VictoryCondition;
        [JsonProperty]
        public long Timeout;


        /// <summary>
        /// If set, player AI will be set to the tutorial ai one at mission load
        /// </summary>
        [JsonProperty]
        public string PlayerTutorialAIName;

        [JsonProperty]
        public bool SetPlayerAIOnFirstLaunch;

        // AI used by the CPU
        [JsonProperty]
        public string CPUAIName;

        // Config used by the player
        [JsonProperty]
        public string PlayerBotConfigName;

        // Config used by the CPU
        [JsonProperty]
        public string CPUBotConfigName;

        [JsonProperty]
        public string IntroductionOverride;

        public Mission() {}

        public Mission(string missionName) : base(missionName) { }

        /// <summary>
        /// Copies the base data and then every mission field. The explicit cast throws
        /// InvalidCastException when given a StorableObject that is not a Mission.
        /// </summary>
        public override void CopyData(StorableObject originalObject)
        {
            base.CopyData(originalObject);
            Mission originalMission = (Mission) originalObject;
            ID = originalMission.ID;
            MapID = originalMission.MapID;
            VictoryCondition = originalMission.VictoryCondition;
            PlayerTutorialAIName = originalMission.PlayerTutorialAIName;
            SetPlayerAIOnFirstLaunch = originalMission.SetPlayerAIOnFirstLaunch;
            CPUAIName = originalMission.CPUAIName;
            PlayerBotConfigName = originalMission.PlayerBotConfigName;
            CPUBotConfigName = originalMission.CPUBotConfigName;
            Timeout = originalMission.Timeout;
            IntroductionOverride = originalMission.IntroductionOverride;
        }

        /// <summary>
        /// Stat keys embed the mission ID; for example, ID 3 gives "#3MissionLaunchCount".
        /// </summary>
        private string GetLaunchCountStatKey()
        {
            return String.Format("#{0}MissionLaunchCount", ID);
        }

        public string GetVictoryCountStatKey()
        {
            return String.Format("#{0}MissionVictoryCount", ID);
        }

        private string GetDefeatCountStatKey()
        {
            return String.Format("#{0}MissionDefeatCount", ID);
        }

        public int GetLaunchCount()
        {
            // A missing stat reads as 0.
            return GladiabotsPlayerStatManager.Instance.GetStatInt(GetLaunchCountStatKey(), 0);
        }

        /// <summary>
        /// Bumps the per-mission and total launch counters and sends an analytics event. From the
        /// first call on, HasAlreadyBeenLaunched returns true.
        /// </summary>
        public void OnLaunch()
        {
            GladiabotsPlayerStatManager.Instance.IncrementStat(GetLaunchCountStatKey(), 1);
            GladiabotsPlayerStatManager.Instance.IncrementStat("TotalMissionLaunchCount", 1);
            AnalyticsManager.Instance.CustomEvent("MissionLaunch", new Dictionary<string, object> { { "ID", ID } });
        }

        /// <summary>
        /// Increments exactly one of the victory or defeat counters and reports the outcome with
        /// the time and both scores.
        /// </summary>
        public void OnGameOver(bool victory, long time, int playerScore, int cpuScore)
        {
            if(victory)
                GladiabotsPlayerStatManager.Instance.IncrementStat(GetVictoryCountStatKey(), 1);
            else
                GladiabotsPlayerStatManager.Instance.IncrementStat(GetDefeatCountStatKey(), 1);
            AnalyticsManager.Instance.CustomEvent(
                victory ? "MissionSuccess" : "MissionFailure",
                new Dictionary<string, object>
                {
                    { "ID", ID },
                    { "Time", time },
                    { "PlayerScore", playerScore },
                    { "CPUScore", cpuScore },
                }
            );
        }

        /// <summary>
        /// Counts a defeat without any analytics event. Calling it after a losing OnGameOver would
        /// count that defeat twice.
        /// </summary>
        public void OnDefeat()
        {
            GladiabotsPlayerStatManager.Instance.IncrementStat(GetDefeatCountStatKey(), 1);
        }

        /// <summary>
        /// A mission is complete after at least one recorded victory.
        /// </summary>
        public bool IsComplete()
        {
            return GladiabotsPlayerStatManager.Instance.GetStatInt(GetVictoryCountStatKey(), 0) > 0;
        }

        public bool HasAlreadyBeenLaunched()
        {
            return GladiabotsPlayerStatManager.Instance.GetStatInt(GetLaunchCountStatKey(), 0) > 0;
        }

        /// <summary>
        /// A mission is unlocked when it is complete, when it belongs to the test store, when it is
        /// first in its store, or when the mission just before it is complete. For example, with
        /// IDs [1,2,3], mission 3 sits at index 2 and unlocks once mission 2 has a victory. An ID
        /// not found in the list leaves the index at 0 and counts as unlocked.
        /// </summary>
        public bool IsUnlocked()
        {
            if (IsComplete())
                return true;
            // Test missions are always unlocked
            if(StorageManager is TestMissionStorageManager)
                return true;
            // Check if previous mission is complete, then the current mission is unlocked
            var missionList = StorageManager.GetObjects_Generic() as List<Mission>;
            var missionIndex = 0;
            for(int i=0; i<missionList.Count; i++)
            {
                var mission = missionList[i];
                if(mission.ID == ID)
                {
                    missionIndex = i;
                    break;
                }
            }
            // If First mission, then it is unlocked
            if(missionIndex == 0)
                return true;
            return missionList[missionIndex-1].IsComplete();
        }

        /// <summary>
        /// Returns the entry after this one in the store's order, or null for the last mission. If
        /// IndexOf cannot find this mission it returns -1, so the first mission is returned.
        /// </summary>
        public Mission GetNextMission()
        {
            var missionList = StorageManager.GetObjects_Generic() as List<Mission>;
            var missionIndex = missionList.IndexOf(this);
            // If not the last mission, then return the next
            if (missionIndex + 1 < missionList.Count)
                return missionList[missionIndex + 1];
            return null;
        }

        /// <summary>
        /// Tutorial status comes from which storage manager owns the mission, not from any mission
        /// field.
        /// </summary>
        public bool IsTutorialMission()
        {
            return StorageManager is TutorialMissionStorageManager;
        }
    }

    public abstract class MissionStorageManager : ScriptableObjectFieldDataStorageManager<Mission>
    {
        protected MissionStorageManager() { }

        /// <summary>
        /// Linear search returning the first mission whose ID matches, or null if none does.
        /// </summary>
        public Mission GetMission(int missionID)
        {
            var missions = GetObjects();
            for (int i = 0; i < missions.Count; i++)
            {
                var mission = missions[i];
                if (mission.ID == missionID)
                    return mission;
            }
            return null;
        }

        /// <summary>
        /// Editor context-menu action. It sets every MapID to the mission's ID, overwriting any
        /// existing value, and fills empty CPU AI and bot-config names with defaults.
        /// </summary>
        [ContextMenu("Fix missions")]
        void FixMissions()
        {
            var missions = GetObjects();
            for (int i = 0; i < missions.Count; i++)
            {
                var mission = missions[i];
                mission.MapID = mission.ID;
                if(mission.CPUAIName.IsNullOrEmpty())
                    mission.CPUAIName = "Game";
                if(mission.PlayerBotConfigName.IsNullOrEmpty())
                    mission.PlayerBotConfigName = "Player";
                if(mission.CPUBotConfigName.IsNullOrEmpty())
                    mission.CPUBotConfigName = "CPU";
            }
        }
    }

    /// <summary>
    /// Inspector data for one tutorial step: objects to show or hide, components, colliders and
    /// buttons to toggle, highlight targets and offsets, and the buttons, toggles or timeout that
    /// end the step. No logic runs in this type.
    /// </summary>
    [Serializable]
    public class TutorialStep
    {
        public string Name;
        public UnityEngine.Events.UnityEvent StartCallback;
        [TextArea(1,3)]
        [HideInInspector]
        public string Instructions;
        [HideInInspector]
        public RectTransformConfig InstructionsPanelConfig;
        [HideInInspector]
        public bool DisplayOverlay;
        [HideInInspector]
        public bool ShowNextButton;
        public RectTransform[] ShownRectTfm;
        public RectTransform[] HiddenRectTfm;
        public MonoBehaviour[] EnabledComponents;
        public MonoBehaviour[] DisabledComponents;
        public Collider[] EnabledColliders;
        public Collider[] DisabledColliders;
        public Selectable[] EnabledButtons;
        public Selectable[] DisabledButtons;
        /// <summary>
        /// FormerlySerializedAs lets Unity keep values saved under the previous field name.
        /// </summary>
        [FormerlySerializedAs("HighlightRectTfms")]
        public RectTransform[] UIHighlights;
        [FormerlySerializedAs("HighlightTfms")]
        public Transform[] WorldHighlights;
        public Vector2 HighlightSizeDelta;
        public Vector2 HighlightScreenOffset;
        public Vector3 HighlightWorldOffset;
        public float Timeout;
        public bool AutoNextStep;
        /// <summary>
        /// Defaults to true for newly created steps.
        /// </summary>
        public bool HighlightWait = true;
        public Button TriggerButton;
        public Toggle TriggerToggle;
        [FormerlySerializedAs("TriggerRectTransform")]
        public RectTransform TriggerDisplay;
        public RectTransform TriggerHide;
        public UnityEngine.Events.UnityEvent EndCallback;
    }

    public class OfflineGameMissionStorageManager : MissionStorageManager
    {
        /// <summary>
        /// Points at the most recently constructed instance; it stays null until one is created.
        /// </summary>
        public static OfflineGameMissionStorageManager Instance { get; private set; }

        public OfflineGameMissionStorageManager()
        {
            Instance = this;
        }
    }

    public class TestMissionStorageManager : MissionStorageManager
    {
        public static TestMissionStorageManager Instance { get; private set; }

        public TestMissionStorageManager()
        {
            Instance = this;
        }
    }
}
