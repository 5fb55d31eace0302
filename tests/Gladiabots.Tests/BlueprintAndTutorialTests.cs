/*
 * Checks the blueprint editor and the tutorial missions by driving the game with typed click, send
 * and wait lines, then reading labels, toggles and scene objects back after each step. Each test
 * boots its own Game. The tutorial tests reach later missions by setting victory-count stats
 * before they click through the tutorial screen. Tutorial progress is read from TutorialManager's
 * current step name, and what was saved is read from the storage managers and PlayerPrefs.
 */
using System.Linq;
using GARVINOR.Games.Gladiabots;
using GARVINOR.Plugins.Vector;
using UnityEngine;
using Xunit;

namespace Gladiabots.Tests
{
	public class BlueprintAndTutorialTests
	{
		/// <summary>
		/// Path prefix of the blueprints screen; Text and FindByPath calls append child names to
		/// it.
		/// </summary>
		private const string Screen = "Canvas/BlueprintsScreen/";

		[Fact]
		public void BlueprintsLoadChangeAndSaveTheirModules()
		{
			using var game = new Game();
			// Turns debug mode on, then goes into the tutorial screen and back out to reach the
			// blueprints button.
			game.Do("Debug", "click TutorialButton", "click TutorialMissionsScreen/BackButton", "click BlueprintsButton");
			Assert.Contains("BlueprintList/elementTableRT/Tank/label: Tank", game.Screen);
			game.Do("click BlueprintList/elementTableRT/Tank");
			Assert.Equal("Tank", game.Text(Screen + "Name"));
			Assert.Contains("[toggle] " + Screen + "LocomotionModules/Biped on", game.Screen);
			Assert.Equal("Biped", game.Text(Screen + "LocomotionModules/moduleLabel"));
			// Biped 2 + Railgun 0 + Carapace 5 armor; mobility 2 + 0 - 1.
			Assert.Equal("7", game.Text(Screen + "ArmorStat/valueLabel"));
			Assert.Equal("1", game.Text(Screen + "MobilityStat/valueLabel"));
			// The preview's first child is the built model; its name, the child under WeaponSlot
			// and the active armor child reflect the chosen modules.
			Transform model = Headless.FindByPath(Screen + "BotPreview").transform.GetChild(0);
			Assert.Equal("Biped", model.name);
			Assert.Equal("Railgun", model.Find("WeaponSlot").GetChild(0).name);
			Assert.True(model.Find("CarapaceArmor").gameObject.activeSelf);
			Assert.False(model.Find("LightWeightArmor").gameObject.activeSelf);

			game.Do("click ArmorModules/LightWeight");
			Assert.Equal(ArmorModule.LightWeight, PlayerBlueprintStorageManager.Instance.GetObject("Tank").armorModule);
			Assert.Contains("[toggle] " + Screen + "ArmorModules/Carapace off", game.Screen);
			// The chosen module stays chosen when clicked again.
			game.Do("click ArmorModules/LightWeight");
			Assert.Contains("[toggle] " + Screen + "ArmorModules/LightWeight on", game.Screen);
			// The saved blueprint JSON stores the armor module as a number, and this test expects
			// LightWeight as 0.
			Assert.Contains("\"armorModule\":0", PlayerPrefs.GetString("PlayerBlueprints_v1"));
			// Armor falls from 7 to 3, so LightWeight adds 1 where Carapace added 5: Biped 2 +
			// Railgun 0 + 1 = 3.
			Assert.Equal("3", game.Text(Screen + "ArmorStat/valueLabel"));

			// With two blueprints, Next on Tank leaves Tank, so the list does not wrap at its end;
			// the first Previous reaches Scout and the second stays there.
			game.Do("click NextBlueprintButton");
			Assert.Equal("Tank", game.Text(Screen + "Name"));
			game.Do("click PreviousBlueprintButton", "click PreviousBlueprintButton");
			Assert.Equal("Scout", game.Text(Screen + "Name"));

			// Typing a name that is already used shows the error; a new name confirmed with OK
			// then adds a third blueprint.
			game.Do("click AddBlueprintButton", "send TextInputPanel/Input text Tank");
			Assert.Equal("Name already used!", game.Text("Canvas/TextInputPanel/invalidInputLabel"));
			game.Do("send TextInputPanel/Input text Sniper", "click TextInputPanel/OKButton");
			Assert.Contains("BlueprintList/elementTableRT/Sniper/label: Sniper", game.Screen);
			Assert.Equal(3, PlayerBlueprintStorageManager.Instance.GetObjects().Count);
		}

		[Fact]
		public void AWonTutorialMissionRunsItsStepsIsCountedAndUnlocksTheNextOne()
		{
			using var game = new Game();
			// The mission label is quoted so its two words name one target.
			game.Do("click TutorialButton", "click \"First steps\"");
			Mission first = GladiabotsGame.Instance.Mission;
			// Opening the mission counts as a launch, so the count is 1 after this single click.
			Assert.Equal(1, first.GetLaunchCount());
			Assert.Equal("Bring the ball to your base", game.Text("Canvas/GameScreen/Objective"));
			Assert.Equal("00:20", game.Text("Canvas/GameScreen/Timer/Label"));
			Assert.True(GladiabotsGame.Instance.IsReset);
			Assert.StartsWith("Your bot follows its <color=#ffcc00>AI</color>", game.Text("Canvas/TutorialPanel/instructionsLabel"));
			Assert.False(game.Shown("Canvas/TutorialPanel/NextButton"));
			// The bot's collider is off during this first step and is on again by the later step
			// checked below.
			Assert.False(Headless.FindByPath("Bot_P1#1").GetComponent<Collider>().enabled);
			Assert.True(game.Shown("Canvas/UIHighlighter1"));
			// No way out of the match until the tutorial ends.
			Assert.False(game.Interactable("Canvas/GameScreen/BackButton"));
			Assert.False(game.Shown("Canvas/GameScreen/EditAIButton"));

			// The trigger button moves on; the next step waits for the bot to have the ball.
			game.Do("click PlayButton");
			Assert.Equal("Watch your bot take the <color=#ffcc00>ball</color>.", game.Text("Canvas/TutorialPanel/instructionsLabel"));
			game.Do("wait 3");
			Assert.StartsWith("Now it brings the ball", game.Text("Canvas/TutorialPanel/instructionsLabel"));
			Assert.True(Headless.FindByPath("Bot_P1#1").GetComponent<Collider>().enabled);

			// Together with the earlier 3 seconds, this 18-second wait covers the 00:20 timer
			// shown at launch.
			game.Do("wait 18");
			Assert.Equal("Well done! Press <color=#ffcc00>NEXT</color> to go on.", game.Text("Canvas/TutorialPanel/instructionsLabel"));
			Assert.Equal("VICTORY", game.Text("Canvas/GameOverPanel/titleLabel"));
			Assert.True(first.IsComplete());
			Assert.False(game.Shown("Canvas/GameOverPanel/RetryButton"));
			Assert.False(game.Shown("Canvas/GameOverPanel/ReplayButton"));
			// The overlay covers the game over panel until the tutorial's own NEXT.
			Assert.False(HeadlessPlayer.Execute("click NextLevelButton"));
			game.Do("click TutorialPanel/NextButton");
			Assert.False(TutorialManager.Instance.IsRunning());
			Assert.False(game.Shown("Canvas/TutorialPanel"));
			Assert.True(game.Interactable("Canvas/GameScreen/BackButton"));
			Assert.True(game.Shown("Canvas/GameScreen/EditAIButton"));

			game.Do("click NextLevelButton");
			Assert.Equal("First fight", GladiabotsGame.Instance.Mission.Name);
			Assert.False(game.Shown("Canvas/GameOverPanel"));
			// The next mission's tutorial starts right away at its "Select" step.
			Assert.Equal("Select", TutorialManager.Instance.GetCurrentStep().Name);

			// Launched again, the mission keeps the AI the player changed since its first launch.
			Assert.Equal("Tuto2", PlayerAIStorageManager.Instance.GetObjects()[0].Name);
			PlayerAIStorageManager.Instance.GetObjects()[0].Name = "Mine";
			// Init with only the mission launches it again, as the player would.
			GARVINOR.Plugins.UI.UIScreenManager.Instance.GetScreen<GameScreen>().Init(GladiabotsGame.Instance.Mission);
			Assert.Equal("Mine", GladiabotsGame.Instance.Match.Player1AI.Name);
		}

		[Fact]
		public void TutorialStepsWaitForASelectedBotAndTheirCallbacksRun()
		{
			using var game = new Game();
			// A victory count of 1 on the first tutorial mission counts it as won, so "First
			// fight" can be opened directly.
			GladiabotsPlayerStatManager.Instance.SetStat(TutorialMissionStorageManager.Instance.GetObjects()[0].GetVictoryCountStatKey(), 1);
			game.Do("click TutorialButton", "click \"First fight\"", "wait 0.5");
			Assert.Equal("Select", TutorialManager.Instance.GetCurrentStep().Name);
			Assert.True(game.Shown("Canvas/WorldHighlighter1"));
			// Clicking the bot in the world selects it, which ends "Select" and starts "Debugger".
			game.Do("click Bot_P1#1");
			Assert.Equal("Debugger", TutorialManager.Instance.GetCurrentStep().Name);
			// The short wait lets the debugger show the tooltip of node 1.
			game.Do("wait 0.2");
			Assert.Equal("Attack Closest Enemy", game.Text("AIDebugger/Nodes/AINodeViewer_1/Tooltip/Label"));
			Assert.True(game.Shown("AIDebugger/Nodes/AINodeViewer_1/Tooltip"));
		}

		[Fact]
		public void TutorialStepsDisableButtonsAndComponentsThenWaitForATimeoutAndADisplay()
		{
			using var game = new Game();
			// Marks the first two tutorial missions as won so the third, "Your own AI", can be
			// opened.
			foreach (Mission mission in TutorialMissionStorageManager.Instance.GetObjects().GetRange(0, 2))
				GladiabotsPlayerStatManager.Instance.SetStat(mission.GetVictoryCountStatKey(), 1);
			game.Do("click TutorialButton", "click \"Your own AI\"");
			Behaviour debuggerControl = Headless.FindByPath("Canvas/GameScreen/AIDebugger").GetComponent<AIViewerGUIController>();
			Assert.Equal("Watch", TutorialManager.Instance.GetCurrentStep().Name);
			Assert.False(game.Interactable("Canvas/GameScreen/RestartButton"));
			Assert.False(debuggerControl.enabled);

			// Once 2.2 seconds have passed, "Watch" has ended, and the restart button and the
			// debugger's controller are enabled again.
			game.Do("wait 2.2");
			Assert.Equal("Result", TutorialManager.Instance.GetCurrentStep().Name);
			Assert.True(game.Interactable("Canvas/GameScreen/RestartButton"));
			Assert.True(debuggerControl.enabled);

			// After Play, 31 seconds let the match run until the tutorial reaches "End".
			game.Do("click PlayButton", "wait 31");
			Assert.Equal("End", TutorialManager.Instance.GetCurrentStep().Name);
		}

		[Fact]
		public void AStepsWaitsEndWhenAnotherConditionEndsTheStep()
		{
			using var game = new Game();
			foreach (Mission mission in TutorialMissionStorageManager.Instance.GetObjects().GetRange(0, 2))
				GladiabotsPlayerStatManager.Instance.SetStat(mission.GetVictoryCountStatKey(), 1);
			// The first step also ends once the game screen shows, and the second also times out.
			TutorialStep[] steps = ((MissionTutorial[])Inspector.Get(TutorialManager.Instance, "missionTutorials"))[2].Steps;
			steps[0].TriggerDisplay = (RectTransform)Headless.FindByPath("Canvas/GameScreen").transform;
			steps[1].Timeout = 4;
			game.Do("click TutorialButton", "click \"Your own AI\"", "wait 3");
			Assert.Equal("Result", TutorialManager.Instance.GetCurrentStep().Name);
			// "Result" starts once the first step ends near the start of the 3-second wait, so 3 +
			// 2 seconds pass its 4-second timeout.
			game.Do("click PlayButton", "wait 2");
			Assert.Equal("End", TutorialManager.Instance.GetCurrentStep().Name);
			// The game over panel the second step also waited for no longer moves the tutorial on.
			game.Do("wait 30");
			// The game over panel shows, yet the tutorial is still running at "End".
			Assert.True(game.Shown("Canvas/GameOverPanel"));
			Assert.True(TutorialManager.Instance.IsRunning());
		}
	}
}
