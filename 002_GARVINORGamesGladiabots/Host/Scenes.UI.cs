// The Game scene's canvas: screens, panels, their widgets and the prefabs that lists and viewers clone.
using System;
using System.Collections.Generic;
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;
using static GARVINOR.Games.Gladiabots.Host.SceneTools;
using static UnityEngine.Inspector;

namespace GARVINOR.Games.Gladiabots.Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Creates a UI object named after the screen type under scene.Canvas and adds that
		/// component to it. It sets the title and the background music name ("Menu" unless given)
		/// and sets hideOnStart, so every screen starts hidden. scene.Canvas must already be
		/// assigned.
		/// </summary>
		private static T Screen<T>(SceneRefs scene, string title, string bgmName = "Menu") where T : UIScreen
		{
			T screen = Add<T>(UI(typeof(T).Name, scene.Canvas));
			Set(screen, "title", title);
			Set(screen, "bgmName", bgmName);
			Set(screen, "hideOnStart", true);
			return screen;
		}

		/// <summary>
		/// A null parent falls back to scene.Canvas. Only the AI list and blueprint list panels are
		/// placed inside a screen. Every panel starts hidden, and because overridePositionOnShow is
		/// false it keeps the position it was built with when shown.
		/// </summary>
		private static T Panel<T>(SceneRefs scene, Transform parent = null) where T : UIPanel
		{
			T panel = Add<T>(UI(typeof(T).Name, parent ?? scene.Canvas));
			Set(panel, "hideOnStart", true);
			Set(panel, "overridePositionOnShow", false);
			return panel;
		}

		/// <summary>
		/// The order of steps here matters. scene.Canvas must be set before any Screen or Panel
		/// call, because both parent to it. NodeViewerPfb must be built before BuildGameScreen and
		/// BuildAIEditor, because BuildAIViewer copies scene.NodeViewerPfb. scene.Prefabs must
		/// already be set by the caller, since the prefab builders put their templates under it.
		/// </summary>
		private static void BuildCanvas(SceneRefs scene)
		{
			GameObject canvasGO = UI("Canvas", null);
			RectTransform canvasRT = (RectTransform)canvasGO.transform;
			// Centres the canvas on the screen and sizes it to match. For a 1920x1080 screen this
			// gives position (960, 540) and size 1920x1080.
			canvasRT.localPosition = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f);
			canvasRT.sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
			Add<Canvas>(canvasGO);
			Add<UIManager>(canvasGO);
			Add<UIScreenManager>(canvasGO);
			Set(Add<UIHideTest>(canvasGO), "rectTfm", canvasRT);
			scene.Canvas = canvasRT;

			// The background is created before any screen, so it is the canvas's first child and
			// sits under the screens, just as the panels made after the screens sit above them.
			Add<ScreenBackground>(UI("ScreenBackground", canvasRT));
			scene.NodeViewerPfb = BuildNodeViewerPrefab(scene);

			// Screens
			MainMenuScreen mainMenu = Screen<MainMenuScreen>(scene, "");
			// Only the main menu is flagged as the default screen.
			Set(mainMenu, "defaultScreen", true);
			TutorialMissionsScreen tutorialMissions = Screen<TutorialMissionsScreen>(scene, "TUTORIAL");
			OfflineMissionsScreen offlineMissions = Screen<OfflineMissionsScreen>(scene, "MISSIONS");
			GameScreen gameScreen = Screen<GameScreen>(scene, "", "Game");
			AIEditorScreen aiEditor = Screen<AIEditorScreen>(scene, "AI EDITOR");
			BlueprintsScreen blueprints = Screen<BlueprintsScreen>(scene, "BLUEPRINTS");
			AIsScreen aisScreen = Screen<AIsScreen>(scene, "AIS");
			// The title and bot editor screens are created without keeping a reference and get no
			// widgets in this method.
			Screen<TitleScreen>(scene, "GLADIABOTS");
			Screen<BotEditorScreen>(scene, "BOT EDITOR");

			// Panels, above the screens
			AIListPanel aiListPanel = Panel<AIListPanel>(scene, aiEditor.transform);
			BlueprintListPanel blueprintListPanel = Panel<BlueprintListPanel>(scene, blueprints.transform);
			AINodeEditorPanel nodeEditor = Panel<AINodeEditorPanel>(scene);
			AINodeTypeListPanel typeList = Panel<AINodeTypeListPanel>(scene);
			AINodeOptionsPanel nodeOptions = Panel<AINodeOptionsPanel>(scene);
			GameOverPanel gameOver = Panel<GameOverPanel>(scene);
			TutorialPanel tutorialPanel = Panel<TutorialPanel>(scene);
			ABQuestionPanel question = Panel<ABQuestionPanel>(scene);
			TextInputPanel textInput = Panel<TextInputPanel>(scene);

			// Created after the panels, so the title is the last of the canvas-level objects made
			// here.
			ScreenTitle screenTitle = Add<ScreenTitle>(UI("ScreenTitle", canvasRT));

			// Main menu
			Transform menu = mainMenu.transform;
			// Text and GameVersionLabel go on the same "Version" object.
			Add<GameVersionLabel>(Add<Text>(UI("Version", menu)).gameObject);
			// Unlike the other three menu buttons, the tutorial button is not stored in a
			// main-menu field.
			Link(menu, "TutorialButton", "TUTORIAL", tutorialMissions);
			Set(mainMenu, "offlineMissionsButton", Link(menu, "OfflineMissionsButton", "MISSIONS", offlineMissions));
			// The AI editor button uses Button rather than Link, wiring a press to the AI editor
			// screen's Init handler.
			Set(mainMenu, "aiEditorButton", Button(menu, "AIEditorButton", "AI EDITOR", aiEditor, "Init"));
			Set(mainMenu, "blueprintsButton", Link(menu, "BlueprintsButton", "BLUEPRINTS", blueprints));
			Button(menu, "QuitButton", "QUIT", mainMenu, "OnQuitButtonClick");

			// Mission lists
			GameObject missionElementPfb = BuildMissionElementPrefab(scene);
			// Both mission screens share the single element prefab built just above, and each gets
			// a back button to the main menu.
			foreach (MissionsScreen missions in new MissionsScreen[] { tutorialMissions, offlineMissions })
			{
				Set(missions, "missionList", List<MissionUIList>(missions.transform, "MissionList", missionElementPfb, false));
				Back(missions.transform, mainMenu);
			}

			// BuildGameScreen places the "AIDebugger" viewer under GameScreen. BuildGladiabotsGame
			// later finds that viewer by the path "GameScreen/AIDebugger", so neither name can
			// change alone.
			BuildGameScreen(scene, gameScreen, aiEditor);
			BuildAIEditor(scene, aiEditor, aiListPanel, mainMenu);
			BuildBlueprints(scene, blueprints, blueprintListPanel, mainMenu);
			// Each call to BuildNamedElementPrefab makes a separate template. The AIs screen and
			// the AI list panel each get their own "AIElement" prefab.
			Set(aisScreen, "aiList", List<AIUIList>(aisScreen.transform, "AIList", BuildNamedElementPrefab<AIUIListElement>(scene, "AIElement")));
			Back(aisScreen.transform, mainMenu);

			// Panels' content
			Set(aiListPanel, "aiList", List<AIUIList>(aiListPanel.transform, "AIList", BuildNamedElementPrefab<AIUIListElement>(scene, "AIElement")));
			Button(aiListPanel.transform, "CloseButton", "CLOSE", aiListPanel, "Hide");
			Set(blueprintListPanel, "blueprintList", List<BlueprintUIList>(blueprintListPanel.transform, "BlueprintList", BuildNamedElementPrefab<BlueprintUIListElement>(scene, "BlueprintElement")));
			BuildNodeEditor(scene, nodeEditor);
			Set(typeList, "conditionButton", Button(typeList.transform, "ConditionButton", "CONDITION", typeList, "OnConditionButtonClick"));
			Set(typeList, "actionButton", Button(typeList.transform, "ActionButton", "ACTION", typeList, "OnActionButtonClick"));
			Set(typeList, "neutralButton", Button(typeList.transform, "NeutralButton", "NEUTRAL", typeList, "OnNeutralButtonClick"));
			Button(typeList.transform, "CancelButton", "CANCEL", typeList, "OnCancelButtonClick");
			// The edit button is stored as its RectTransform, not as a Button.
			Set(nodeOptions, "editButton", (RectTransform)Button(nodeOptions.transform, "EditButton", "EDIT", nodeOptions, "OnEditButtonClick").transform);
			Button(nodeOptions.transform, "DuplicateButton", "DUPLICATE", nodeOptions, "OnDuplicateButtonClick");
			Button(nodeOptions.transform, "DeleteButton", "DELETE", nodeOptions, "OnDeleteButtonClick");
			Button(nodeOptions.transform, "CloseButton", "CLOSE", nodeOptions, "Hide");

			Set(gameOver, "victoryTitle", "VICTORY");
			Set(gameOver, "defeatTitle", "DEFEAT");
			Set(gameOver, "victoryMessage", "Your bots won the match!");
			Set(gameOver, "defeatMessage", "Your bots lost the match...");
			// The next-level button is stored as a Button, while retry and replay are stored as
			// their RectTransforms.
			Set(gameOver, "nextLevelButton", Button(gameOver.transform, "NextLevelButton", "NEXT", gameOver, "OnNextLevelButtonClick"));
			Set(gameOver, "retryButton", (RectTransform)Button(gameOver.transform, "RetryButton", "RETRY", gameOver, "OnRetryButtonClick").transform);
			Set(gameOver, "replayButton", (RectTransform)Button(gameOver.transform, "ReplayButton", "REPLAY", gameOver, "OnReplayButtonClick").transform);
			Button(gameOver.transform, "BackButton", "BACK", gameOver, "OnBackButtonClick");

			// The highlight colour is given as a hex string, not as a Color.
			Set(tutorialPanel, "highlightColor", "#ffcc00");
			Set(tutorialPanel, "moveSpeed", 10f);
			// Drawn under the panel's own widgets and over the rest: while shown, only the tutorial can be pressed.
			RectTransform overlay = (RectTransform)Add<Image>(UI("Overlay", tutorialPanel.transform)).transform;
			// Twice the screen size in each direction, so a 1920x1080 screen gives a 3840x2160
			// overlay. It still covers the whole screen when the panel moves off centre.
			overlay.sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height) * 2f;
			overlay.SetAsFirstSibling();
			Set(tutorialPanel, "instructionsOverlay", overlay);

			// Both answer buttons are built with empty text. Only their child Text labels are kept
			// on the panel.
			Set(question, "aAnswerLabel", Button(question.transform, "AButton", "", question, "OnAAnswerButtonClick").GetComponentInChildren<Text>());
			Set(question, "bAnswerLabel", Button(question.transform, "BButton", "", question, "OnBAnswerButtonClick").GetComponentInChildren<Text>());

			InputField input = Add<InputField>(UI("Input", textInput.transform));
			// The "Text" label becomes the field's text component, and the same Text is stored as
			// inputLabel at the next assignment below.
			input.textComponent = Label(input.transform, "Text", "");
			// Edits and end-of-edit events are forwarded to the panel as persistent listeners.
			input.onValueChanged.AddPersistentListener(textInput, "OnInputChanged");
			input.onEndEdit.AddPersistentListener(textInput, "OnEndEdit");
			Set(textInput, "inputField", input);
			Set(textInput, "inputLabel", input.textComponent);
			Set(textInput, "placeholderLabel", Label(input.transform, "Placeholder", ""));
			// The panel is given white for valid input and red for invalid input.
			Set(textInput, "validColor", Color.white);
			Set(textInput, "invalidColor", Color.red);
			Set(textInput, "okButton", Button(textInput.transform, "OKButton", "OK", textInput, "OnOKButtonClick"));
			Button(textInput.transform, "CancelButton", "CANCEL", textInput, "OnCancelButtonClick");
		}

		/// <summary>
		/// The template sits under scene.Prefabs, which BuildGame deactivates, so the template
		/// itself does not run. A click on its Button is routed to the element's OnClick.
		/// </summary>
		private static GameObject BuildMissionElementPrefab(SceneRefs scene)
		{
			GameObject go = UI("MissionElement", scene.Prefabs);
			Add<Image>(go);
			Button button = Add<Button>(go);
			MissionUIListElement element = Add<MissionUIListElement>(go);
			Set(element, "button", button);
			button.onClick.AddPersistentListener(element, "OnClick");
			return go;
		}

		private static GameObject BuildNamedElementPrefab<T>(SceneRefs scene, string name) where T : Component
		{
			// Builds a new toggle-based element under scene.Prefabs on every call; nothing is
			// shared between calls.
			return ToggleElement<T>(name, scene.Prefabs).gameObject;
		}

		private static void BuildGameScreen(SceneRefs scene, GameScreen gameScreen, AIEditorScreen aiEditor)
		{
			Transform screen = gameScreen.transform;
			// The game screen is given "Tutorial" as the name of its tutorial background music.
			Set(gameScreen, "tutorialBGMName", "Tutorial");
			Set(gameScreen, "adsMissionLaunchPeriod", 5);
			Set(gameScreen, "adsMinCompleteMissionID", 3);
			// The screen reads the match every frame, so it runs only while shown.
			Set(gameScreen, "linkedComponents", new MonoBehaviour[] { gameScreen });
			// The objective intro, timer and score containers are each stored as RectTransforms,
			// with their labels stored separately. Both team scores start at "0".
			RectTransform intro = (RectTransform)UI("ObjectiveIntro", screen).transform;
			Set(gameScreen, "objectiveIntro", intro);
			Set(gameScreen, "objectiveIntroLabel", Label(intro, "Label", ""));
			RectTransform timer = (RectTransform)UI("Timer", screen).transform;
			Set(gameScreen, "timerRectTfm", timer);
			Set(gameScreen, "timerLabel", Label(timer, "Label", ""));
			RectTransform score = (RectTransform)UI("Score", screen).transform;
			Set(gameScreen, "scoreRectTfm", score);
			Set(gameScreen, "team1Score", Label(score, "Team1", "0"));
			Set(gameScreen, "team2Score", Label(score, "Team2", "0"));
			Set(gameScreen, "objectiveLabel", Label(screen, "Objective", ""));

			// Each playback and navigation button calls a handler on the game screen itself.
			Button(screen, "PlayButton", "PLAY", gameScreen, "OnPlayButtonClick");
			Button(screen, "PauseButton", "PAUSE", gameScreen, "OnPauseButtonClick");
			Button(screen, "SlowMotionButton", "SLOW", gameScreen, "OnSlowMotionButtonClick");
			Button(screen, "FastForwardButton", "FAST", gameScreen, "OnFastForwardButtonClick");
			Button(screen, "RestartButton", "RESTART", gameScreen, "OnRestartButtonClick");
			Button(screen, "EditAIButton", "EDIT AI", gameScreen, "OnEditAIButtonClick");
			Button(screen, "BackButton", "BACK", gameScreen, "OnBackButtonClick");

			// The object name "AIDebugger" is looked up by path in BuildGladiabotsGame.
			AIViewer debugger = BuildAIViewer(scene, screen, "AIDebugger");
			Set(debugger, "inGameViewer", true);
		}

		/// <summary>
		/// Needs scene.NodeViewerPfb to be built already, because it is copied into the viewer's
		/// nodeViewerPfb.
		/// </summary>
		private static AIViewer BuildAIViewer(SceneRefs scene, Transform parent, string name)
		{
			GameObject go = UI(name, parent);
			((RectTransform)go.transform).sizeDelta = new Vector2(800, 500);
			AIViewer viewer = Add<AIViewer>(go);
			// The "Nodes" object is both the viewer's node container and the controller's drag
			// target, so dragging moves all node viewers together. Zoom is held between local
			// scale 0.2 and 2.
			RectTransform nodes = (RectTransform)UI("Nodes", go.transform).transform;
			Set(viewer, "nodesContainer", nodes);
			Set(viewer, "nodeViewerPfb", scene.NodeViewerPfb);
			Set(viewer, "zoomSpeed", 1.25f);
			Set(viewer, "aiSizeOffset", new Vector2(200, 200));
			Set(viewer, "aiViewerMargin", new Vector2(20, 20));
			Set(viewer, "maxZoomFactor", 1f);
			AIViewerGUIController controller = Add<AIViewerGUIController>(go);
			Set(controller, "dragTargetRectTfm", nodes);
			Set(controller, "validDragButtons", new[] { UnityEngine.EventSystems.PointerEventData.InputButton.Left });
			Set(controller, "mouseWheelZoomSpeed", 0.1f);
			Set(controller, "zoomMinLocalScale", 0.2f);
			Set(controller, "zoomMaxLocalScale", 2f);
			return viewer;
		}

		/// <summary>
		/// Builds the node template the AI viewers clone, plus its output template, both under
		/// scene.Prefabs.
		/// </summary>
		private static GameObject BuildNodeViewerPrefab(SceneRefs scene)
		{
			GameObject go = UI("NodeViewer", scene.Prefabs);
			Add<Animator>(go);
			AINodeViewer viewer = Add<AINodeViewer>(go);
			Set(viewer, "outputsContainerRT", (RectTransform)UI("Outputs", go.transform).transform);
			RectTransform tooltip = (RectTransform)UI("Tooltip", go.transform).transform;
			Set(viewer, "tooltipContainer", tooltip);
			Set(viewer, "tooltipLabel", Label(tooltip, "Label", ""));
			Set(viewer, "titleLabel", Label(go.transform, "Title", ""));
			var typeConfigs = new List<AINodeTypeViewerConfig>();
			// Each background is moved to first sibling, so the final order is reversed. The
			// children end up as Neutral, Action, Condition, Root, then Outputs, Tooltip and
			// Title, so all backgrounds sit under the labels. Neutral nodes are 40x40; the others
			// are 160x60.
			foreach (AINodeType type in new[] { AINodeType.Root, AINodeType.Condition, AINodeType.Action, AINodeType.Neutral })
			{
				RectTransform background = (RectTransform)UI(type + "Background", go.transform).transform;
				Add<Image>(background.gameObject);
				background.SetAsFirstSibling();
				typeConfigs.Add(new AINodeTypeViewerConfig { Type = type, BackgroundRectTfm = background, Size = type == AINodeType.Neutral ? new Vector2(40, 40) : new Vector2(160, 60) });
			}
			Set(viewer, "typeConfigs", typeConfigs.ToArray());
			RectTransform filterIcons = (RectTransform)UI("FilterIcons", go.transform).transform;
			var filterIconImages = new List<Image>();
			// Creates five icons, FilterIcon1 to FilterIcon5, under one container.
			for (int i = 1; i <= 5; i++)
				filterIconImages.Add(Add<Image>(UI("FilterIcon" + i, filterIcons)));
			Set(viewer, "targetParamsIconsRectTfm", filterIcons);
			Set(viewer, "targetParamsIcons", filterIconImages.ToArray());
			Button(go.transform, "OptionsButton", "...", viewer, "ShowOptionsPanel");
			Set(viewer, "duplicatePositionOffset", new Vector2(40, -40));
			Set(viewer, "childPositionOffset", new Vector2(0, -100));
			Set(viewer, "doubleClickTimeout", 0.3f);
			// The node's drag zone has no drag target set, reacts only to the left button, and
			// cannot zoom.
			GUIController drag = Add<GUIController>(UI("DragZone", go.transform));
			Set(drag, "dragTargetRectTfm", null);
			Set(drag, "validDragButtons", new[] { UnityEngine.EventSystems.PointerEventData.InputButton.Left });
			Set(drag, "canZoom", false);
			Set(viewer, "dragController", drag);

			// The output template lives under scene.Prefabs as well. The node viewer only
			// references it, through outputPfb.
			GameObject output = UI("NodeOutput", scene.Prefabs);
			AINodeOutput nodeOutput = Add<AINodeOutput>(output);
			RectTransform link = (RectTransform)UI("Link", output.transform).transform;
			Set(nodeOutput, "linkRT", link);
			// The output shows and hides the icon that holds the button, so the button's own Start can't show it.
			RectTransform deleteIcon = (RectTransform)UI("DeleteIcon", link).transform;
			Button(deleteIcon, "DeleteButton", "X", nodeOutput, "OnDeleteButtonClick");
			Set(nodeOutput, "linkDeleteIconRT", deleteIcon);
			Set(nodeOutput, "iconRT", (RectTransform)UI("Icon", output.transform).transform);
			Set(nodeOutput, "dragZone", UI("DragZone", output.transform));
			Set(viewer, "outputPfb", output);
			return go;
		}

		/// <summary>
		/// The AI list button is made with Link to the list panel and is stored as its
		/// RectTransform.
		/// </summary>
		private static void BuildAIEditor(SceneRefs scene, AIEditorScreen aiEditor, AIListPanel aiListPanel, MainMenuScreen mainMenu)
		{
			Transform screen = aiEditor.transform;
			Set(aiEditor, "tutorialBGMName", "Tutorial");
			Set(aiEditor, "aiViewer", BuildAIViewer(scene, screen, "AIViewer"));
			Set(aiEditor, "aiListPanel", aiListPanel);
			Set(aiEditor, "aiListButtonRectTfm", (RectTransform)Link(screen, "AIListButton", "AIS", null, aiListPanel).transform);
			RectTransform selection = (RectTransform)UI("SelectionMenu", screen).transform;
			Set(aiEditor, "selectionMenuRectTfm", selection);
			Set(aiEditor, "editNodeButton", Button(selection, "EditButton", "EDIT", aiEditor, "EditSelectedNodeButton"));
			Set(aiEditor, "duplicateNodeButton", Button(selection, "DuplicateButton", "DUPLICATE", aiEditor, "DuplicateSelectedNodeButton"));
			Set(aiEditor, "deleteNodeButton", Button(selection, "DeleteButton", "DELETE", aiEditor, "DeleteSelectedNodeButton"));
			// The selection menu is hidden when built.
			selection.Hide(true);
			Button(screen, "AddAIButton", "NEW AI", aiEditor, "OnAddAIButtonClick");
			Button(screen, "TestAIButton", "TEST", aiEditor, "OnTestAIButtonClick");
			// Reads back the viewer stored a few steps earlier, so the zoom buttons drive the same
			// viewer the editor uses.
			AIViewer viewer = (AIViewer)Get(aiEditor, "aiViewer");
			Button(screen, "ZoomInButton", "+", viewer, "ZoomIn");
			Button(screen, "ZoomOutButton", "-", viewer, "ZoomOut");
			Back(screen, mainMenu);
		}

		private static void BuildNodeEditor(SceneRefs scene, AINodeEditorPanel editor)
		{
			Transform panel = editor.transform;
			// groups and handlers are parallel arrays matched by index. Names are built from each
			// group, so "targetType" yields the "TargetTypeGroup" object and the fields
			// targetTypeGroupRectTfm, targetTypeButtonAnim, targetTypeLabel and targetTypeIcon.
			string[] groups = { "action", "condition", "targetType", "targetSelector" };
			string[] handlers = { "OnActionButtonClick", "OnConditionButtonClick", "OnTargetTypeButtonClick", "OnTargetSelectorButtonClick" };
			for (int i = 0; i < groups.Length; i++)
			{
				string name = char.ToUpper(groups[i][0]) + groups[i].Substring(1);
				RectTransform group = (RectTransform)UI(name + "Group", panel).transform;
				Set(editor, groups[i] + "GroupRectTfm", group);
				Button button = Button(group, name + "Button", "", editor, handlers[i]);
				Set(editor, groups[i] + "ButtonAnim", button.GetComponent<Animator>());
				Set(editor, groups[i] + "Label", button.GetComponentInChildren<Text>());
				Set(editor, groups[i] + "Icon", Add<Image>(UI("Icon", button.transform)));
			}
			// Reads conditionGroupRectTfm, which the loop above sets, so this step must come after
			// the loop.
			Set(editor, "negativeConditionToggle", Toggle((Transform)Get(editor, "conditionGroupRectTfm"), "NegativeToggle", "NOT"));

			Set(editor, "actionList", List<AINodeActionUIList>(panel, "ActionList", BuildNamedElementPrefab<AINodeActionUIListElement>(scene, "ActionElement")));
			Set(editor, "conditionList", List<AINodeConditionUIList>(panel, "ConditionList", BuildNamedElementPrefab<AINodeConditionUIListElement>(scene, "ConditionElement")));
			Set(editor, "targetTypeList", List<AINodeTargetTypeUIList>(panel, "TargetTypeList", BuildNamedElementPrefab<AINodeTargetTypeUIListElement>(scene, "TargetTypeElement")));
			Set(editor, "targetSelectorList", List<AINodeTargetSelectorUIList>(panel, "TargetSelectorList", BuildNamedElementPrefab<AINodeTargetSelectorUIListElement>(scene, "TargetSelectorElement")));

			GameObject filterElementPfb = BuildNamedElementPrefab<AINodeTargetFilterUIListElement>(scene, "FilterElement");
			// Each filter category template carries its own hidden filter list, cloned from the
			// filter element prefab. It also carries a toggle group that allows every toggle to be
			// off.
			GameObject categoryPfb = UI("FilterCategoryElement", scene.Prefabs);
			Add<LayoutElement>(categoryPfb);
			AINodeTargetFilterCategoryUIListElement category = Add<AINodeTargetFilterCategoryUIListElement>(categoryPfb);
			AINodeTargetFilterUIList filterList = List<AINodeTargetFilterUIList>(categoryPfb.transform, "FilterList", filterElementPfb, false);
			Set(category, "filterList", filterList);
			Set(filterList, "hideOnStart", true);
			Set(category, "toggleGroup", Add<ToggleGroup>(categoryPfb));
			((ToggleGroup)Get(category, "toggleGroup")).allowSwitchOff = true;
			Set(category, "heightOverhead", 30f);
			Set(category, "heightByFilter", 30f);
			Button(categoryPfb.transform, "CollapseButton", "+/-", category, "OnToggleCollapseButtonClick");
			Set(editor, "filterCategoryList", List<AINodeTargetFilterCategoryUIList>(panel, "FilterCategoryList", categoryPfb, false));
			// The no-filter message is stored as the RectTransform of its label.
			Set(editor, "noFilterMessage", (RectTransform)Label(panel, "NoFilterMessage", "No filter for this target").transform);

			Button(panel, "ApplyButton", "APPLY", editor, "OnApplyButtonClick");
			Button(panel, "CancelButton", "CANCEL", editor, "OnCancelButtonClick");
		}

		private static void BuildBlueprints(SceneRefs scene, BlueprintsScreen blueprints, BlueprintListPanel listPanel, MainMenuScreen mainMenu)
		{
			Transform screen = blueprints.transform;
			Set(blueprints, "nameLabel", Label(screen, "Name", ""));
			// Each field name gives the names it builds. For example, "weapon" yields the
			// "WeaponModules" object and the weaponModuleGroupCpnt field, with one toggle per
			// WeaponModule value, named and labelled by that value.
			var groups = new (string field, Type modules)[] { ("weapon", typeof(WeaponModule)), ("locomotion", typeof(LocomotionModule)), ("capacity", typeof(CapacityModule)), ("armor", typeof(ArmorModule)) };
			foreach (var group in groups)
			{
				GameObject go = UI(char.ToUpper(group.field[0]) + group.field.Substring(1) + "Modules", screen);
				BlueprintModuleGroupComponent component = Add<BlueprintModuleGroupComponent>(go);
				Add<ToggleGroup>(go);
				var toggles = new List<Toggle>();
				foreach (object module in Enum.GetValues(group.modules))
					toggles.Add(Toggle(go.transform, module.ToString(), module.ToString()));
				Set(component, "moduleToggles", toggles.ToArray());
				Set(blueprints, group.field + "ModuleGroupCpnt", component);
			}
			// "rateOfFire", for example, yields the "RateOfFireStat" object and the
			// rateOfFireStatBar field.
			foreach (string stat in new[] { "mobility", "armor", "damages", "rateOfFire", "precision" })
				Set(blueprints, stat + "StatBar", Add<StatBar>(UI(char.ToUpper(stat[0]) + stat.Substring(1) + "Stat", screen)));
			// The bot preview is a plain Node rather than a UI object.
			Set(blueprints, "botContainerTfm", Node("BotPreview", screen).transform);
			Button(screen, "AddBlueprintButton", "NEW", blueprints, "OnAddBlueprintButtonClick");
			Button(screen, "PreviousBlueprintButton", "<", blueprints, "OnPreviousBlueprintButtonClick");
			Button(screen, "NextBlueprintButton", ">", blueprints, "OnNextBlueprintButtonClick");
			Back(screen, mainMenu);
		}
	}
}
