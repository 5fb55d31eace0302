/*
 * Checks match rules on small arenas built with the static Arena helpers. Ai assembles an AI from
 * Root, If and Act nodes addressed by ID, Load places entities described by At, and Bot and One
 * look up loaded entities. Some facts call RunAI on one bot and read its node statuses, chosen
 * node and target. Others run game time with Play and Headless.Wait and read scores, health or the
 * game over title. Every case opens its own Game, so nothing carries over between loop iterations.
 */
using System.Collections.Generic;
using GARVINOR.Games.Gladiabots;
using GARVINOR.Plugins.Vector;
using UnityEngine;
using Xunit;
using static Gladiabots.Tests.Arena;
using AN = GARVINOR.Games.Gladiabots.AINodeAction;
using AC = GARVINOR.Games.Gladiabots.AINodeCondition;
using AF = GARVINOR.Games.Gladiabots.AINodeTargetFilter;
using AS = GARVINOR.Games.Gladiabots.AINodeTargetSelector;
using AT = GARVINOR.Games.Gladiabots.AINodeTargetType;
using ET = GARVINOR.Games.Gladiabots.EntityType;
using VC = GARVINOR.Games.Gladiabots.GladiabotsGame.VictoryCondition;

namespace Gladiabots.Tests
{
	public class MatchRulesTests
	{
		[Fact]
		public void TheAITakesTheFirstPossibleActionAndRecordsWhatItVisited()
		{
			using var game = new Game();
			// Root tries outputs 1, 3 and 4 in order. Node 1 needs the ball, which bot 1 lacks, so
			// its child 2 stays Unchecked. Attack (3) is invalid with the bots 12000 apart, so
			// MoveToward (4) is taken with bot 2 as the target.
			AI ai = Ai(Root(1, 3, 4), If(1, AC.HasBall, AT.Self, new[] { 2 }), Act(2, AN.ScoreTo, AT.AllyBase, AS.Any),
				Act(3, AN.Attack, AT.Enemy), Act(4, AN.MoveToward, AT.Enemy));
			Load(ai, null, new[] { At(ET.Bot, 1, 0, -6000), At(ET.Bot, 2, 0, 6000), At(ET.Base, 1, 0, -8000) });

			Bot(1).RunAI();
			var statuses = Bot(1).NodeStatusesByID;
			Assert.Equal(new[] { AINodeStatus.Valid, AINodeStatus.Invalid, AINodeStatus.Unchecked, AINodeStatus.Invalid, AINodeStatus.Valid },
				new[] { statuses[0], statuses[1], statuses[2], statuses[3], statuses[4] });
			Assert.Equal(4, Bot(1).ActionNode.ID);
			Assert.Same(Bot(2), Bot(1).ActionTarget);

			// In range, the attack comes first and the move is never reached.
			Bot(2).Position = new Vector3L(0, 0, 0);
			Bot(1).RunAI();
			Assert.Equal(3, Bot(1).ActionNode.ID);
			Assert.Equal(AINodeStatus.Unchecked, Bot(1).NodeStatusesByID[4]);
		}

		/// <summary>
		/// Rewrites node 1's condition, target type and negation in place, reruns bot 1's AI and
		/// returns the status recorded for node 1, so one loaded arena serves every condition.
		/// </summary>
		private static AINodeStatus Check(AI ai, AC condition, AT target, bool negative = false)
		{
			ai.Nodes[1].Condition = condition;
			ai.Nodes[1].TargetType = target;
			ai.Nodes[1].NegativeCondition = negative;
			Bot(1).RunAI();
			return Bot(1).NodeStatusesByID[1];
		}

		[Fact]
		public void ConditionsCheckRangesHealthShieldBallHotspotAndNegation()
		{
			using var game = new Game();
			AI ai = Ai(Root(1), If(1, AC.Exists, AT.Enemy, new[] { 2 }), Act(2, AN.Idle));
			Load(ai, null, new[] { At(ET.Bot, 1, 0, 0), At(ET.Bot, 2, 0, 2000), At(ET.Hotspot, 0, 0, 9000) });
			const AINodeStatus V = AINodeStatus.Valid, I = AINodeStatus.Invalid;

			// With the enemy on the z axis, 2000 counts as short range, 5000 as medium, 8000 as
			// long, and 10000 as out of range.
			var ranges = new (long distance, AC condition, AINodeStatus expected)[]
			{
				(2000, AC.IsAtShortRange, V), (2000, AC.IsAtMediumRange, I), (5000, AC.IsAtMediumRange, V),
				(8000, AC.IsAtLongRange, V), (10000, AC.IsAtLongRange, I), (10000, AC.IsOutOfRange, V),
			};
			foreach (var range in ranges)
			{
				Bot(2).Position = new Vector3L(0, 0, range.distance);
				Assert.Equal(range.expected, Check(ai, range.condition, AT.Enemy));
			}
			Bot(2).Position = new Vector3L(0, 0, 2000);
			// Negation turns the valid short-range check into Invalid.
			Assert.Equal(I, Check(ai, AC.IsAtShortRange, AT.Enemy, negative: true));

			Assert.Equal(V, Check(ai, AC.Health75To100Percents, AT.Enemy));
			// After a hit of 60 the enemy is expected in the 25 to 50 percent health band with its
			// shield in the lowest band, while bot 1 keeps a full shield.
			Bot(2).Hit(60, Bot(2).Position, Vector3L.forward);
			Assert.Equal(V, Check(ai, AC.Health25To50Percents, AT.Enemy));
			Assert.Equal(I, Check(ai, AC.Health75To100Percents, AT.Enemy));
			Assert.Equal(V, Check(ai, AC.Shield0To25Percents, AT.Enemy));
			Assert.Equal(V, Check(ai, AC.Shield75To100Percents, AT.Self));
			Assert.Equal(I, Check(ai, AC.HasBall, AT.Self));
			// No ball was loaded, so Exists on Ball is Invalid.
			Assert.Equal(I, Check(ai, AC.Exists, AT.Ball));
			Assert.Equal(I, Check(ai, AC.IsOnHotspot, AT.Enemy));
			// The hotspot is at z 9000, and 8500 is close enough to count as on it.
			Bot(2).Position = new Vector3L(0, 0, 8500);
			Assert.Equal(V, Check(ai, AC.IsOnHotspot, AT.Enemy));
		}

		[Fact]
		public void SelectorsAndFiltersChooseTheTarget()
		{
			using var game = new Game();
			AI ai = Ai(Root(1), Act(1, AN.Attack, AT.Enemy));
			Load(ai, null, new[] { At(ET.Bot, 1, 0, 0), At(ET.Bot, 2, 0, 2000), At(ET.Bot, 2, 0, 7000) });
			// Bot(2, n) is the nth bot of player 2. far takes 70 damage, so it is the weakest even
			// though near is the closest.
			Bot near = Bot(2, 0), far = Bot(2, 1);
			far.Hit(70, far.Position, Vector3L.forward);
			AINode attack = ai.Nodes[1];

			var expectations = new (AS selector, Bot target)[] { (AS.Closest, near), (AS.Furthest, far), (AS.Weakest, far), (AS.Strongest, near) };
			foreach (var expectation in expectations)
			{
				attack.TargetSelector = expectation.selector;
				Bot(1).RunAI();
				Assert.Same(expectation.target, Bot(1).ActionTarget);
			}

			// Filters of one category are alternatives, categories add up.
			attack.TargetSelector = AS.Closest;
			attack.TargetFilters.AddRange(new[] { AF.MediumRange, AF.LongRange });
			Bot(1).RunAI();
			// MediumRange or LongRange rules out near at 2000 and leaves far.
			Assert.Same(far, Bot(1).ActionTarget);
			attack.TargetFilters.Clear();
			// ShortRange and the health band must both hold. near is at short range but unhurt, so
			// nothing qualifies, no action is chosen and node 1 is Invalid.
			attack.TargetFilters.AddRange(new[] { AF.ShortRange, AF.Health25To50Percents });
			Bot(1).RunAI();
			Assert.Null(Bot(1).ActionNode);
			Assert.Equal(AINodeStatus.Invalid, Bot(1).NodeStatusesByID[1]);
		}

		[Fact]
		public void BulletsHitTheShieldFirstThenTheHealthAndMissesDoNothing()
		{
			// Runs once with perfect aim and once with none, each time in a fresh Game.
			foreach (int precision in new[] { 100, 0 })
			{
				using var game = new Game();
				AI attack = Ai(Root(1), Act(1, AN.Attack, AT.Enemy));
				BotConfig shooter = Config(c => { c.ShortRangeAttackPrecision = c.MediumRangeAttackPrecision = c.LongRangeAttackPrecision = precision; });
				// The target gets 20 shield and a refill cooldown far longer than the 1.3 s
				// played.
				BotConfig target = Config(c => { c.ShieldArmor = 20; c.ShieldRefillCooldown = 100000; });
				Load(attack, null, new[] { At(ET.Bot, 1, 0, 0), At(ET.Bot, 2, 0, 4000) }, config1: shooter, config2: target);

				Play(1.3f);

				// Aiming 500 ms, then three bullets of 10, 200 ms apart.
				Assert.Equal(precision == 100 ? 0 : 20, Bot(2).Shield);
				// With perfect aim the 30 damage puts 20 into the shield and 10 into health; at
				// zero precision every bullet misses.
				Assert.Equal(precision == 100 ? 90 : 100, Bot(2).Health);
			}
		}

		[Fact]
		public void TheShieldRefillsAfterItsCooldown()
		{
			using var game = new Game();
			Load(Idle, null, new[] { At(ET.Bot, 1, 0, 0), At(ET.Bot, 2, 0, 9000) });
			// A hit of 30 leaves 20 shield and full health. The shield has not refilled after 2.5
			// s but is back to 50 after 3 s more.
			Bot(1).Hit(30, Bot(1).Position, Vector3L.forward);
			Assert.Equal(20, Bot(1).Shield);

			Play(2.5f);
			Assert.Equal(20, Bot(1).Shield);
			Headless.Wait(3f);
			Assert.Equal(50, Bot(1).Shield);
			Assert.Equal(100, Bot(1).Health);
		}

		[Fact]
		public void ABotGrabsTheBallAndScoresItAtItsBaseAndTheBestScoreWins()
		{
			using var game = new Game();
			AI ai = Ai(Root(1, 3), If(1, AC.HasBall, AT.Self, new[] { 2 }), Act(2, AN.ScoreTo, AT.AllyBase, AS.Any), Act(3, AN.Grab, AT.Ball));
			// The ball is at the centre, bot 1 at -6000 and its base at -8000, with the enemy bot
			// far off in a corner. Grab runs first; once bot 1 holds the ball, node 1 passes and
			// ScoreTo carries it home for one point, which wins under BestScore.
			Load(ai, null, new[] { At(ET.Bot, 1, 0, -6000), At(ET.Base, 1, 0, -8000), At(ET.Ball, 0, 0, 0), At(ET.Base, 2, 0, 8000), At(ET.Bot, 2, 9000, 9000) }, VC.BestScore, 10000);

			Play(2.5f);
			Assert.True(Bot(1).HasBall());
			Play(4f);
			Assert.Equal(1, GladiabotsGame.Instance.GetPlayerScore(1));
			Headless.Wait(4f);
			Assert.Equal("VICTORY", game.Text("Canvas/GameOverPanel/titleLabel"));
		}

		[Fact]
		public void AHotspotBelongsToTheOnlyPlayerOnItAndItsOwnerDominates()
		{
			AI capture = Ai(Root(1), Act(1, AN.Capture, AT.Hotspot));
			foreach (bool contested in new[] { false, true })
			{
				using var game = new Game();
				// In the contested case the enemy starts at z 500, on the hotspot, and owns it
				// before bot 1 arrives.
				Load(capture, null, new[] { At(ET.Bot, 1, 0, -6000), At(ET.Hotspot, 0, 0, 0), At(ET.Bot, 2, contested ? 0 : 9000, contested ? 500 : 9000) }, VC.Domination, 10000);
				Play(3f);
				// The enemy bot standing on it took it first; a contested hotspot stays with its owner.
				Assert.Equal(contested ? 2 : 1, One<Hotspot>().OwnerPlayerID);
				Headless.Wait(7.5f);
				Assert.Equal(contested ? "DEFEAT" : "VICTORY", game.Text("Canvas/GameOverPanel/titleLabel"));
			}
		}

		[Fact]
		public void TheMatchEndsAsItsVictoryConditionSays()
		{
			AI attack = Ai(Root(1, 2), Act(1, AN.Attack, AT.Enemy), Act(2, AN.MoveToward, AT.Enemy));
			// An idle bot with no score loses under BestScore, and an idle bot loses under
			// Elimination when the time runs out. Attacking a reachable enemy wins Elimination
			// within 9 s.
			var cases = new (VC condition, AI ai, Map.EntityData[] map, float seconds, string title, bool withMission)[]
			{
				(VC.BestScore, Idle, new[] { At(ET.Bot, 1, 0, -6000), At(ET.Base, 1, 0, -8000), At(ET.Base, 2, 0, 8000), At(ET.Bot, 2, 9000, 9000) }, 10.5f, "DEFEAT", true),
				(VC.Elimination, Idle, new[] { At(ET.Bot, 1, 0, -6000), At(ET.Bot, 2, 9000, 9000) }, 10.5f, "DEFEAT", true),
				(VC.Elimination, attack, new[] { At(ET.Bot, 1, 0, -6000), At(ET.Bot, 2, 0, 0) }, 9f, "VICTORY", true),
				// A match loaded with no mission plays and ends the same way.
				(VC.Elimination, attack, new[] { At(ET.Bot, 1, 0, -6000), At(ET.Bot, 2, 0, 0) }, 9f, "VICTORY", false),
			};
			foreach (var c in cases)
			{
				using var game = new Game();
				Load(c.ai, null, c.map, c.condition, 10000, withMission: c.withMission);
				Play(c.seconds);
				// The message names the case that failed.
				Assert.True(GladiabotsGame.Instance.IsGameOver, c.condition + " " + c.title);
				Assert.Equal(c.title, game.Text("Canvas/GameOverPanel/titleLabel"));
			}
		}
	}
}
