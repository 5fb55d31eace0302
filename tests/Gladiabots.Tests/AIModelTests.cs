using System.Collections.Generic;
using GARVINOR.Games.Gladiabots;
using UnityEngine;
using Xunit;
using AN = GARVINOR.Games.Gladiabots.AINodeAction;
using AC = GARVINOR.Games.Gladiabots.AINodeCondition;
using AS = GARVINOR.Games.Gladiabots.AINodeTargetSelector;
using AT = GARVINOR.Games.Gladiabots.AINodeTargetType;
using FC = GARVINOR.Games.Gladiabots.AINodeTargetFilterCategory;

namespace Gladiabots.Tests
{
	public class AIModelTests
	{
		[Fact]
		public void ValidChoicesFollowTheNodeAndTheConfig()
		{
			using var game = new Game();
			var attack = new AINode(AINodeType.Action, Vector2.zero) { Action = AN.Attack, TargetType = AT.Enemy };
			Assert.Equal(new[] { AT.Enemy }, attack.GetValidTargetTypes());
			Assert.Equal(7, attack.GetValidTargetSelectors().Count);
			Assert.Equal(new[] { FC.Range, FC.Ball, FC.Health, FC.Shield, FC.Hotspot }, attack.GetValidTargetFilterCategories());
			Assert.True(attack.HasTargeting());

			var idle = new AINode(AINodeType.Action, Vector2.zero) { Action = AN.Idle };
			Assert.Empty(idle.GetValidTargetTypes());
			Assert.False(idle.HasTargeting());

			var grab = new AINode(AINodeType.Action, Vector2.zero) { Action = AN.Grab, TargetType = AT.Ball };
			Assert.Equal(new[] { AS.Any, AS.Closest, AS.Furthest }, grab.GetValidTargetSelectors());
			Assert.Equal(new[] { FC.Range, FC.Hotspot }, grab.GetValidTargetFilterCategories());

			var condition = new AINode(AINodeType.Condition, Vector2.zero) { TargetType = AT.Self };
			Assert.Equal(7, condition.GetValidTargetTypes().Count);
			Assert.Empty(condition.GetValidTargetSelectors());
			Assert.Empty(condition.GetValidTargetFilters());
			Assert.DoesNotContain(AC.IsAtShortRange, condition.GetValidConditions());
			Assert.Contains(AC.HasBall, condition.GetValidConditions());
			condition.TargetType = AT.AllyBase;
			Assert.Equal(new[] { AC.IsAtShortRange, AC.IsAtMediumRange, AC.IsAtLongRange, AC.IsOutOfRange }, condition.GetValidConditions());

			// A disabled entry is no longer offered.
			GameConfig config = GladiabotsGame.Instance.Config;
			config.ActionConfigs[0].Disabled = true;
			config.TargetFilterConfigs[0].Disabled = true;
			Assert.DoesNotContain(AN.MoveToward, attack.GetValidActions());
			Assert.DoesNotContain(AINodeTargetFilter.ShortRange, attack.GetValidTargetFilters());
			Assert.Contains(AINodeTargetFilter.MediumRange, attack.GetValidTargetFilters());
		}

		[Fact]
		public void NodesLinkOnceAndTheTooltipReadsTheNode()
		{
			using var game = new Game();
			var a = new AINode(AINodeType.Condition, Vector2.zero) { ID = 1, Condition = AC.HasBall, TargetType = AT.Enemy, TargetSelector = AS.Closest, NegativeCondition = true };
			var b = new AINode(AINodeType.Action, Vector2.zero) { ID = 2, Action = AN.Attack, TargetType = AT.Enemy, TargetSelector = AS.Weakest };
			a.LinkTo(b);
			a.LinkTo(b);
			a.LinkTo(a);
			Assert.Equal(new List<int> { 2 }, a.OutputIDs);
			a.Unlink(2);
			Assert.Empty(a.OutputIDs);

			b.TargetFilters.Add(AINodeTargetFilter.ShortRange);
			Assert.Equal("Attack Weakest Enemy (ShortRange)", b.ToString());
			Assert.Equal("NOT Closest Enemy HasBall", a.ToString());
			Assert.Equal(string.Empty, new AINode(AINodeType.Root, Vector2.zero).ToString());
		}

		[Fact]
		public void DuplicatingAndDeletingNodesKeepTheGraphWhole()
		{
			using var game = new Game();
			AI ai = PlayerAIStorageManager.Instance.GetObjects()[0];
			AINode grab = ai.GetNode(4);
			int copyID = ai.DuplicateNode(grab, new Vector2(10, 20));
			AINode copy = ai.GetNode(copyID);
			Assert.Equal(6, copyID);
			Assert.Equal(AN.Grab, copy.Action);
			Assert.Equal(new Vector2(10, 20), copy.Position);

			ai.GetRootNode().LinkTo(copy);
			ai.DeleteNode(copy);
			Assert.Null(ai.GetNode(copyID));
			Assert.DoesNotContain(copyID, ai.GetRootNode().OutputIDs);

			// Each change is saved with the player's AIs.
			Assert.Contains("\"ID\":4", UnityEngine.PlayerPrefs.GetString("PlayerAIs_v1"));
			Assert.DoesNotContain("\"ID\":6", UnityEngine.PlayerPrefs.GetString("PlayerAIs_v1"));
		}
	}
}
