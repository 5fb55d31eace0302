/*
 * Holds the serialized data of one AI graph node and answers which choices the editor may offer
 * for it. Those choices cascade: the node type and action give the target types, the target type
 * gives the conditions and selectors, and the selectors gate the filter categories and their
 * filters. At each step, entries marked Disabled in the game's config are dropped. Results keep
 * the order of the config lists, not the order of the local arrays.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// One node of an AI graph. Root and neutral nodes only lead on to their outputs; a condition
	/// checks its target and leads on when it holds; an action is what a bot does with its target.
	/// The editor edits a copy and writes it back with Copy.
	/// </summary>
	[Serializable]
	public class AINode
	{
		/// <summary>
		/// Set by AI.AddNode to one more than the highest ID in the graph; other nodes point to it
		/// through OutputIDs.
		/// </summary>
		[JsonProperty] public int ID { get; set; }
		[JsonProperty] public AINodeType Type { get; set; }
		[JsonProperty] public Vector2 Position { get; set; }
		[JsonProperty] public AINodeAction Action { get; set; }
		[JsonProperty] public AINodeCondition Condition { get; set; }
		[JsonProperty] public bool NegativeCondition { get; set; }
		[JsonProperty] public AINodeTargetType TargetType { get; set; }
		[JsonProperty] public AINodeTargetSelector TargetSelector { get; set; }
		[JsonProperty] public List<AINodeTargetFilter> TargetFilters = new List<AINodeTargetFilter>();
		/// <summary>
		/// Bot.VisitOutputs walks these in list order and stops at the first output that succeeds,
		/// so the order sets priority.
		/// </summary>
		[JsonProperty] public List<int> OutputIDs = new List<int>();

		public AINode()
		{
		}

		/// <summary>
		/// ID stays 0 until AI.AddNode assigns one.
		/// </summary>
		public AINode(AINodeType type, Vector2 position)
		{
			Type = type;
			Position = position;
		}

		/// <summary>
		/// The ID is copied too, and both lists are rebuilt, so later edits to this node's lists
		/// leave the source's lists unchanged.
		/// </summary>
		public void Copy(AINode node)
		{
			ID = node.ID;
			Type = node.Type;
			Position = node.Position;
			Action = node.Action;
			Condition = node.Condition;
			NegativeCondition = node.NegativeCondition;
			TargetType = node.TargetType;
			TargetSelector = node.TargetSelector;
			TargetFilters = new List<AINodeTargetFilter>(node.TargetFilters);
			OutputIDs = new List<int>(node.OutputIDs);
		}

		/// <summary>
		/// Self-links and repeated IDs are refused. Longer cycles are not checked here; Bot.Visit
		/// skips nodes already checked during a run.
		/// </summary>
		public void LinkTo(AINode node)
		{
			if (node != this && !OutputIDs.Contains(node.ID))
				OutputIDs.Add(node.ID);
		}

		/// <summary>
		/// List.Remove drops only the first match, which is enough because LinkTo keeps IDs unique;
		/// an absent ID changes nothing.
		/// </summary>
		public void Unlink(int nodeID)
		{
			OutputIDs.Remove(nodeID);
		}

		/// <summary>Whether the node aims at another entity than its bot.</summary>
		public bool HasTargeting()
		{
			// Also false when the stored TargetType is no longer offered, for instance after the
			// action changed or the type was disabled in config.
			return (Type == AINodeType.Action || Type == AINodeType.Condition)
				&& TargetType != AINodeTargetType.Self
				&& GetValidTargetTypes().Contains(TargetType);
		}

		#region Valid values

		/// <summary>
		/// Read on every call, so disabled flags follow the current config.
		/// </summary>
		private static GameConfig Config { get { return GladiabotsGame.Instance.Config; } }

		/// <summary>
		/// These shared arrays are returned as they are, so callers must not modify them.
		/// </summary>
		private static readonly AINodeTargetType[] Everything = { AINodeTargetType.Self, AINodeTargetType.Ally, AINodeTargetType.Enemy, AINodeTargetType.AllyBase, AINodeTargetType.EnemyBase, AINodeTargetType.Ball, AINodeTargetType.Hotspot };
		private static readonly AINodeTargetType[] Elsewhere = { AINodeTargetType.Ally, AINodeTargetType.Enemy, AINodeTargetType.AllyBase, AINodeTargetType.EnemyBase, AINodeTargetType.Ball, AINodeTargetType.Hotspot };
		private static readonly AINodeTargetType[] Bots = { AINodeTargetType.Self, AINodeTargetType.Ally, AINodeTargetType.Enemy };

		/// <summary>The target types an action can aim at.</summary>
		public static AINodeTargetType[] GetActionTargetTypes(AINodeAction action)
		{
			// Actions with no target, such as Idle, reach the default case and get an empty array.
			switch (action)
			{
				case AINodeAction.MoveToward:
				case AINodeAction.FleeFrom: return Elsewhere;
				case AINodeAction.Attack: return new[] { AINodeTargetType.Enemy };
				case AINodeAction.Grab: return new[] { AINodeTargetType.Ball };
				case AINodeAction.ScoreTo: return new[] { AINodeTargetType.AllyBase };
				case AINodeAction.Capture: return new[] { AINodeTargetType.Hotspot };
				default: return new AINodeTargetType[0];
			}
		}

		/// <summary>The target types a condition can check.</summary>
		public static AINodeTargetType[] GetConditionTargetTypes(AINodeCondition condition)
		{
			// Every other condition, such as the health, shield, ball or hotspot checks, applies
			// to bots only.
			switch (condition)
			{
				case AINodeCondition.IsAtShortRange:
				case AINodeCondition.IsAtMediumRange:
				case AINodeCondition.IsAtLongRange:
				case AINodeCondition.IsOutOfRange: return Elsewhere;
				case AINodeCondition.Exists: return new[] { AINodeTargetType.Ally, AINodeTargetType.Enemy, AINodeTargetType.Ball, AINodeTargetType.Hotspot };
				default: return Bots;
			}
		}

		public List<AINodeAction> GetValidActions()
		{
			var list = new List<AINodeAction>();
			foreach (AINodeActionConfig config in Config.ActionConfigs)
				if (!config.Disabled) list.Add(config.Action);
			return list;
		}

		/// <summary>The enabled conditions that apply to the chosen target type.</summary>
		public List<AINodeCondition> GetValidConditions()
		{
			var list = new List<AINodeCondition>();
			// A condition is offered only if its target types include the node's current
			// TargetType, so changing the target can remove it.
			foreach (AINodeConditionConfig config in Config.ConditionConfigs)
				if (!config.Disabled && Array.IndexOf(GetConditionTargetTypes(config.Condition), TargetType) >= 0)
					list.Add(config.Condition);
			return list;
		}

		/// <summary>An action node offers the targets of its action; a condition node every target, its condition being chosen after.</summary>
		public List<AINodeTargetType> GetValidTargetTypes()
		{
			// Root and neutral nodes get an empty array, so they get no target types, selectors or
			// filters.
			AINodeTargetType[] allowed = Type == AINodeType.Action ? GetActionTargetTypes(Action)
				: Type == AINodeType.Condition ? Everything : new AINodeTargetType[0];
			var list = new List<AINodeTargetType>();
			foreach (AINodeTargetTypeConfig config in Config.TargetTypeConfigs)
				if (!config.Disabled && Array.IndexOf(allowed, config.TargetType) >= 0)
					list.Add(config.TargetType);
			return list;
		}

		/// <summary>Selectors choose among several candidates: none for Self or a base.</summary>
		public List<AINodeTargetSelector> GetValidTargetSelectors()
		{
			var list = new List<AINodeTargetSelector>();
			// An invalid target type offers no selector, which in turn hides every filter.
			if (!GetValidTargetTypes().Contains(TargetType))
				return list;
			bool bots = TargetType == AINodeTargetType.Ally || TargetType == AINodeTargetType.Enemy;
			bool things = TargetType == AINodeTargetType.Ball || TargetType == AINodeTargetType.Hotspot;
			foreach (AINodeTargetSelectorConfig config in Config.TargetSelectorConfigs)
			{
				// Allies and enemies accept every enabled selector except None; balls and hotspots
				// accept only Any, Closest and Furthest; Self and bases match neither rule.
				bool byPosition = config.TargetSelector == AINodeTargetSelector.Any
					|| config.TargetSelector == AINodeTargetSelector.Closest
					|| config.TargetSelector == AINodeTargetSelector.Furthest;
				if (!config.Disabled && config.TargetSelector != AINodeTargetSelector.None && (bots || (things && byPosition)))
					list.Add(config.TargetSelector);
			}
			return list;
		}

		/// <summary>Bots can be filtered by range, ball, health, shield and hotspot; balls by range and hotspot; hotspots by range.</summary>
		public List<AINodeTargetFilterCategory> GetValidTargetFilterCategories()
		{
			var list = new List<AINodeTargetFilterCategory>();
			// Without a selector there are no filters either, so Self and bases can never be
			// filtered.
			if (GetValidTargetSelectors().Count == 0)
				return list;
			foreach (AINodeTargetFilterCategoryConfig config in Config.TargetFilterCategoryConfigs)
			{
				// Example: for a Ball, Range and Hotspot apply and Health does not; for a Hotspot,
				// only Range applies.
				bool applies = TargetType == AINodeTargetType.Ally || TargetType == AINodeTargetType.Enemy
					|| config.Category == AINodeTargetFilterCategory.Range
					|| (TargetType == AINodeTargetType.Ball && config.Category == AINodeTargetFilterCategory.Hotspot);
				if (!config.Disabled && applies)
					list.Add(config.Category);
			}
			return list;
		}

		public List<AINodeTargetFilter> GetValidTargetFilters()
		{
			var list = new List<AINodeTargetFilter>();
			List<AINodeTargetFilterCategory> categories = GetValidTargetFilterCategories();
			// Filters are collected category by category in config order, and each filter's own
			// disabled flag is checked as well.
			foreach (AINodeTargetFilterCategoryConfig config in Config.TargetFilterCategoryConfigs)
			{
				if (!categories.Contains(config.Category))
					continue;
				foreach (AINodeTargetFilter filter in config.Filters)
					if (!IsFilterDisabled(filter))
						list.Add(filter);
			}
			return list;
		}

		/// <summary>
		/// A filter absent from TargetFilterConfigs counts as enabled.
		/// </summary>
		private static bool IsFilterDisabled(AINodeTargetFilter filter)
		{
			foreach (AINodeTargetFilterConfig config in Config.TargetFilterConfigs)
				if (config.TargetFilter == filter)
					return config.Disabled;
			return false;
		}

		#endregion

		/// <summary>Tooltip text, e.g. "Attack Closest Enemy (ShortRange, WithBall)".</summary>
		public override string ToString()
		{
			// Root and neutral nodes have no tooltip text.
			if (Type != AINodeType.Action && Type != AINodeType.Condition)
				return string.Empty;

			var builder = new StringBuilder();
			if (Type == AINodeType.Action)
			{
				builder.Append(Action);
				// An action with no target types, such as Idle, shows only its name.
				if (GetValidTargetTypes().Count == 0)
					return builder.ToString();
			}
			else if (NegativeCondition)
			{
				builder.Append("NOT ");
			}
			// Condition nodes get no leading space, so a negated one reads, for example, "NOT
			// Closest Enemy (ShortRange) HasBall".
			if (GetValidTargetSelectors().Count > 0)
				builder.Append(Type == AINodeType.Action ? " " : string.Empty).Append(TargetSelector).Append(' ').Append(TargetType);
			else
				builder.Append(Type == AINodeType.Action ? " " : string.Empty).Append(TargetType);
			if (TargetFilters.Count > 0)
				builder.Append(" (").Append(string.Join(", ", TargetFilters)).Append(')');
			if (Type == AINodeType.Condition)
				builder.Append(' ').Append(Condition);
			return builder.ToString();
		}
	}
}
