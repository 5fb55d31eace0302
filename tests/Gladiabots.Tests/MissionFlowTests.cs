/*
 * Plays the menus and missions end to end through the Game host. game.Do runs script lines such as
 * click, key, scroll, wait, Debug and UnlockMissions, and Text, Shown, Interactable and Screen
 * read the resulting UI by path. Each fact starts from its own Game, so unlocks come from the
 * steps and stats set inside that fact.
 */
using GARVINOR.Games.Gladiabots;
using UnityEngine;
using Xunit;

namespace Gladiabots.Tests
{
	public class MissionFlowTests
	{
		/// <summary>
		/// Path prefix for the tutorial mission rows; each row is named after its mission.
		/// </summary>
		private const string Tutorials = "Canvas/TutorialMissionsScreen/MissionList/elementTableRT/";

		[Fact]
		public void TheMainMenuLocksFeaturesAndAsksBeforeQuitting()
		{
			using var game = new Game();
			// At first only the tutorial button is interactable; after Debug and a visit to the
			// tutorial list, Blueprints opens.
			Assert.True(game.Interactable("Canvas/MainMenuScreen/TutorialButton"));
			Assert.False(game.Interactable("Canvas/MainMenuScreen/AIEditorButton"));
			Assert.False(game.Interactable("Canvas/MainMenuScreen/OfflineMissionsButton"));
			Assert.False(game.Interactable("Canvas/MainMenuScreen/BlueprintsButton"));

			game.Do("Debug", "click TutorialButton", "click TutorialMissionsScreen/BackButton");
			Assert.True(game.Interactable("Canvas/MainMenuScreen/BlueprintsButton"));

			// Quitting asks first: B cancels and closes the panel, while A confirms and sets
			// QuitRequested.
			game.Do("click QuitButton");
			Assert.Equal("QUIT GAME", game.Text("Canvas/ABQuestionPanel/titleLabel"));
			game.Do("click ABQuestionPanel/BButton");
			Assert.False(Headless.QuitRequested);
			Assert.False(game.Shown("Canvas/ABQuestionPanel"));
			game.Do("click QuitButton", "click ABQuestionPanel/AButton");
			Assert.True(Headless.QuitRequested);
		}

		[Fact]
		public void KeysTheWheelAndClicksReachShortcutsTheHideTestZoomsAndSounds()
		{
			using var game = new Game();
			AudioSource sfx = Headless.FindByPath("AudioManager/unscaledSFXAudioSrc").GetComponent<AudioSource>();
			// A button click plays the Click clip on the unscaled SFX source.
			game.Do("click TutorialButton");
			Assert.Equal("Click", sfx.clip.name);
			Assert.True(sfx.isPlaying);
			// Escape goes back from the tutorial list to the main menu, and Space hides the main
			// menu and shows it again.
			game.Do("key Escape");
			Assert.True(game.Shown("Canvas/MainMenuScreen"));
			Assert.False(game.Shown("Canvas/TutorialMissionsScreen"));
			game.Do("key Space");
			Assert.False(game.Shown("Canvas/MainMenuScreen"));
			game.Do("key Space");
			Assert.True(game.Shown("Canvas/MainMenuScreen"));

			// The wheel zooms the arena camera, but not over the UI.
			Transform camera = Headless.FindByPath("Arena/CameraSupport/MainCamera").transform;
			// One scroll notch over the ground brings the camera to z -20, and the same scroll
			// over a menu button leaves it there.
			game.Do("scroll 1 Arena/Ground");
			Assert.Equal(-20f, camera.localPosition.z);
			game.Do("scroll 1 MainMenuScreen/TutorialButton");
			Assert.Equal(-20f, camera.localPosition.z);
			game.Do("UnlockMissions", "click AIEditorButton");
			Transform nodes = Headless.FindByPath("AIEditorScreen/AIViewer/Nodes").transform;
			float scale = nodes.localScale.x;
			// In the AI editor, one scroll over the viewer enlarges the node graph by 0.1.
			game.Do("scroll 1 AIEditorScreen/AIViewer");
			Assert.Equal(scale + 0.1f, nodes.localScale.x, 3);

			// A line whose argument doesn't convert is refused; the game goes on. The music loops.
			Assert.False(HeadlessPlayer.Execute("send TutorialManager WaitForVisibility Canvas true"));
			game.Do("wait 61");
			Assert.True(Headless.FindByPath("AudioManager/bgmAudioSrc").GetComponent<AudioSource>().isPlaying);
		}

		[Fact]
		public void MissionListsUnlockInOrderAndShowTestMissionsInDebugMode()
		{
			using var game = new Game();
			game.Do("click TutorialButton");
			// Only the first tutorial is open at the start, and only open rows show their game
			// type; a locked row's label is empty.
			Assert.True(game.Interactable(Tutorials + "First steps"));
			Assert.Equal("[BestScore]", game.Text(Tutorials + "First steps/gameTypeLabel"));
			Assert.False(game.Interactable(Tutorials + "First fight"));
			Assert.Equal("", game.Text(Tutorials + "First fight/gameTypeLabel"));

			// Debug mode adds the test missions, such as Sandbox, to the offline list.
			game.Do("UnlockMissions", "Debug", "click TutorialMissionsScreen/BackButton", "click OfflineMissionsButton");
			Assert.Contains("OfflineMissionsScreen/MissionList/elementTableRT/Sandbox/missionNameLabel: Sandbox", game.Screen);
			Assert.Equal("[Domination]", game.Text("OfflineMissionsScreen/MissionList/elementTableRT/Hotspots/gameTypeLabel"));
		}

		[Fact]
		public void TheLastTutorialUnlocksTheEditorAndALostMissionOffersARetry()
		{
			using var game = new Game();
			// Marking the first two tutorials as won makes Your own AI playable; winning it opens
			// the editor and the offline missions.
			foreach (Mission mission in TutorialMissionStorageManager.Instance.GetObjects().GetRange(0, 2))
				GladiabotsPlayerStatManager.Instance.SetStat(mission.GetVictoryCountStatKey(), 1);
			game.Do("click TutorialButton", "click \"Your own AI\"", "click PlayButton", "wait 31");
			Assert.Equal("VICTORY", game.Text("Canvas/GameOverPanel/titleLabel"));
			game.Do("click TutorialPanel/NextButton", "click GameOverPanel/BackButton", "click TutorialMissionsScreen/BackButton");
			Assert.True(game.Interactable("Canvas/MainMenuScreen/AIEditorButton"));
			Assert.True(game.Interactable("Canvas/MainMenuScreen/OfflineMissionsButton"));

			// With an idle AI the bot can't win the duel.
			AI idle = PlayerAIStorageManager.Instance.GetObjects()[0];
			// Removing every node but the root leaves the player's first AI doing nothing.
			idle.Nodes.RemoveAll(n => n.Type != AINodeType.Root);
			game.Do("click OfflineMissionsButton", "click Duel", "click PlayButton", "wait 61");
			Assert.Equal("DEFEAT", game.Text("Canvas/GameOverPanel/titleLabel"));
			Assert.False(game.Interactable("Canvas/GameOverPanel/NextLevelButton"));
			Assert.True(game.Shown("Canvas/GameOverPanel/RetryButton"));
			// Retry resets the match and counts a second launch of the mission.
			game.Do("click RetryButton");
			Assert.True(GladiabotsGame.Instance.IsReset);
			Assert.Equal(2, GladiabotsGame.Instance.Mission.GetLaunchCount());
		}

		[Fact]
		public void AReplayHasNoTimerAndAVictoryGoesBackToTheMissions()
		{
			using var game = new Game();
			// Reducing the CPU AI named Game to its root leaves the enemy idle, so the duel is won
			// within 40 s.
			CPUAIStorageManager.Instance.GetObject("Game").Nodes.RemoveAll(n => n.Type != AINodeType.Root);
			game.Do("UnlockMissions", "click TutorialButton", "click TutorialMissionsScreen/BackButton", "click OfflineMissionsButton", "click Duel", "click PlayButton", "wait 40");
			Assert.Equal("VICTORY", game.Text("Canvas/GameOverPanel/titleLabel"));
			Assert.True(game.Shown("Canvas/GameOverPanel/ReplayButton"));

			// A replay has no timeout and no timer. When it ends, the game returns to the offline
			// missions instead of keeping the game over panel.
			game.Do("click ReplayButton");
			Assert.Equal(0, GladiabotsGame.Instance.Match.Timeout);
			Assert.False(game.Shown("Canvas/GameScreen/Timer"));
			game.Do("click PlayButton", "wait 40");
			Assert.True(GladiabotsGame.Instance.IsGameOver);
			Assert.False(game.Shown("Canvas/GameOverPanel"));
			Assert.True(game.Shown("Canvas/OfflineMissionsScreen"));
		}

		[Fact]
		public void TimeControlsAndRestartChangeTheRunningMatch()
		{
			using var game = new Game();
			game.Do("UnlockMissions", "click TutorialButton", "click TutorialMissionsScreen/BackButton", "click OfflineMissionsButton", "click Duel", "click PlayButton", "wait 1");
			int turn = GladiabotsGame.Instance.CurrentTurn;
			// After one second of play, at least 9 turns are expected to have run.
			Assert.True(turn >= 9);
			game.Do("click PauseButton", "wait 1");
			Assert.Equal(turn, GladiabotsGame.Instance.CurrentTurn);
			// Slow motion sets the time scale to 0.2, fast forward sets it to 5, and play sets it
			// back to 1.
			game.Do("click SlowMotionButton");
			Assert.Equal(0.2f, Time.timeScale);
			game.Do("click FastForwardButton");
			Assert.Equal(5f, Time.timeScale);
			game.Do("click PlayButton");
			Assert.Equal(1f, Time.timeScale);
			// Restart resets the game and counts a second launch of the mission.
			game.Do("click RestartButton");
			Assert.True(GladiabotsGame.Instance.IsReset);
			Assert.Equal(2, GladiabotsGame.Instance.Mission.GetLaunchCount());
		}

		[Fact]
		public void ClickingABotSelectsItAndTheDebuggerShowsItsAI()
		{
			using var game = new Game();
			// Bot viewers are named by type, player and ID, as in Bot_P1#1; after a 0.1 s wait,
			// the debugger shows the selected bot's AI.
			game.Do("UnlockMissions", "click TutorialButton", "click TutorialMissionsScreen/BackButton", "click OfflineMissionsButton", "click Duel", "click PlayButton", "click Bot_P1#1", "wait 0.1");
			Assert.Equal("Bot_P1#1", GladiabotsGame.Instance.SelectedBotViewer.name);
			Assert.Equal("My AI", game.Text("AIDebugger/Nodes/AINodeViewer_0/Title"));
			Assert.Contains("AIDebugger/Nodes/AINodeViewer_5: IsValid", game.Screen);
			Assert.True(game.Shown("Bot_P1#1/rangesContainerRectTfm"));
			Assert.True(game.Shown("Bot_P1#1/selectionMarkerRT"));
			Assert.True(game.Shown("Bot_P1#1/targetLine"));
			// The action icon's sprite is named after the bot's current action.
			Assert.Equal("MoveToward", Headless.FindByPath("Bot_P1#1/actionIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
			// The debugger is read-only: its links have no delete button.
			Assert.True(game.Shown("AIDebugger/Nodes/AINodeViewer_0/Outputs/#0/Link"));
			Assert.False(game.Shown("AIDebugger/Nodes/AINodeViewer_0/Outputs/#0/Link/DeleteIcon/DeleteButton"));

			// The enemy bot can't be selected outside debug mode.
			game.Do("click Bot_P2#2");
			Assert.Equal("Bot_P1#1", GladiabotsGame.Instance.SelectedBotViewer.name);

			// Edit AI opens the same AI in the editor.
			game.Do("click EditAIButton");
			Assert.Equal("My AI", game.Text("AIEditorScreen/AIViewer/Nodes/AINodeViewer_0/Title"));
			// Testing the AI reloads the mission's match; a second click on a bot unselects it.
			game.Do("click TestAIButton");
			Assert.Null(GladiabotsGame.Instance.SelectedBotViewer);
			game.Do("click Bot_P1#1", "click Bot_P1#1");
			Assert.Null(GladiabotsGame.Instance.SelectedBotViewer);
		}

		[Fact]
		public void AdsAreCountedEveryFewLaunches()
		{
			using var game = new Game();
			game.Do("UnlockMissions", "click TutorialButton", "click TutorialMissionsScreen/BackButton", "click OfflineMissionsButton");
			// After six launches of Duel, each left at once, one ad has been counted, recorded at
			// a total of 5 launches.
			for (int i = 0; i < 6; i++)
				game.Do("click Duel", "click GameScreen/BackButton");
			Assert.Equal(1, GladiabotsPlayerStatManager.Instance.GetStatInt(GladiabotsPlayerStatManager.AdsDisplayCount));
			Assert.Equal(5, GladiabotsPlayerStatManager.Instance.GetStatInt(GladiabotsPlayerStatManager.PreviousAdsDisplayTotalMissionLaunchCount));
		}
	}
}
