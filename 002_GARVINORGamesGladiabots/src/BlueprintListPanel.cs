using GARVINOR.Plugins.UI;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// Lists the player's blueprints; choosing one loads it in the blueprints screen.
	/// </summary>
	public class BlueprintListPanel : UIPanel
	{
		public static BlueprintListPanel Instance { get; private set; }
		public BlueprintListPanel() { Instance = this; }

		[SerializeField] private BlueprintUIList blueprintList;

		public void UpdateList()
		{
			blueprintList.SetData(GladiabotsGame.Instance.GetBlueprints());
		}
	}
}
