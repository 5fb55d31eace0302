/*
 * Match screen. The mission overload of Init may show an ad, builds a Match and passes it to the
 * match overload. That overload loads the match into the game, sets the objective texts and the
 * timer and score visibility, hides the game over panel and shows the screen. Update polls the
 * running match every frame, rewriting the timer and score labels only when the shown value
 * changes. Hiding the screen stops the game, and a restart stops it and runs Init again without
 * the intro. The play, pause and speed buttons forward to the game.
 */
using GARVINOR.Games.Gladiabots;
using GARVINOR.Plugins.Advertisement;
using GARVINOR.Plugins.Analytics;
using GARVINOR.Plugins.Camera;
using GARVINOR.Plugins.String;
using GARVINOR.Plugins.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class GameScreen : GladiabotsUIScreen
	{
		[SerializeField] private string tutorialBGMName;
		[SerializeField] private Animator aiDebuggerAnim;
		[SerializeField] private Text objectiveLabel;
		[SerializeField] private RectTransform objectiveIntro;
		[SerializeField] private Text objectiveIntroLabel;
		[SerializeField] private RectTransform timerRectTfm;
		[SerializeField] private Text timerLabel;
		[SerializeField] private Animator timerAnimator;
		[SerializeField] private RectTransform scoreRectTfm;
		[SerializeField] private Text team1Score;
		[SerializeField] private Text team2Score;
		[SerializeField] private RectTransform tipsGroup;
		[SerializeField] private Text tipsLabel;
		[SerializeField] private int adsMissionLaunchPeriod;
		[SerializeField] private int adsMinCompleteMissionID;

		/// <summary>Set by Init: a won match goes straight back to the missions instead of the game over panel.</summary>
		public bool QuitOnVictory { get; private set; }

		private Mission mission;
		private Match match;
		/// <summary>
		/// The -1 starting values make the first Update comparison differ from a real reading, so
		/// the labels get written. They are not reset by Init.
		/// </summary>
		private int previousTimerMinutes = -1;
		private int previousTimerSeconds = -1;
		private int previousP1Score = -1;
		private int previousP2Score = -1;
		

		public void Init(Mission mission, bool canChangeAI = true, bool displayIntro = true, bool keepSameAI = false, bool includeTimer = true, bool quitOnVictory = false)
		{
			int missionLaunchCount = mission.GetLaunchCount();
			int totalMissionLaunchCount = GladiabotsPlayerStatManager.Instance.GetStatInt("TotalMissionLaunchCount", 0);
			int previousAdsDisplayCount = GladiabotsPlayerStatManager.Instance.GetStatInt("PreviousAdsDisplayTotalMissionLaunchCount", 0);
			// An ad needs a mission ID of at least adsMinCompleteMissionID, a launch count of at
			// least 1, and at least adsMissionLaunchPeriod total launches since the last ad.
			// DisplayAds runs only when all of that holds. Example: with a period of 3 and the
			// last ad at a total of 10, a total of 12 fails and 13 passes, and 13 is then stored.
			if (mission.ID >= adsMinCompleteMissionID
				&& missionLaunchCount >= 1
				&& totalMissionLaunchCount >= previousAdsDisplayCount + adsMissionLaunchPeriod
				&& AdvertisementManager.Instance.DisplayAds())
			{
				GladiabotsPlayerStatManager.Instance.SetStat("PreviousAdsDisplayTotalMissionLaunchCount", totalMissionLaunchCount);
				GladiabotsPlayerStatManager.Instance.IncrementStat("AdsDisplayCount", 1);
				AnalyticsManager.Instance.CustomEvent("AdsDisplay", null);
			}

			Match match = new Match(mission, canChangeAI, keepSameAI);
			// A timeout of 0 turns the timer off: its panel is hidden and Update skips the
			// countdown.
			if (!includeTimer)
				match.Timeout = 0;
			// Only this overload sets QuitOnVictory; calling the match overload directly keeps the
			// previous value.
			QuitOnVictory = quitOnVictory;
			Init(match, mission, displayIntro);
		}

		public void Init(Match match, Mission mission = null, bool displayIntro = true)
		{
			this.mission = mission;
			this.match = match;

			GladiabotsGame.Instance.LoadMatch(this.match, this.mission);

			// The mission's introduction override wins when it is set; otherwise the victory
			// condition's name is shown.
			string objective = (this.mission != null && !this.mission.IntroductionOverride.IsNullOrEmpty()) ? this.mission.IntroductionOverride : this.match.VictoryCondition.ToString();
			objectiveLabel.text = objective;

			objectiveIntro.Hide();
			objectiveIntro.SetVisibility(displayIntro);
			if (displayIntro)
				objectiveIntroLabel.text = objective;

			timerRectTfm.SetVisibility(this.match.Timeout > 0);
			scoreRectTfm.SetVisibility(this.match.VictoryCondition == GladiabotsGame.VictoryCondition.BestScore);

			GameOverPanel.Instance.Hide();

			Show();

			// The title is set last, to the mission name, or hidden when there is no mission.
			ScreenTitle.Instance.SetTitle(mission != null ? mission.Name : null);
		}

		protected override string GetBGMName()
		{
			if (mission != null && mission.IsTutorialMission())
				return tutorialBGMName;

			return base.GetBGMName();
		}

		protected override void PostHide()
		{
			base.PostHide();

			// Leaving the screen always stops the running game.
			GladiabotsGame.Instance.StopGame();
		}

		public void OnRestartButtonClick()
		{
			RestartGame();
		}

		public void RestartGame()
		{
			GladiabotsGame.Instance.StopGame();
			// With a mission, a fresh Match is built with AI changes and intro off, and
			// QuitOnVictory falls back to false; without one, the same Match object is loaded
			// again.
			if (mission != null)
				Init(mission, false, false);
			else
				Init(match, null, false);
		}

		public void OnPlayButtonClick()
		{
			GladiabotsGame.Instance.Resume();
		}

		public void OnPauseButtonClick()
		{
			GladiabotsGame.Instance.Pause();
		}

		public void OnSlowMotionButtonClick()
		{
			GladiabotsGame.Instance.SlowMotion();
		}

		public void OnFastForwardButtonClick()
		{
			GladiabotsGame.Instance.FastForward();
		}

		public void OnAIDebuggerMouseUp()
		{
			// A release that ends a camera drag does not toggle the debugger, and on mobile only a
			// single touch does.
			if (CameraController.Instance.IsDragging || CameraController.Instance.WasDraggingOnPreviousFrame)
				return;

			if (Application.isMobilePlatform && Input.touchCount != 1)
				return;

			aiDebuggerAnim.SetTrigger("ToggleSize");
		}

		public void OnEditAIButtonClick()
		{
			AI ai = null;
			// The AI of the selected bot is edited, or player 1's AI when no bot is selected;
			// passing the mission lets the editor's test button rerun it.
			if (GladiabotsGame.Instance.SelectedBotViewer != null)
			{
				ai = GladiabotsGame.Instance.SelectedBotViewer.Bot.AI;
			}
			else
			{
				ai = match.Player1AI;
			}

			AIEditorScreen aiEditorScreen = UIScreenManager.Instance.GetScreen<AIEditorScreen>();
			aiEditorScreen.Init(ai, mission);
		}

		public void OnBackButtonClick()
		{
			// Tutorial missions return to the tutorial list; every other case, including no
			// mission, returns to the offline missions.
			if (mission != null && mission.IsTutorialMission())
				UIScreenManager.Instance.GetScreen<TutorialMissionsScreen>().Show();
			else
				UIScreenManager.Instance.GetScreen<OfflineMissionsScreen>().Show();
		}

		private void Update()
		{
			if (GladiabotsGame.Instance.Match.Timeout > 0)
			{
				// Remaining milliseconds: the full timeout while the game is reset, otherwise the
				// timeout minus the current turn time.
				long remainingTime = GladiabotsGame.Instance.Match.Timeout;
				if (!GladiabotsGame.Instance.IsReset)
					remainingTime -= GladiabotsGame.Instance.GetCurrentTurnTime();

				// Adding 0.999 rounds up to whole seconds. For example, 1500 ms shows 00:02 and
				// 1000 ms shows 00:01, so 00:00 appears only once no time is left.
				double timeSec = remainingTime / 1000.0 + 0.999;
				TimeSpan t = TimeSpan.FromSeconds(timeSec);
				if (t.Minutes != previousTimerMinutes || t.Seconds != previousTimerSeconds)
				{
					timerLabel.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
					previousTimerMinutes = t.Minutes;
					previousTimerSeconds = t.Seconds;
				}
				// The animator receives the raw milliseconds every frame, unlike the label, which
				// changes only with the shown value.
				timerAnimator.SetInteger("remainingTime", (int)remainingTime);
			}
			if (GladiabotsGame.Instance.Match.VictoryCondition == GladiabotsGame.VictoryCondition.BestScore)
			{
				// Only players 1 and 2 are read, and only under the BestScore victory condition.
				int p1Score = GladiabotsGame.Instance.GetPlayerScore(1);
				if (p1Score != previousP1Score)
				{
					team1Score.text = p1Score.ToString();
					previousP1Score = p1Score;
				}
				int p2Score = GladiabotsGame.Instance.GetPlayerScore(2);
				if (p2Score != previousP2Score)
				{
					team2Score.text = p2Score.ToString();
					previousP2Score = p2Score;
				}
			}
		}
	}
}
