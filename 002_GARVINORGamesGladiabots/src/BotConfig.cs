/*
 * Holds per-bot tuning values as a Unity asset; BotViewer reads the ranges, precisions, health and
 * shield values from it.
 */
using UnityEngine;

namespace GARVINOR.Games.Gladiabots;

public class BotConfig : ScriptableObject
{
    public long MoveSpeed;
    public long WithBallmoveSpeed;
    public long RepulsionMoveSpeed;
    public long MovingCollisionRadius;

    /// <summary>
    /// FormerlySerializedAs lets assets saved under the old field name still load their value into
    /// this field.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("CollisionRadius")]
    public long StaticCollisionRadius;

    /// <summary>
    /// BotViewer turns each range into a circle width as range * 2 / 1000, so ShortRange 3000 gives
    /// a 6 by 6 circle.
    /// </summary>
    public long ShortRange;
    public long MediumRange;
    public long LongRange;

    public long MaxHealth;

    /// <summary>
    /// A ShieldArmor of 0 makes BotViewer hide the shield bar and skip the shield ratio, so it
    /// never divides by zero.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("MaxArmor")]
    public long ShieldArmor;

    [UnityEngine.Serialization.FormerlySerializedAs("ArmorRefillCooldown")]
    public long ShieldRefillCooldown;

    [UnityEngine.Serialization.FormerlySerializedAs("ArmorRefillDuration")]
    public long ShieldRefillDuration;

    public long AttackAimingDuration;
    public long AttackBulletCount;
    public long AttackBulletDuration;
    public long AttackCooldown;
    public long AttackPower;

    /// <summary>
    /// BotViewer shows these values as percent labels, so 75 becomes "75 %".
    /// </summary>
    public int ShortRangeAttackPrecision;
    public int MediumRangeAttackPrecision;
    public int LongRangeAttackPrecision;

    public long AIPeriod;
}
