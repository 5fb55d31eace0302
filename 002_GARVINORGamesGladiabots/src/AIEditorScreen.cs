/*
 * Screen for editing one AI in an AI viewer. Init stores the AI and an optional test mission,
 * loads the AI into the viewer, hides the AI list panel and shows the screen, and PreHide unloads
 * the AI again. The viewer's selection-changed event drives the selection menu. The edit,
 * duplicate and delete handlers then act on whatever node the viewer has selected when they run.
 * The test button uses the stored mission, if there is one, to choose between starting a match and
 * returning to the previous screen.
 */
using GARVINOR.Games.Gladiabots;
using GARVINOR.Plugins.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class AIEditorScreen : GladiabotsUIScreen
	{
		[SerializeField] private string tutorialBGMName;
		[SerializeField] private AIViewer aiViewer;
		[SerializeField] private AIListPanel aiListPanel;
		[SerializeField] private RectTransform aiListButtonRectTfm;
		[SerializeField] private RectTransform tipsGroup;
		[SerializeField] private Text tipsLabel;
		[SerializeField] private RectTransform selectionMenuRectTfm;
		[SerializeField] private Button editNodeButton;
		[SerializeField] private Button duplicateNodeButton;
		[SerializeField] private Button deleteNodeButton;

		private Mission testMission;
		private AI ai;

		protected override void Awake()
		{
			base.Awake();

			// Subscribed once in Awake so the selection menu tracks the viewer from the first Init
			// onward.
			aiViewer.OnSelectedNodeViewerChanged +=
				new AIViewer.SelectedNodeViewerChangedHandler(OnSelectedNodeViewerChanged);
		}

		public void Init()
		{
			// Opens the editor on element zero of the stored AIs, so at least one AI must be
			// stored before this overload is called.
			AI ai = PlayerAIStorageManager.Instance.GetObjects()[0];
			Init(ai, null);
		}

		public void Init(AI ai, Mission testMission = null)
		{
			this.ai = ai;
			// A null mission means the editor was not opened from a match, which changes both the
			// test button and the music choice.
			this.testMission = testMission;

			aiViewer.LoadAI(ai, false, true, true);
			aiListPanel.Hide();
			Show();
		}

		protected override string GetBGMName()
		{
			if (testMission != null && testMission.IsTutorialMission())
				return tutorialBGMName;

			return base.GetBGMName();
		}

		protected override void PreShow()
		{
			base.PreShow();

			bool isAIListFeatureUnlocked =
				FeatureLockManager.Instance.IsFeatureUnlocked(FeatureLockManager.Feature.AIList);

			// Re-checked on every show, so the AI list button appears as soon as the AIList
			// feature is unlocked.
			aiListButtonRectTfm.SetVisibility(isAIListFeatureUnlocked);
		}

		protected override void PreHide()
		{
			base.PreHide();

			aiViewer.UnloadAI();
		}

		public void OnAddAIButtonClick()
		{
			List<AI> ais = GladiabotsGame.Instance.GetAIs();
			List<string> reservedNames = new List<string>();
			// Every existing AI name is reserved, so the input panel rejects a duplicate with the
			// given message instead of creating the AI.
			for (int i = 0; i < ais.Count; ++i)
			{
				reservedNames.Add(ais[i].Name);
			}

			TextInputPanel.Instance.ShowFor("ENTER AI NAME", "<AI name>", string.Empty, 3, 30, reservedNames,
				"Name already used!", delegate (string aiName)
				{
					AI newAI = new AI(aiName);
					PlayerAIStorageManager.Instance.AddObject(newAI, true);
					// The root node is added to the new AI and the list panel is refreshed so the
					// new AI appears.
					newAI.AddRootNode();
					AIListPanel.Instance.UpdateList();
				});
		}

		public void OnTestAIButtonClick()
		{
			if (ai == null)
				return;

			// With a test mission, a new match starts on the game screen without AI changes or
			// intro; otherwise the screen shown before this one comes back.
			if (testMission != null)
			{
				GameScreen gameScreen = UIScreenManager.Instance.GetScreen<GameScreen>();
				gameScreen.Init(testMission, false, false);
			}
			else
			{
				UIScreen previousScreen = UIScreenManager.Instance.PreviousScreen;
				previousScreen.Show();
			}
		}

		private void OnSelectedNodeViewerChanged(AINodeViewer selectedNodeViewer)
		{
			if (selectedNodeViewer != null)
			{
				selectionMenuRectTfm.Show(true);
				// Each button is enabled by the selected node's own check, so for example a node
				// that cannot be deleted shows a disabled delete button.
				editNodeButton.interactable = selectedNodeViewer.IsEditable();
				duplicateNodeButton.interactable = selectedNodeViewer.IsDuplicable();
				deleteNodeButton.interactable = selectedNodeViewer.IsDeletable();
			}
			else
				selectionMenuRectTfm.Hide(true);
		}

		public void EditSelectedNodeButton()
		{
			if (aiViewer.SelectedNodeViewer == null)
				return;

			aiViewer.SelectedNodeViewer.Edit();
		}

		public void DuplicateSelectedNodeButton()
		{
			if (aiViewer.SelectedNodeViewer == null)
				return;

			int nodeIndex = aiViewer.SelectedNodeViewer.Duplicate();
			AINodeViewer nodeViewer = aiViewer.GetNodeViewer(nodeIndex);
			nodeViewer.Select();
		}

		public void DeleteSelectedNodeButton()
		{
			if (aiViewer.SelectedNodeViewer == null)
				return;

			// The tooltip is hidden while the confirmation is open and is restored only on cancel,
			// because a confirmed delete removes the node.
			aiViewer.SelectedNodeViewer.SetTooltipVisibility(false);
			ABQuestionPanel.Instance.Show("DELETE NODE", "Are you sure you want to delete this node?",
				"DELETE", "CANCEL", delegate
				{
					// The selected node is read again when DELETE is confirmed, not captured when
					// the question opens.
					aiViewer.SelectedNodeViewer.Delete();
				}, delegate
				{
					aiViewer.SelectedNodeViewer.SetTooltipVisibility(true);
				});
		}
	}
}
