/*
 * Decides per feature whether it is unlocked: blueprints and the AI list only in debug mode, the
 * AI editor and offline missions once the last tutorial mission is complete, anything else never.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public class FeatureLockManager : MonoBehaviour
	{
		public static FeatureLockManager Instance { get; private set; }

		public enum Feature
		{
			Blueprints,
			AIList,
			AIEditor,
			OfflineMissions
		}

		#region Constructor
		public FeatureLockManager()
		{
			Instance = this;
		}
		#endregion

		public bool IsFeatureUnlocked(Feature feature)
		{
			switch (feature)
			{
			case Feature.Blueprints:
			case Feature.AIList:
				return GladiabotsGame.Instance.DebugMode;
			case Feature.AIEditor:
			case Feature.OfflineMissions:
				List<Mission> tutoMissions = TutorialMissionStorageManager.Instance.GetObjects();
				// An empty tutorial list throws here.
				return tutoMissions[tutoMissions.Count - 1].IsComplete();
			}
			return false;
		}
	}
}
