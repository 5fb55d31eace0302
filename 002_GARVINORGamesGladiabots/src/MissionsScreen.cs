/*
 * Base for the mission-list screens. On each show it prepares the missions list, lets the subclass
 * add its missions through FillMissions, and then hands the list to the UI list, so the shown
 * entries are rebuilt every time.
 */
using GARVINOR.Games.Gladiabots;
using GARVINOR.Plugins.Collection;
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public abstract class MissionsScreen : GladiabotsUIScreen
	{
		[SerializeField] private MissionUIList missionList;
		protected List<Mission> missions;

		protected abstract void FillMissions();

		protected override void PreShow()
		{
			base.PreShow();
			CollectionTools.Init(ref missions);
			FillMissions();
			missionList.SetData(missions);
		}
	}
}
