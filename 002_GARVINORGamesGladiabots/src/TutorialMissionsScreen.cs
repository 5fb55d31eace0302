/*
 * Mission list screen filled only with the stored tutorial missions.
 */
using GARVINOR.Plugins.DataStorage;

namespace GARVINOR.Games.Gladiabots
{
	public class TutorialMissionsScreen : MissionsScreen
	{
		protected override void FillMissions()
		{
			missions.AddRange(TutorialMissionStorageManager.Instance.GetObjects());
		}
	}
}
