/*
 * Main menu. On every show it enables the AI editor, offline missions and blueprints buttons only
 * when the matching feature is unlocked. Its quit button asks for confirmation before closing the
 * application.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class MainMenuScreen : GladiabotsUIScreen
	{
		[SerializeField] private Button aiEditorButton;
		[SerializeField] private Button offlineMissionsButton;
		[SerializeField] private Button blueprintsButton;

		private int titleClickCount = 0;

		protected override void PreShow()
		{
			base.PreShow();

			// Checked on every show, so a feature unlocked elsewhere enables its button the next
			// time the menu appears.
			aiEditorButton.interactable =
				FeatureLockManager.Instance.IsFeatureUnlocked(FeatureLockManager.Feature.AIEditor);
			offlineMissionsButton.interactable =
				FeatureLockManager.Instance.IsFeatureUnlocked(FeatureLockManager.Feature.OfflineMissions);
			blueprintsButton.interactable =
				FeatureLockManager.Instance.IsFeatureUnlocked(FeatureLockManager.Feature.Blueprints);
		}

		public void OnQuitButtonClick()
		{
			QuitGame();
		}

		private void QuitGame()
		{
			ABQuestionPanel.Instance.Show("QUIT GAME", "Are you sure you want to quit?",
				"QUIT", "CANCEL", delegate
				{
					Application.Quit();
				}, null);
		}
	}
}
