/*
 * Ties a mission ID to its array of tutorial steps, which carries a ReorderableArray attribute.
 */
using System;
using HeavyDutyInspector;

namespace GARVINOR.Games.Gladiabots
{
	[Serializable]
	public struct MissionTutorial
	{
		public int MissionID;
		[ReorderableArray(true)]
		public TutorialStep[] Steps;
	}
} // ns GARVINOR.Games.Gladiabots
