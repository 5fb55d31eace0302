/*
 * A toggle list row labelled with an AI's name; clicking it opens that AI in the AI editor screen
 * through Init.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class AIUIListElement : ToggleListElement<AI>
	{
		[SerializeField] private Text label;

		public override void SetData(AI ai)
		{
			base.SetData(ai);
			label.text = ai.Name;
		}

		/// <summary>Opens the chosen AI in the AI editor.</summary>
		protected override void OnToggleClicked()
		{
			base.OnToggleClicked();
			UIScreenManager.Instance.GetScreen<AIEditorScreen>().Init(ElementData, null);
		}
	}
}
