// Builds matches for the rule tests: maps, AIs and bot configs, loaded the way GameScreen loads a match.
using System.Collections.Generic;
using System.Linq;
using GARVINOR.Games.Gladiabots;
using GARVINOR.Plugins.DeterministGame;
using GARVINOR.Plugins.UI;
using GARVINOR.Plugins.Vector;
using UnityEngine;

namespace Gladiabots.Tests
{
	public static class Arena
	{
		/// <summary>
		/// Builds one map entity on the ground plane: y is always 0, so x and z place it, and
		/// player is the owning side's ID.
		/// </summary>
		public static Map.EntityData At(EntityType type, int player, long x, long z)
		{
			return new Map.EntityData { Type = type, PlayerID = player, Position = new Vector3L(x, 0, z) };
		}

		/// <summary>
		/// Returns an Object.Instantiate copy of the "Player" config, so the change callback edits
		/// the copy and not the object GetBotConfig returns; with no callback, the copy is returned
		/// as is.
		/// </summary>
		public static BotConfig Config(System.Action<BotConfig> change = null)
		{
			BotConfig config = Object.Instantiate(GladiabotsGame.Instance.GetBotConfig("Player"));
			change?.Invoke(config);
			return config;
		}

		/// <summary>
		/// The root always gets ID 0, and outputs are the IDs of the nodes it leads to, so Root(1)
		/// pairs with a node built with id 1.
		/// </summary>
		public static AINode Root(params int[] outputs)
		{
			var node = new AINode(AINodeType.Root, Vector2.zero) { ID = 0 };
			node.OutputIDs.AddRange(outputs);
			return node;
		}

		public static AINode Act(int id, AINodeAction action, AINodeTargetType target = AINodeTargetType.Self, AINodeTargetSelector selector = AINodeTargetSelector.Closest, params AINodeTargetFilter[] filters)
		{
			var node = new AINode(AINodeType.Action, Vector2.zero) { ID = id, Action = action, TargetType = target, TargetSelector = selector };
			node.TargetFilters.AddRange(filters);
			return node;
		}

		/// <summary>
		/// Condition node: outputs lists the IDs to follow from it, and negative sets
		/// NegativeCondition.
		/// </summary>
		public static AINode If(int id, AINodeCondition condition, AINodeTargetType target, int[] outputs, AINodeTargetSelector selector = AINodeTargetSelector.Any, bool negative = false, params AINodeTargetFilter[] filters)
		{
			var node = new AINode(AINodeType.Condition, Vector2.zero) { ID = id, Condition = condition, TargetType = target, TargetSelector = selector, NegativeCondition = negative };
			node.OutputIDs.AddRange(outputs);
			node.TargetFilters.AddRange(filters);
			return node;
		}

		public static AI Ai(params AINode[] nodes)
		{
			var ai = new AI("Test");
			ai.Nodes.AddRange(nodes);
			return ai;
		}

		/// <summary>
		/// Shared AI whose root leads to one Idle action; Load gives it to player 2 when player2 is
		/// null.
		/// </summary>
		public static readonly AI Idle = Ai(Root(1), Act(1, AINodeAction.Idle));

		/// <summary>Loads the match through GameScreen, as a mission does, with the test mission or none.</summary>
		public static void Load(AI player1, AI player2, IEnumerable<Map.EntityData> entities,
			GladiabotsGame.VictoryCondition victory = GladiabotsGame.VictoryCondition.BestScore, long timeout = 0,
			BotConfig config1 = null, BotConfig config2 = null, bool withMission = true)
		{
			var map = new Map();
			map.Entities.AddRange(entities);
			var match = new Match("Test")
			{
				Map = map, VictoryCondition = victory, Timeout = timeout,
				Player1AI = player1, Player2AI = player2 ?? Idle,
				Player1BotConfig = config1 ?? GladiabotsGame.Instance.GetBotConfig("Player"),
				Player2BotConfig = config2 ?? GladiabotsGame.Instance.GetBotConfig("CPU"),
			};
			// With withMission, the first object from TestMissionStorageManager is passed to Init;
			// otherwise Init gets null.
			Mission mission = withMission ? TestMissionStorageManager.Instance.GetObjects()[0] : null;
			UIScreenManager.Instance.GetScreen<GameScreen>().Init(match, mission, false);
		}

		/// <summary>
		/// index counts the player's bots in the order GetPlayerEntities returns them, and
		/// ElementAt throws when it is past the end.
		/// </summary>
		public static Bot Bot(int player, int index = 0)
		{
			return GladiabotsGame.Instance.GetPlayerEntities<Bot>(player).Cast<Bot>().ElementAt(index);
		}

		public static T One<T>() where T : Entity
		{
			// Single throws unless exactly one entity of type T exists, so a test that calls this
			// also checks there is only one.
			return GladiabotsGame.Instance.GetEntities<T>().Cast<T>().Single();
		}

		public static void Play(float seconds)
		{
			// Resumes first, so the waited seconds of headless time advance the match.
			GladiabotsGame.Instance.Resume();
			Headless.Wait(seconds);
		}
	}
}
