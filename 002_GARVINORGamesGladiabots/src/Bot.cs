/*
 * Simulates one bot turn by turn with long fixed-point values. Turn runs the AI when its time
 * comes, then performs the stored action node on the stored target and refills the shield. RunAI
 * resets the per-node statuses and walks the graph depth first; GetCandidates, PassesFilters and
 * Select turn a node's target type, filters and selector into one entity. Attacks pass through an
 * aim, burst and cooldown phase machine whose state outlives AI runs. Hit applies incoming damage,
 * and the bot unregisters itself when its health runs out.
 */
using System.Collections.Generic;
using GARVINOR.Plugins.DeterministGame;
using GARVINOR.Plugins.Vector;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// A robot run by an AI. Every AIPeriod it walks its AI from the root: conditions that hold lead
	/// on to their outputs, and the first action that can be done is taken, with its target. Between
	/// two AI runs it keeps doing that action every turn.
	/// </summary>
	public class Bot : GladiabotsEntity
	{
		/// <summary>
		/// None makes the next Attack start aiming; Cooldown is counted down in DoAction even while
		/// the bot does something else.
		/// </summary>
		private enum AttackPhase
		{
			None,
			Aiming,
			Firing,
			Cooldown
		}

		public BotConfig Config { get; private set; }
		public AI AI { get; private set; }
		public AINode ActionNode { get; private set; }
		public Entity ActionTarget { get; private set; }
		/// <summary>
		/// Rebuilt at every AI run; nodes the walk never reached stay Unchecked.
		/// </summary>
		public Dictionary<int, AINodeStatus> NodeStatusesByID { get; private set; }
		public long Health { get; private set; }
		public long Shield { get; private set; }

		/// <summary>
		/// The bot's side of the carry link; Ball.Carrier is the other side, and both are set on
		/// grab and cleared on scoring or destruction.
		/// </summary>
		private Ball ball;
		private Vector3L forward;
		/// <summary>
		/// Zero when still, positive when moving toward a target, negative when fleeing; reset at
		/// the start of each turn's action.
		/// </summary>
		private long signedMoveSpeed;
		/// <summary>
		/// Absolute turn time at or after which RunAI runs again.
		/// </summary>
		private long nextAITime;
		/// <summary>
		/// The shield does not refill until ShieldRefillCooldown has passed since this time.
		/// </summary>
		private long lastHitTime;
		private AttackPhase attackPhase;
		/// <summary>
		/// Its meaning depends on the phase: aiming time left, time until the next bullet, or
		/// cooldown left.
		/// </summary>
		private long attackTimer;
		private long bulletsLeft;

		public Bot(int playerID, Vector3L position, BotConfig config, AI ai)
			: base(playerID, position)
		{
			Config = config;
			AI = ai;
			Health = config.MaxHealth;
			Shield = config.ShieldArmor;
			// Bots start facing the middle of the arena.
			forward = new Vector3L(0, 0, position.z > 0 ? -1000 : 1000);
			NodeStatusesByID = new Dictionary<int, AINodeStatus>();
			// Fills NodeStatusesByID with every node set to Unchecked before the first run.
			ResetNodeStatuses();
		}

		private static GladiabotsGame Game { get { return GladiabotsGame.Instance; } }

		public bool HasBall()
		{
			return ball != null;
		}

		public bool IsMoving()
		{
			return signedMoveSpeed != 0;
		}

		public long GetCurrentSignedMoveSpeed()
		{
			return signedMoveSpeed;
		}

		public override Vector3L GetForwardDirection()
		{
			return forward;
		}

		#region Turn

		public override void Turn()
		{
			base.Turn();

			long now = Game.GetCurrentTurnTime();
			// With AIPeriod 250 and TurnDuration 100, the AI runs at 0 and sets the next time to
			// 250; turns 100 and 200 skip it, and it runs again at 300, so the period rounds up to
			// whole turns.
			if (now >= nextAITime)
			{
				RunAI();
				nextAITime = now + System.Math.Max(Config.AIPeriod, Game.TurnDuration);
			}

			// Cleared so that a turn without movement reports the bot as not moving; MoveTo and
			// Flee set it again.
			signedMoveSpeed = 0;
			DoAction(Game.TurnDuration);
			RefillShield(now, Game.TurnDuration);
		}

		private void RefillShield(long now, long timeDelta)
		{
			// Nothing refills when the bot has no shield armor, when the shield is full, or when
			// the last hit is within the cooldown.
			if (Config.ShieldArmor <= 0 || Shield >= Config.ShieldArmor || now - lastHitTime < Config.ShieldRefillCooldown)
				return;
			// The refill is proportional to the turn's share of the refill duration: armor 100,
			// turn 100 and duration 2000 give 5 per turn. At least 1 is added, and the result is
			// capped at the armor.
			long refill = Config.ShieldArmor * timeDelta / System.Math.Max(1, Config.ShieldRefillDuration);
			Shield = System.Math.Min(Config.ShieldArmor, Shield + System.Math.Max(1, refill));
		}

		private void DoAction(long timeDelta)
		{
			// Counted before the early return, so a cooldown runs out even when there is no action
			// or the target is dead.
			if (attackPhase == AttackPhase.Cooldown)
			{
				attackTimer -= timeDelta;
				if (attackTimer <= 0)
					attackPhase = AttackPhase.None;
			}

			// A target destroyed since the last AI run is left alone until the next one.
			if (ActionNode == null || (ActionTarget is Bot targetBot && targetBot.Health <= 0))
				return;

			GameConfig gameConfig = Game.Config;
			switch (ActionNode.Action)
			{
				case AINodeAction.MoveToward:
					MoveTo(ActionTarget.Position, gameConfig.DefaultApproachDistance, timeDelta);
					break;
				case AINodeAction.FleeFrom:
					Flee(ActionTarget.Position, timeDelta);
					break;
				case AINodeAction.Attack:
					Attack((Bot)ActionTarget, timeDelta);
					break;
				case AINodeAction.Grab:
					Ball targetBall = (Ball)ActionTarget;
					// The grab happens only when the ball is free and the bot empty-handed, on the
					// turn MoveTo reports it within BallGrabDistance.
					if (targetBall.Carrier == null && !HasBall() && MoveTo(targetBall.Position, gameConfig.BallGrabDistance, timeDelta))
					{
						ball = targetBall;
						ball.GrabBy(this);
					}
					break;
				case AINodeAction.ScoreTo:
					if (HasBall() && MoveTo(ActionTarget.Position, gameConfig.BaseScoringDistance, timeDelta))
					{
						// The bot lets go of the ball before ScoreBall, which respawns it and adds
						// the point.
						Ball scoredBall = ball;
						ball = null;
						((Base)ActionTarget).ScoreBall(scoredBall);
					}
					break;
				case AINodeAction.Capture:
					// Capture heads for half the capture distance from the hotspot's position.
					MoveTo(ActionTarget.Position, gameConfig.HotspotCaptureDistance / 2, timeDelta);
					break;
			}
		}

		/// <summary>Moves toward target, facing it, and returns true once within approach of it.</summary>
		private bool MoveTo(Vector3L target, long approach, long timeDelta)
		{
			// The bot faces the target before the distance check, so it turns toward a target it
			// has already reached.
			Face(target - Position);
			if (Vector3L.Distance(Position, target) <= approach)
				return true;
			long speed = GetMoveSpeed();
			signedMoveSpeed = speed;
			// Position is updated by reference by Vector3L.MoveToPosition, whose result is
			// returned as is.
			return Vector3L.MoveToPosition(ref Position, target, speed, timeDelta, approach);
		}

		/// <summary>Backs away from the threat while facing it.</summary>
		private void Flee(Vector3L threat, long timeDelta)
		{
			Vector3L away = Position - threat;
			// Standing exactly on the threat, the bot backs off opposite to where it faces.
			if (away == Vector3L.zero)
				away = -forward;
			long speed = GetMoveSpeed();
			// For example, speed 2000 and a turn of 100 give a step of 200.
			long step = speed * timeDelta / 1000;
			Vector3L destination = Position + away.WithMagnitude(step);
			Vector3L.MoveToPosition(ref Position, destination, speed, timeDelta, 0);
			// The negative speed marks a backward move while the bot keeps facing the threat.
			signedMoveSpeed = -speed;
			Face(-away);
		}

		private long GetMoveSpeed()
		{
			return HasBall() ? Config.WithBallmoveSpeed : Config.MoveSpeed;
		}

		private void Face(Vector3L direction)
		{
			// The height is dropped so facing stays horizontal; a zero direction keeps the
			// previous facing.
			direction.y = 0;
			if (direction != Vector3L.zero)
				forward = direction;
		}

		/// <summary>Aims, fires a burst of bullets, then cools down before the next attack.</summary>
		private void Attack(Bot target, long timeDelta)
		{
			Face(target.Position - Position);
			// The goto fall-through spends the current turn in the new phase. With aiming 300 and
			// turns of 100, the timer reads 200, then 100, then 0, and the first bullet leaves on
			// the third turn.
			switch (attackPhase)
			{
				case AttackPhase.None:
					attackPhase = AttackPhase.Aiming;
					attackTimer = Config.AttackAimingDuration;
					goto case AttackPhase.Aiming;
				case AttackPhase.Aiming:
					attackTimer -= timeDelta;
					if (attackTimer > 0)
						break;
					attackPhase = AttackPhase.Firing;
					bulletsLeft = Config.AttackBulletCount;
					// A timer of 0 makes the first bullet leave on the same turn aiming ends.
					attackTimer = 0;
					goto case AttackPhase.Firing;
				case AttackPhase.Firing:
					attackTimer -= timeDelta;
					if (attackTimer > 0)
						break;
					Fire(target);
					attackTimer = Config.AttackBulletDuration;
					// After AttackBulletCount bullets, the phase switches to cooldown, which
					// DoAction counts down.
					if (--bulletsLeft <= 0)
					{
						attackPhase = AttackPhase.Cooldown;
						attackTimer = Config.AttackCooldown;
					}
					break;
			}
		}

		private void Fire(Bot target)
		{
			AINodeTargetFilter band = GetRangeBand(target);
			// Precision depends on the range band at the moment each bullet is fired, not when
			// aiming began.
			int precision = band == AINodeTargetFilter.ShortRange ? Config.ShortRangeAttackPrecision
				: band == AINodeTargetFilter.MediumRange ? Config.MediumRangeAttackPrecision
				: Config.LongRangeAttackPrecision;
			bool hit = Game.RollDice(precision, 100);

			// A missed bullet passes beside the target, on a random side.
			Vector3L aim = target.Position - Position;
			// The side offset lies horizontal and perpendicular to the aim, twice the target's
			// collision radius plus 1000 long; the miss point lies a further LongRange beyond the
			// target.
			Vector3L side = new Vector3L(aim.z, 0, -aim.x).WithMagnitude(target.Config.StaticCollisionRadius * 2 + 1000);
			Vector3L missPosition = target.Position + (Game.RollDice(1, 2) ? side : -side) + aim.WithMagnitude(Config.LongRange);

			// The bullet gets the target only on a hit; otherwise it is given no target.
			new Bullet(PlayerID, Position, target.Position, missPosition, hit ? target : null, Config.AttackPower);
			AddEvent(EntityEventType.Bot_Fire, Position, aim);
		}

		/// <summary>The shield takes the damages first, then the health; a bot without health is destroyed.</summary>
		public void Hit(long damages, Vector3L position, Vector3L direction)
		{
			// A bot already at zero health ignores further hits.
			if (Health <= 0)
				return;

			// Every hit restarts the refill delay, even one the shield fully absorbs.
			lastHitTime = Game.GetCurrentTurnTime();
			if (Shield > 0)
			{
				// With shield 30 and 50 damages, the shield drops to 0 and 20 reach the health,
				// raising both impact events.
				long absorbed = System.Math.Min(Shield, damages);
				Shield -= absorbed;
				damages -= absorbed;
				AddEvent(EntityEventType.Bot_ShieldImpact, position, direction);
			}
			if (damages > 0)
			{
				Health = System.Math.Max(0, Health - damages);
				AddEvent(EntityEventType.Bot_Impact, position, direction);
			}
			if (Health <= 0)
			{
				// Drop only clears the carrier, so the ball stays where the bot fell.
				if (ball != null)
				{
					ball.Drop();
					ball = null;
				}
				Unregister();
				Dispose();
			}
		}

		#endregion

		#region AI

		private void ResetNodeStatuses()
		{
			// Cleared first, so nodes deleted from the AI keep no stale status.
			NodeStatusesByID.Clear();
			if (AI == null)
				return;
			for (int i = 0; i < AI.Nodes.Count; i++)
				NodeStatusesByID[AI.Nodes[i].ID] = AINodeStatus.Unchecked;
		}

		/// <summary>Walks the AI from its root and keeps the first action that can be done.</summary>
		public void RunAI()
		{
			AINode previousActionNode = ActionNode;
			Entity previousActionTarget = ActionTarget;

			ResetNodeStatuses();
			ActionNode = null;
			ActionTarget = null;

			AINode root = AI != null ? AI.GetRootNode() : null;
			if (root != null)
				Visit(root);

			// Compared by reference: the same node object with the same target keeps the attack
			// phase running.
			if (ActionNode != previousActionNode || ActionTarget != previousActionTarget)
			{
				// A new action or target means aiming again; a running cooldown goes on.
				if (attackPhase != AttackPhase.Cooldown)
					attackPhase = AttackPhase.None;
			}
		}

		private bool Visit(AINode node)
		{
			// A node already checked in this run yields false, which stops cycles and makes a node
			// reached twice count once.
			if (NodeStatusesByID.TryGetValue(node.ID, out AINodeStatus status) && status != AINodeStatus.Unchecked)
				return false;

			switch (node.Type)
			{
				case AINodeType.Action:
					Entity target;
					bool possible = CanDoAction(node, out target);
					NodeStatusesByID[node.ID] = possible ? AINodeStatus.Valid : AINodeStatus.Invalid;
					if (possible)
					{
						ActionNode = node;
						ActionTarget = target;
					}
					// A possible action ends the whole walk; an impossible one lets the parent try
					// its next output.
					return possible;
				case AINodeType.Condition:
					bool holds = IsConditionTrue(node);
					NodeStatusesByID[node.ID] = holds ? AINodeStatus.Valid : AINodeStatus.Invalid;
					// Outputs are walked only when the condition holds.
					return holds && VisitOutputs(node);
				case AINodeType.Root:
				case AINodeType.Neutral:
					NodeStatusesByID[node.ID] = AINodeStatus.Valid;
					return VisitOutputs(node);
				default:
					// Any other node type is marked invalid and leads nowhere.
					NodeStatusesByID[node.ID] = AINodeStatus.Invalid;
					return false;
			}
		}

		private bool VisitOutputs(AINode node)
		{
			for (int i = 0; i < node.OutputIDs.Count; i++)
			{
				// Output IDs that match no node are skipped.
				AINode output = AI.GetNode(node.OutputIDs[i]);
				if (output != null && Visit(output))
					return true;
			}
			return false;
		}

		private bool CanDoAction(AINode node, out Entity target)
		{
			target = null;
			// Idle succeeds with no target; DoAction has no case for it, so the bot stands still.
			if (node.Action == AINodeAction.Idle)
				return true;

			List<Entity> candidates = GetCandidates(node);
			if (node.Action == AINodeAction.Grab)
			{
				if (HasBall())
					return false;
				// Balls carried by other bots are removed so only free balls can be picked.
				candidates.RemoveAll(e => ((Ball)e).Carrier != null);
			}
			if (node.Action == AINodeAction.ScoreTo && !HasBall())
				return false;

			target = Select(candidates, node.TargetSelector);
			if (target == null)
				return false;
			// Only attacks are limited to LongRange; other actions accept a target at any
			// distance.
			if (node.Action == AINodeAction.Attack)
				return Vector3L.Distance(Position, target.Position) <= Config.LongRange;
			return true;
		}

		private bool IsConditionTrue(AINode node)
		{
			List<Entity> candidates = GetCandidates(node);
			bool holds;
			// Any, or a target with no selectors such as Self or a base, makes the condition hold
			// if any candidate passes it; otherwise only the selected candidate is checked.
			if (node.TargetSelector == AINodeTargetSelector.Any || node.GetValidTargetSelectors().Count == 0)
			{
				holds = candidates.Exists(e => Check(node.Condition, e));
			}
			else
			{
				Entity target = Select(candidates, node.TargetSelector);
				holds = target != null && Check(node.Condition, target);
			}
			// Negation flips the result, so NOT Exists Enemy holds when no enemy is left after the
			// filters.
			return holds != node.NegativeCondition;
		}

		/// <summary>Each condition but Exists checks its target as the filter of the same meaning does.</summary>
		private static readonly Dictionary<AINodeCondition, AINodeTargetFilter> conditionFilters = new Dictionary<AINodeCondition, AINodeTargetFilter>
		{
			{ AINodeCondition.IsAtShortRange, AINodeTargetFilter.ShortRange },
			{ AINodeCondition.IsAtMediumRange, AINodeTargetFilter.MediumRange },
			{ AINodeCondition.IsAtLongRange, AINodeTargetFilter.LongRange },
			{ AINodeCondition.IsOutOfRange, AINodeTargetFilter.OutOfRange },
			{ AINodeCondition.HasBall, AINodeTargetFilter.WithBall },
			{ AINodeCondition.Health0To25Percents, AINodeTargetFilter.Health0To25Percents },
			{ AINodeCondition.Health25To50Percents, AINodeTargetFilter.Health25To50Percents },
			{ AINodeCondition.Health50To75Percents, AINodeTargetFilter.Health50To75Percents },
			{ AINodeCondition.Health75To100Percents, AINodeTargetFilter.Health75To100Percents },
			{ AINodeCondition.Shield0To25Percents, AINodeTargetFilter.Shield0To25Percents },
			{ AINodeCondition.Shield25To50Percents, AINodeTargetFilter.Shield25To50Percents },
			{ AINodeCondition.Shield50To75Percents, AINodeTargetFilter.Shield50To75Percents },
			{ AINodeCondition.Shield75To100Percents, AINodeTargetFilter.Shield75To100Percents },
			{ AINodeCondition.IsOnHotspot, AINodeTargetFilter.OnHotspot },
		};

		private bool Check(AINodeCondition condition, Entity target)
		{
			// Exists accepts any candidate, so it holds whenever a candidate survives the filters.
			return condition == AINodeCondition.Exists || PassesFilter(target, conditionFilters[condition]);
		}

		#endregion

		#region Targets

		/// <summary>The entities of the node's target type that pass its filters.</summary>
		private List<Entity> GetCandidates(AINode node)
		{
			var candidates = new List<Entity>();
			switch (node.TargetType)
			{
				case AINodeTargetType.Self:
					candidates.Add(this);
					break;
				case AINodeTargetType.Ally:
					candidates.AddRange(Game.GetPlayerEntities<Bot>(PlayerID));
					// Removes this bot from the allies.
					candidates.Remove(this);
					break;
				case AINodeTargetType.Enemy:
					// Enemies are added to the list passed by reference.
					Game.GetEnemyEntities<Bot>(PlayerID, ref candidates);
					break;
				case AINodeTargetType.AllyBase:
					candidates.AddRange(Game.GetPlayerEntities<Base>(PlayerID));
					break;
				case AINodeTargetType.EnemyBase:
					Game.GetEnemyEntities<Base>(PlayerID, ref candidates);
					break;
				case AINodeTargetType.Ball:
					candidates.AddRange(Game.GetEntities<Ball>());
					break;
				case AINodeTargetType.Hotspot:
					candidates.AddRange(Game.GetEntities<Hotspot>());
					break;
			}
			if (node.TargetFilters.Count > 0)
				candidates.RemoveAll(e => !PassesFilters(e, node.TargetFilters));
			return candidates;
		}

		/// <summary>Filters of one category are alternatives; every category must be met.</summary>
		private bool PassesFilters(Entity entity, List<AINodeTargetFilter> filters)
		{
			// With ShortRange, MediumRange and WithBall, the range category needs either band and
			// the ball category needs WithBall. Filters in no category are ignored.
			foreach (AINodeTargetFilterCategoryConfig category in Game.Config.TargetFilterCategoryConfigs)
			{
				bool used = false, met = false;
				for (int i = 0; i < filters.Count; i++)
				{
					if (System.Array.IndexOf(category.Filters, filters[i]) < 0)
						continue;
					used = true;
					met |= PassesFilter(entity, filters[i]);
				}
				if (used && !met)
					return false;
			}
			return true;
		}

		private bool PassesFilter(Entity entity, AINodeTargetFilter filter)
		{
			// For entities that are not bots, WithBall and the health and shield bands fail and
			// WithoutBall passes.
			Bot bot = entity as Bot;
			switch (filter)
			{
				case AINodeTargetFilter.ShortRange:
				case AINodeTargetFilter.MediumRange:
				case AINodeTargetFilter.LongRange:
				case AINodeTargetFilter.OutOfRange: return GetRangeBand(entity) == filter;
				case AINodeTargetFilter.WithBall: return bot != null && bot.HasBall();
				case AINodeTargetFilter.WithoutBall: return bot == null || !bot.HasBall();
				case AINodeTargetFilter.Health0To25Percents: return bot != null && GetQuarter(bot.Health, bot.Config.MaxHealth) == 0;
				case AINodeTargetFilter.Health25To50Percents: return bot != null && GetQuarter(bot.Health, bot.Config.MaxHealth) == 1;
				case AINodeTargetFilter.Health50To75Percents: return bot != null && GetQuarter(bot.Health, bot.Config.MaxHealth) == 2;
				case AINodeTargetFilter.Health75To100Percents: return bot != null && GetQuarter(bot.Health, bot.Config.MaxHealth) == 3;
				case AINodeTargetFilter.Shield0To25Percents: return bot != null && GetQuarter(bot.Shield, bot.Config.ShieldArmor) == 0;
				case AINodeTargetFilter.Shield25To50Percents: return bot != null && GetQuarter(bot.Shield, bot.Config.ShieldArmor) == 1;
				case AINodeTargetFilter.Shield50To75Percents: return bot != null && GetQuarter(bot.Shield, bot.Config.ShieldArmor) == 2;
				case AINodeTargetFilter.Shield75To100Percents: return bot != null && GetQuarter(bot.Shield, bot.Config.ShieldArmor) == 3;
				case AINodeTargetFilter.OnHotspot: return IsOnHotspot(entity);
				case AINodeTargetFilter.NotOnHotspot: return !IsOnHotspot(entity);
			}
			return false;
		}

		/// <summary>Short up to ShortRange, medium up to MediumRange, long up to LongRange, beyond it out of range.</summary>
		private AINodeTargetFilter GetRangeBand(Entity entity)
		{
			// Bounds are inclusive: a distance equal to ShortRange is short range.
			long distance = Vector3L.Distance(Position, entity.Position);
			if (distance <= Config.ShortRange) return AINodeTargetFilter.ShortRange;
			if (distance <= Config.MediumRange) return AINodeTargetFilter.MediumRange;
			if (distance <= Config.LongRange) return AINodeTargetFilter.LongRange;
			return AINodeTargetFilter.OutOfRange;
		}

		/// <summary>0 for 0-25 %, 1 for 25-50 %, 2 for 50-75 %, 3 for 75-100 % (each band includes its top).</summary>
		private static int GetQuarter(long value, long max)
		{
			// A zero maximum gives band 0, so a bot with no shield armor counts as 0-25 %.
			if (max <= 0)
				return 0;
			// Integer percent: 60 of 200 gives 30 and band 1; 250 of 1000 gives 25 and band 0.
			long percents = value * 100 / max;
			return percents <= 25 ? 0 : percents <= 50 ? 1 : percents <= 75 ? 2 : 3;
		}

		private static bool IsOnHotspot(Entity entity)
		{
			List<Entity> hotspots = Game.GetEntities<Hotspot>();
			for (int i = 0; i < hotspots.Count; i++)
			{
				// A hotspot does not count as standing on itself.
				if (hotspots[i] != entity && ((Hotspot)hotspots[i]).Contains(entity.Position))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The lowest value wins, with Furthest and Strongest negated to flip the order, and ties
		/// keep the earlier candidate. Non-bots score 0 for the health and shield selectors. Other
		/// selectors take the first candidate, and an empty list gives null.
		/// </summary>
		private Entity Select(List<Entity> candidates, AINodeTargetSelector selector)
		{
			Entity selected = null;
			long selectedValue = 0;
			for (int i = 0; i < candidates.Count; i++)
			{
				Entity candidate = candidates[i];
				Bot bot = candidate as Bot;
				long value;
				switch (selector)
				{
					case AINodeTargetSelector.Closest: value = Vector3L.Distance(Position, candidate.Position); break;
					case AINodeTargetSelector.Furthest: value = -Vector3L.Distance(Position, candidate.Position); break;
					case AINodeTargetSelector.Weakest: value = bot != null ? bot.Health : 0; break;
					case AINodeTargetSelector.Strongest: value = bot != null ? -bot.Health : 0; break;
					case AINodeTargetSelector.WeakestShield: value = bot != null ? bot.Shield : 0; break;
					case AINodeTargetSelector.StrongestShield: value = bot != null ? -bot.Shield : 0; break;
					default: return candidate;
				}
				if (selected == null || value < selectedValue)
				{
					selected = candidate;
					selectedValue = value;
				}
			}
			return selected;
		}

		#endregion
	}
}
