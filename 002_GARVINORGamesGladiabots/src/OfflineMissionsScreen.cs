/*
 * Lists the offline game missions, followed by the test missions when the game is in debug mode.
 */
using GARVINOR.Plugins.DataStorage;

namespace GARVINOR.Games.Gladiabots
{
	public class OfflineMissionsScreen : MissionsScreen
	{
		protected override void FillMissions()
		{
			missions.AddRange(OfflineGameMissionStorageManager.Instance.GetObjects());

			if (GladiabotsGame.Instance.DebugMode)
			{
				missions.AddRange(TestMissionStorageManager.Instance.GetObjects());
			}
		}
	}
}
