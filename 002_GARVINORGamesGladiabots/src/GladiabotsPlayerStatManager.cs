/*
 * Stat key names for the game's player stat manager, plus a static Instance set by the
 * constructor. Keys containing {0} are format strings that give one key per value filled in; e.g.
 * string.Format(MissionVictoryCount, 3) gives "#3MissionVictoryCount". GameInitializer reads
 * GameLaunchCount to detect a first launch and writes the version and device keys on every start.
 */
using GARVINOR.Plugins.Persistence;

namespace GARVINOR.Games.Gladiabots
{
    public class GladiabotsPlayerStatManager : PlayerStatManager
    {
        // Logging /////////////////////////////////////////////////////////////
        public const string GameVersion = "GameVersion";
        public const string DeviceModel = "DeviceModel";
        public const string DeviceResolution = "DeviceResolution";
        public const string DeviceOS = "DeviceOS";
        public const string GameLaunchCount = "GameLaunchCount";
        public const string MissionVictoryCount = "#{0}MissionVictoryCount";
        public const string MissionDefeatCount = "#{0}MissionDefeatCount";
        public const string TutorialComplete = "TutorialComplete";

        // Ads /////////////////////////////////////////////////////////////////
        public const string MissionLaunchCount = "#{0}MissionLaunchCount";
        public const string TotalMissionLaunchCount = "TotalMissionLaunchCount";
        public const string AdsDisplayCount = "AdsDisplayCount";
        public const string PreviousAdsDisplayTotalMissionLaunchCount = "PreviousAdsDisplayTotalMissionLaunchCount";

        // Instance ////////////////////////////////////////////////////////////
        public static GladiabotsPlayerStatManager Instance { get; private set; }
        public GladiabotsPlayerStatManager() { Instance = this; }
    }
}
