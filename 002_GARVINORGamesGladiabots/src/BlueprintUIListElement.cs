/*
 * A toggle list row labelled with a blueprint's name; clicking it loads that blueprint in the
 * blueprints screen.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class BlueprintUIListElement : ToggleListElement<Blueprint>
	{
		[SerializeField] private Text label;

		public override void SetData(Blueprint blueprint)
		{
			base.SetData(blueprint);
			label.text = blueprint.Name;
		}

		protected override void OnToggleClicked()
		{
			base.OnToggleClicked();
			UIScreenManager.Instance.GetScreen<BlueprintsScreen>().LoadBlueprint(ElementData);
		}
	}
}
