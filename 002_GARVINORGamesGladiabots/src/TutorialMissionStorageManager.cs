/*
 * Exposes the most recently constructed tutorial mission storage manager through a static Instance
 * property.
 */
namespace GARVINOR.Games.Gladiabots
{
	public class TutorialMissionStorageManager : MissionStorageManager
	{
		public static TutorialMissionStorageManager Instance{ get ; private set ; }

		public TutorialMissionStorageManager()
		{
			Instance = this ;
		}
	}
}
