/*
 * One mission row. SetData shows the mission's name. For an unlocked mission it also shows the
 * bracketed victory condition and enables the button, and a click starts that mission on the game
 * screen.
 */
using GARVINOR.Games.Gladiabots;
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class MissionUIListElement : UIListElement<Mission>
	{
		[SerializeField] private Text missionNameLabel;
		[SerializeField] private Text gameTypeLabel;
		[SerializeField] private Button button;

		public Button Button => button;

		public override void SetData(Mission mission)
		{
			base.SetData(mission);

			missionNameLabel.text = ElementData.Name;

			bool isUnlocked = mission.IsUnlocked();

			if (isUnlocked)
				gameTypeLabel.text = string.Format("[{0}]", ElementData.VictoryCondition);

			button.interactable = isUnlocked;
		}

		public void OnClick()
		{
			GameScreen gameScreen = UIScreenManager.Instance.GetScreen<GameScreen>();
			// Uses Init's defaults: the AI can be changed, the intro is shown and the timer runs.
			gameScreen.Init(ElementData);
		}
	}
}
