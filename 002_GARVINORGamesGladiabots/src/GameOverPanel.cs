/*
 * Shows the end-of-game result and routes the player afterwards. ShowFor stores the finished
 * mission, its successor and the screen to return to, then sets the texts and buttons from the
 * victory flag. The button handlers restart, replay, start the next mission or go back, and each
 * one hides the panel. ShowFor must run before any handler, since the handlers read the stored
 * missions and back screen.
 */
using UnityEngine;
using UnityEngine.UI;
using GARVINOR.Plugins.UI;

namespace GARVINOR.Games.Gladiabots;

public class GameOverPanel : UIPanel
{
    public static GameOverPanel Instance { get; private set; }

    [SerializeField] private Text titleLabel;
    [SerializeField] private string victoryTitle;
    [SerializeField] private string defeatTitle;
    [SerializeField] private Text messageLabel;
    [SerializeField] private string victoryMessage;
    [SerializeField] private string defeatMessage;
    [SerializeField] private Button nextLevelButton;
    [SerializeField] private RectTransform retryButton;
    [SerializeField] private RectTransform replayButton;

    private Mission currentMission;
    private Mission nextMission;
    private GladiabotsUIScreen backScreen;

    public GameOverPanel()
    {
        // Instance is set in the constructor, so the most recently constructed panel is the one
        // reached through it.
        Instance = this;
    }

    public void ShowFor(bool victory, Mission mission)
    {
        currentMission = mission;
        // A null mission also leaves nextMission null.
        nextMission = (mission != null) ? mission.GetNextMission() : null;

        backScreen = UIScreenManager.Instance.GetScreen<OfflineMissionsScreen>();

        // Tutorial missions return to the tutorial list; all others return to the offline missions
        // list.
        if ((mission != null) && mission.IsTutorialMission())
        {
            backScreen = UIScreenManager.Instance.GetScreen<TutorialMissionsScreen>();
        }


        titleLabel.text = (victory) ? victoryTitle : defeatTitle;
        messageLabel.text = (victory) ? victoryMessage : defeatMessage;

        // Next is enabled only after a victory, and then only if there is no next mission or it is
        // unlocked; a win whose next mission is locked leaves the button disabled.
        nextLevelButton.interactable = (victory && ((nextMission == null) || nextMission.IsUnlocked()));
        retryButton.SetVisibility(!victory);
        // Replay is shown only for won missions that are not tutorials.
        replayButton.SetVisibility(victory && (currentMission != null) && (currentMission.IsTutorialMission() == false));

        Show();
    }

    public void OnRetryButtonClick()
    {
        var gameScreen = UIScreenManager.Instance.GetScreen<GameScreen>();
        gameScreen.RestartGame();
        Hide();
    }

    public void OnReplayButtonClick()
    {
        var gameScreen = UIScreenManager.Instance.GetScreen<GameScreen>();
        // Replay reruns the same mission without a timer and with quitOnVictory set.
        gameScreen.Init(currentMission, true, includeTimer: false, quitOnVictory: true);
        Hide();
    }

    public void OnNextLevelButtonClick()
    {
        if (nextMission != null)
        {
            var gameScreen = UIScreenManager.Instance.GetScreen<GameScreen>();
            gameScreen.Init(nextMission, true, includeTimer: true, quitOnVictory: false);
        }
        else if (currentMission != null && currentMission.IsTutorialMission())
        {
            var screen = UIScreenManager.Instance.GetScreen<MainMenuScreen>();
            screen.Show();
        }
        else
        {
            backScreen.Show();
        }

        Hide();
    }

    public void OnBackButtonClick()
    {
        backScreen.Show();
        Hide();
    }
}
