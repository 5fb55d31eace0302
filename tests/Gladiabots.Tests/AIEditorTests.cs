using System.Linq;
using GARVINOR.Games.Gladiabots;
using UnityEngine;
using Xunit;

namespace Gladiabots.Tests
{
	public class AIEditorTests
	{
		private const string Nodes = "Canvas/AIEditorScreen/AIViewer/Nodes/";

		private static Game OpenEditor()
		{
			var game = new Game();
			game.Do("UnlockMissions", "click TutorialButton", "click TutorialMissionsScreen/BackButton", "click AIEditorButton");
			return game;
		}

		private static AI PlayerAI => PlayerAIStorageManager.Instance.GetObjects()[0];

		private static string SavedAIs => PlayerPrefs.GetString("PlayerAIs_v1");

		[Fact]
		public void TheEditorShowsThePlayersFirstAI()
		{
			using var game = OpenEditor();
			Assert.Equal("My AI", game.Text(Nodes + "AINodeViewer_0/Title"));
			Assert.Equal(new Vector3(-300, 0, 0), Headless.FindByPath(Nodes + "AINodeViewer_1").transform.localPosition);
			Assert.True(game.Shown(Nodes + "AINodeViewer_1/ConditionBackground"));
			Assert.False(game.Shown(Nodes + "AINodeViewer_1/ActionBackground"));
			// The root leads to four nodes: four drawn links and one free output.
			Transform outputs = Headless.FindByPath(Nodes + "AINodeViewer_0/Outputs").transform;
			Assert.Equal(5, outputs.childCount);
			Assert.True(HeadlessPlayer.IsShown(outputs.GetChild(0).Find("Link").gameObject));
			Assert.False(HeadlessPlayer.IsShown(outputs.GetChild(4).Find("Link").gameObject));
		}

		[Fact]
		public void DraggingAFreeOutputCreatesALinkedNodeThroughTheNodeEditor()
		{
			using var game = OpenEditor();
			game.Do("drag AINodeViewer_0/Outputs/#-1 900 200", "click AINodeTypeListPanel/ActionButton");
			Assert.True(game.Shown("Canvas/AINodeEditorPanel/ActionList"));
			Assert.DoesNotContain("TargetTypeList/elementTableRT/Self", game.Screen);
			game.Do("click ActionList/elementTableRT/FleeFrom", "click TargetTypeList/elementTableRT/Enemy", "click TargetSelectorList/elementTableRT/Weakest",
				"click Range/CollapseButton", "click Range/FilterList/elementTableRT/ShortRange", "click AINodeEditorPanel/ApplyButton");

			AINode node = PlayerAI.GetNode(6);
			Assert.Equal("FleeFrom Weakest Enemy (ShortRange)", node.ToString());
			Assert.Contains("[image] " + Nodes + "AINodeViewer_6/FilterIcons/FilterIcon1: ShortRange", game.Screen);
			Assert.False(game.Shown(Nodes + "AINodeViewer_6/FilterIcons/FilterIcon2"));
			Assert.Contains(6, PlayerAI.GetRootNode().OutputIDs);
			Assert.Contains("\"ID\":6", SavedAIs);
			game.Do("wait 2");
			Assert.Contains("\"ID\":6", game.Server.Answer("/PlayerAIs/Pull", Game.Form("id", SystemInfo.deviceUniqueIdentifier)));

			// Cancel adds nothing; an action that doesn't fit the target mends the target.
			game.Do("drag AINodeViewer_0/Outputs/#-1 900 300", "click AINodeTypeListPanel/CancelButton");
			Assert.Equal(7, PlayerAI.Nodes.Count);
			game.Do("drag AINodeViewer_0/Outputs/#-1 900 300", "click AINodeTypeListPanel/ActionButton", "click ActionList/elementTableRT/Grab",
				"click TargetTypeList/elementTableRT/Ball", "click TargetSelectorList/elementTableRT/Furthest", "click AINodeEditorPanel/ActionGroup/ActionButton",
				"click ActionList/elementTableRT/Attack", "click TargetTypeList/elementTableRT/Enemy", "click TargetSelectorList/elementTableRT/Closest", "click AINodeEditorPanel/ApplyButton");
			Assert.Equal("Attack Closest Enemy", PlayerAI.GetNode(7).ToString());
		}

		[Fact]
		public void NodesAreSelectedEditedDuplicatedDeletedLinkedAndMoved()
		{
			using var game = OpenEditor();
			game.Do("click AINodeViewer_4");
			Assert.Contains("AINodeViewer_4: IsSelected", game.Screen);
			Assert.True(game.Shown("Canvas/AIEditorScreen/SelectionMenu"));

			game.Do("click SelectionMenu/DuplicateButton");
			Assert.Equal(new Vector2(140, -40), PlayerAI.GetNode(6).Position);
			Assert.Contains("AINodeViewer_6: IsSelected", game.Screen);

			game.Do("click SelectionMenu/DeleteButton", "click ABQuestionPanel/BButton");
			Assert.NotNull(PlayerAI.GetNode(6));
			game.Do("click SelectionMenu/DeleteButton", "click ABQuestionPanel/AButton");
			Assert.Null(PlayerAI.GetNode(6));
			Assert.DoesNotContain("\"ID\":6", SavedAIs);

			// A double click edits the node.
			game.Do("click AINodeViewer_3", "click AINodeViewer_3");
			Assert.True(game.Shown("Canvas/AINodeEditorPanel"));
			game.Do("click AINodeEditorPanel/TargetSelectorGroup/TargetSelectorButton", "click TargetSelectorList/elementTableRT/Strongest", "click AINodeEditorPanel/ApplyButton");
			Assert.Equal(AINodeTargetSelector.Strongest, PlayerAI.GetNode(3).TargetSelector);

			// The options panel edits, duplicates and deletes too.
			game.Do("click AINodeViewer_5/OptionsButton", "click AINodeOptionsPanel/DuplicateButton");
			Assert.Equal(7, PlayerAI.Nodes.Count);

			// Links: drop a free output onto a node, delete it with its link's button.
			game.Do("drag AINodeViewer_1/Outputs/#-1 AINodeViewer_5");
			Assert.Equal(new[] { 2, 5 }, PlayerAI.GetNode(1).OutputIDs);
			game.Do("click AINodeViewer_1/Outputs/#1/Link/DeleteIcon/DeleteButton");
			Assert.Equal(new[] { 2 }, PlayerAI.GetNode(1).OutputIDs);

			// Dragging a node moves it with the nodes linked below it.
			Vector2 before = PlayerAI.GetNode(1).Position, childBefore = PlayerAI.GetNode(2).Position;
			game.Do("drag AINodeViewer_1/DragZone 300 300");
			Vector2 moved = PlayerAI.GetNode(1).Position - before;
			Assert.True(moved.magnitude > 10);
			Assert.Equal(moved, PlayerAI.GetNode(2).Position - childBefore);

			float scale = Headless.FindByPath(Nodes).transform.localScale.x;
			game.Do("click ZoomInButton");
			Assert.Equal(scale * 1.25f, Headless.FindByPath(Nodes).transform.localScale.x, 3);
			game.Do("click ZoomOutButton");
			Assert.Equal(scale, Headless.FindByPath(Nodes).transform.localScale.x, 3);
		}

		[Fact]
		public void ANewAINeedsAValidNameAndStartsWithItsRoot()
		{
			using var game = OpenEditor();
			game.Do("click AddAIButton");
			Assert.False(game.Interactable("Canvas/TextInputPanel/OKButton"));
			Assert.Equal("", game.Text("Canvas/TextInputPanel/invalidInputLabel"));
			var cases = new (string name, string message)[]
			{
				("ab", "Input is too short! (3 chars min)"),
				(new string('x', 31), "Input is too long! (30 chars max)"),
				("\"My AI\"", "Name already used!"),
			};
			foreach (var c in cases)
			{
				game.Do("send TextInputPanel/Input text " + c.name);
				Assert.Equal(c.message, game.Text("Canvas/TextInputPanel/invalidInputLabel"));
				Assert.False(game.Interactable("Canvas/TextInputPanel/OKButton"));
			}
			game.Do("send TextInputPanel/Input text Rusher", "click TextInputPanel/OKButton");
			AI rusher = PlayerAIStorageManager.Instance.GetObject("Rusher");
			Assert.Equal(AINodeType.Root, rusher.Nodes.Single().Type);
			Assert.Contains("Rusher", SavedAIs);
		}

		[Fact]
		public void TheAIListOpensTheChosenAIAndTestAIGoesBack()
		{
			using var game = new Game();
			PlayerAIStorageManager.Instance.AddObject(new AI("Second"), true);
			PlayerAIStorageManager.Instance.GetObject("Second").AddRootNode();
			game.Do("Debug", "UnlockMissions", "click TutorialButton", "click TutorialMissionsScreen/BackButton", "click AIEditorButton", "click AIListButton");
			Assert.Contains("AIListPanel/AIList/elementTableRT/Second/label: Second", game.Screen);
			game.Do("click AIList/elementTableRT/Second");
			Assert.Equal("Second", game.Text(Nodes + "AINodeViewer_0/Title"));

			// Without a test mission, Test AI returns to the previous screen.
			game.Do("click TestAIButton");
			Assert.True(game.Shown("Canvas/MainMenuScreen"));
		}
	}
}
