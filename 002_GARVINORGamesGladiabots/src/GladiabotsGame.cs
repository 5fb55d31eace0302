/*
 * Runs a match on top of the deterministic game loop. Loading a match clears the old entities,
 * builds new ones from the match map, counts each player's starting bots and marks the game as
 * reset, and starting the game clears that mark before the base clock runs. After every turn,
 * overlapping bots are pushed apart and held inside the arena, then the match ends if a side has
 * lost all its bots or the timeout has passed. The end is reported to the mission and shown in the
 * UI. The class also looks up bot configs and AI node sprites, and feeds the AI debugger the node
 * statuses of the selected bot every frame.
 */
using System.Collections.Generic;
using GARVINOR.Plugins.DeterministGame;
using GARVINOR.Plugins.UI;
using GARVINOR.Plugins.Vector;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// The match: loads a Match into entities, runs its turns, keeps bots apart and inside the
	/// arena, and ends it when a side is destroyed or the timeout comes, as the victory condition
	/// says. It also holds the game-wide configuration and the selected bot.
	/// </summary>
	public class GladiabotsGame : DeterministGame
	{
		/// <summary>
		/// BestScore: the most balls scored at the timeout wins. Elimination: destroy every enemy
		/// bot before the timeout. Domination: own more hotspots than the enemy at the timeout.
		/// Whatever the condition, a side that loses all its bots loses the match.
		/// </summary>
		public enum VictoryCondition
		{
			BestScore,
			Elimination,
			Domination
		}

		/// <summary>
		/// Set by the constructor, so it points to the most recently built game. The new keyword
		/// hides the base class's Instance.
		/// </summary>
		public static new GladiabotsGame Instance { get; private set; }

		[SerializeField] private GameConfig config;
		[SerializeField] private BotConfig[] botConfigs;
		[SerializeField] private AIViewer aiDebugger;

		/// <summary>
		/// Starting bots per player ID, filled by LoadMatch. Only the keys matter: IsDestroyed uses
		/// them to tell whether a player ever had bots.
		/// </summary>
		private readonly Dictionary<int, int> initialBotCounts = new Dictionary<int, int>();

		public GladiabotsGame()
		{
			Instance = this;
		}

		public GameConfig Config { get { return config; } }
		public bool DebugMode { get; private set; }
		public Match Match { get; private set; }
		public Mission Mission { get; private set; }
		/// <summary>A match is loaded and its clock has not started.</summary>
		public bool IsReset { get; private set; }
		/// <summary>
		/// Set to false by LoadMatch and to true by EndMatch.
		/// </summary>
		public bool IsGameOver { get; private set; }
		public BotViewer SelectedBotViewer { get; private set; }

		public void ToggleDebugMode()
		{
			DebugMode = !DebugMode;
		}

		#region Data

		/// <summary>
		/// Linear search by asset name, where the first match wins. An unknown name logs an error
		/// and returns null.
		/// </summary>
		public BotConfig GetBotConfig(string name)
		{
			for (int i = 0; i < botConfigs.Length; i++)
			{
				if (botConfigs[i].name == name)
					return botConfigs[i];
			}
			Debug.LogErrorFormat("GladiabotsGame.GetBotConfig: no bot config named '{0}'", name);
			return null;
		}

		public List<AI> GetAIs()
		{
			return PlayerAIStorageManager.Instance.GetObjects();
		}

		public List<Blueprint> GetBlueprints()
		{
			return PlayerBlueprintStorageManager.Instance.GetObjects();
		}

		public void SaveBlueprints()
		{
			PlayerBlueprintStorageManager.Instance.SaveObjects();
		}

		/// <summary>The sprite of the config entry that matches, or null (no icon).</summary>
		private static Sprite FindSprite<T>(T[] configs, System.Func<T, bool> matches, System.Func<T, Sprite> sprite)
		{
			// The first matching entry wins, so later duplicates are never reached. An empty array
			// gives null.
			foreach (T config in configs)
				if (matches(config)) return sprite(config);
			return null;
		}

		public Sprite GetActionSprite(AINodeAction action)
		{
			return FindSprite(config.ActionConfigs, c => c.Action == action, c => c.Sprite);
		}

		public Sprite GetConditionSprite(AINodeCondition condition)
		{
			return FindSprite(config.ConditionConfigs, c => c.Condition == condition, c => c.Sprite);
		}

		public Sprite GetTargetTypeSprite(AINodeTargetType targetType)
		{
			return FindSprite(config.TargetTypeConfigs, c => c.TargetType == targetType, c => c.Sprite);
		}

		public Sprite GetTargetSelectorSprite(AINodeTargetSelector targetSelector)
		{
			return FindSprite(config.TargetSelectorConfigs, c => c.TargetSelector == targetSelector, c => c.Sprite);
		}

		public Sprite GetTargetFilterSprite(AINodeTargetFilter targetFilter)
		{
			return FindSprite(config.TargetFilterConfigs, c => c.TargetFilter == targetFilter, c => c.Sprite);
		}

		#endregion

		#region Match

		/// <summary>
		/// The running match is stopped and the selection dropped before the old entities are
		/// cleared, so no turn runs and no viewer stays selected while the match is replaced.
		/// </summary>
		public void LoadMatch(Match match, Mission mission)
		{
			StopGame();
			if (SelectedBotViewer != null)
				SelectedBotViewer.Unselect();

			Match = match;
			Mission = mission;
			IsGameOver = false;

			ClearAllEntities();
			initialBotCounts.Clear();
			foreach (Map.EntityData data in match.Map.Entities)
			{
				switch (data.Type)
				{
					case EntityType.Bot:
						// Any PlayerID other than 1 gets player 2's config and AI. For example, a
						// bot with PlayerID 0 uses Player2BotConfig.
						bool player1 = data.PlayerID == 1;
						new Bot(data.PlayerID, data.Position, player1 ? match.Player1BotConfig : match.Player2BotConfig, player1 ? match.Player1AI : match.Player2AI);
						// Counts bots per owner. For example, three player-2 bots give {2: 3}.
						initialBotCounts[data.PlayerID] = initialBotCounts.TryGetValue(data.PlayerID, out int count) ? count + 1 : 1;
						break;
					case EntityType.Base: new Base(data.PlayerID, data.Position); break;
					case EntityType.Ball: new Ball(data.PlayerID, data.Position); break;
					case EntityType.Hotspot: new Hotspot(data.PlayerID, data.Position); break;
				}
			}
			// The view is drawn once here, so the loaded arena is visible before Play.
			IsReset = true;
			UpdateView();

			// With no mission, neither the launch callback nor a tutorial runs.
			if (mission != null)
			{
				mission.OnLaunch();
				if (mission.IsTutorialMission())
					TutorialManager.Instance.StartMissionTutorial(mission.ID);
			}
		}

		/// <summary>
		/// IsReset is cleared before the base clock starts, so it is already false when the first
		/// turn runs.
		/// </summary>
		public override void StartGame()
		{
			IsReset = false;
			base.StartGame();
		}

		/// <summary>
		/// Sums the scores of all the player's bases. A player with no bases scores 0.
		/// </summary>
		public int GetPlayerScore(int playerID)
		{
			int score = 0;
			foreach (Entity entity in GetPlayerEntities<Base>(playerID))
				score += ((Base)entity).Score;
			return score;
		}

		/// <summary>
		/// Hotspot ownership starts at 0 until a capture happens, so uncaptured hotspots count for
		/// neither player.
		/// </summary>
		private int GetOwnedHotspotCount(int playerID)
		{
			int count = 0;
			foreach (Entity entity in GetEntities<Hotspot>())
				if (((Hotspot)entity).OwnerPlayerID == playerID) count++;
			return count;
		}

		/// <summary>
		/// Repulsion runs before the game-over check, so a match that ends on this turn ends with
		/// its bots already separated and inside the arena.
		/// </summary>
		protected override void PostTurn()
		{
			base.PostTurn();

			RepulseBots();
			CheckGameOver();
		}

		/// <summary>Pushes overlapping bots apart, a few passes at most, then keeps them in the arena.</summary>
		private void RepulseBots()
		{
			List<Entity> bots = GetEntities<Bot>();
			// Each pass checks every unordered pair once (4 bots give 6 pairs). The loop stops
			// early after a pass that moves nothing. With a maximum of 0 iterations, bots are only
			// clamped.
			for (int iteration = 0; iteration < config.BotsRepulsionMaxIterations; iteration++)
			{
				bool repulsed = false;
				for (int i = 0; i < bots.Count; i++)
				{
					for (int j = i + 1; j < bots.Count; j++)
						repulsed |= Repulse((Bot)bots[i], (Bot)bots[j]);
				}
				if (!repulsed)
					break;
			}

			// Only x and z are clamped, and y is left as it is. Integer halving means an ArenaSize
			// of 21001 gives a bound of ±10500.
			long halfArena = config.ArenaSize / 2;
			foreach (Entity bot in bots)
			{
				bot.Position.x = System.Math.Max(-halfArena, System.Math.Min(halfArena, bot.Position.x));
				bot.Position.z = System.Math.Max(-halfArena, System.Math.Min(halfArena, bot.Position.z));
			}
		}

		/// <summary>
		/// The radii depend on whether each bot is moving. This returns false when the distance
		/// between the bots is at least the sum of their radii, meaning they are not overlapping.
		/// </summary>
		private bool Repulse(Bot a, Bot b)
		{
			long radii = (a.IsMoving() ? a.Config.MovingCollisionRadius : a.Config.StaticCollisionRadius)
				+ (b.IsMoving() ? b.Config.MovingCollisionRadius : b.Config.StaticCollisionRadius);
			Vector3L delta = a.Position - b.Position;
			long overlap = radii - delta.Magnitude();
			if (overlap <= 0)
				return false;
			// Bots at the same spot get a fixed x axis, and the lower ID is pushed toward +x. This
			// keeps the split deterministic and avoids giving a zero vector a magnitude.
			if (delta == Vector3L.zero)
				delta = new Vector3L(a.ID < b.ID ? 1000 : -1000, 0, 0);
			// The +1 makes the two pushes together exceed the overlap: an overlap of 401 gives 201
			// + 201. Each push is capped left to right in long arithmetic. With a speed of 2000, a
			// TurnDuration of 100 and a multiplier of 1, the cap is 2000 * 100 / 1000 = 200, so an
			// overlap of 400 yields min(201, 200) = 200.
			long aPush = System.Math.Min(overlap / 2 + 1, a.Config.RepulsionMoveSpeed * TurnDuration / 1000 * config.BotsRepulsionForceMultiplier);
			long bPush = System.Math.Min(overlap / 2 + 1, b.Config.RepulsionMoveSpeed * TurnDuration / 1000 * config.BotsRepulsionForceMultiplier);
			a.Position = a.Position + delta.WithMagnitude(aPush);
			b.Position = b.Position - delta.WithMagnitude(bPush);
			return true;
		}

		private void CheckGameOver()
		{
			// Victory is from player 1's view. If only player 2 is wiped out, player 1 wins. If
			// both sides are wiped out in the same turn, it counts as a defeat.
			bool player1Destroyed = IsDestroyed(1), player2Destroyed = IsDestroyed(2);
			if (player1Destroyed || player2Destroyed)
			{
				EndMatch(player2Destroyed && !player1Destroyed);
				return;
			}

			// A timeout of 0 or below means the match never ends on time.
			if (Match.Timeout > 0 && GetCurrentTurnTime() >= Match.Timeout)
			{
				switch (Match.VictoryCondition)
				{
					// The comparisons are strict, so ties are defeats. Elimination at the timeout
					// is also a defeat, since the enemy still has bots.
					case VictoryCondition.BestScore: EndMatch(GetPlayerScore(1) > GetPlayerScore(2)); break;
					case VictoryCondition.Domination: EndMatch(GetOwnedHotspotCount(1) > GetOwnedHotspotCount(2)); break;
					default: EndMatch(false); break;
				}
			}
		}

		/// <summary>A player who started with bots and has none left.</summary>
		private bool IsDestroyed(int playerID)
		{
			return initialBotCounts.ContainsKey(playerID) && GetPlayerEntities<Bot>(playerID).Count == 0;
		}

		/// <summary>
		/// The scores are read after the game stops, and the mission receives the final turn time
		/// and both scores.
		/// </summary>
		private void EndMatch(bool victory)
		{
			IsGameOver = true;
			StopGame();
			Debug.LogFormat("Game over: {0} ({1} - {2})", victory ? "victory" : "defeat", GetPlayerScore(1), GetPlayerScore(2));

			if (Mission != null)
				Mission.OnGameOver(victory, GetCurrentTurnTime(), GetPlayerScore(1), GetPlayerScore(2));

			// A victory on a screen set to QuitOnVictory leaves that screen without showing the
			// panel. Every other outcome shows the game-over panel.
			GameScreen gameScreen = UIScreenManager.Instance.GetScreen<GameScreen>();
			if (victory && gameScreen.QuitOnVictory)
				gameScreen.OnBackButtonClick();
			else
				GameOverPanel.Instance.ShowFor(victory, Mission);
		}

		/// <summary>
		/// The base update runs first, so IsRunning reflects this frame.
		/// </summary>
		protected override void Update()
		{
			base.Update();

			// The arena shows before Play and after the end too.
			if (!IsRunning && Match != null)
				UpdateView();

			// The debugger is refreshed every frame a bot is selected, whether or not the match is
			// running.
			if (SelectedBotViewer != null)
				aiDebugger.UpdateNodesAppearanceFromStatuses(SelectedBotViewer.Bot.NodeStatusesByID);
		}

		#endregion

		#region Selection

		/// <summary>
		/// The previous viewer is unselected first. The botViewer argument must not be null,
		/// because its Bot is read right away.
		/// </summary>
		public void SelectBotViewer(BotViewer botViewer)
		{
			if (SelectedBotViewer != null)
				SelectedBotViewer.Unselect();

			SelectedBotViewer = botViewer;
			aiDebugger.LoadAI(botViewer.Bot.AI, true, true, true);
		}

		/// <summary>
		/// Calls for a viewer that isn't the selected one are ignored, so an outdated unselect
		/// cannot unload the AI of the bot that is now selected.
		/// </summary>
		public void UnselectBotViewer(BotViewer botViewer)
		{
			if (SelectedBotViewer != botViewer)
				return;

			SelectedBotViewer = null;
			aiDebugger.UnloadAI();
		}

		#endregion
	}
}
