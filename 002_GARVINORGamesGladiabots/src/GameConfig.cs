using System;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots;

// The constants do not need to be sync across the network
// ie. only the game must have the same configuration and not the players
[Serializable]
public class GameConfig : ScriptableObject
{
    [HeavyDutyInspector.ReorderableArray]
    public Color[] PlayerColors;

    [HeavyDutyInspector.ReorderableArray]
    public Material[] PlayerMaterials;

    public int BotsRepulsionMaxIterations;
    public int BotsRepulsionForceMultiplier; // because of the decreasing speed caused by the diminishing, the repulsion needs to be strong enough to allow the bots to look like they run in a straight direction

    public long BulletsMoveSpeed;

    [HeavyDutyInspector.ReorderableArray]
    public AINodeActionConfig[] ActionConfigs;
    [HeavyDutyInspector.ReorderableArray]
    public AINodeConditionConfig[] ConditionConfigs;
    [HeavyDutyInspector.ReorderableArray]
    public AINodeTargetTypeConfig[] TargetTypeConfigs;
    [HeavyDutyInspector.ReorderableArray]
    public AINodeTargetSelectorConfig[] TargetSelectorConfigs;
    [HeavyDutyInspector.ReorderableArray]
    public AINodeTargetFilterCategoryConfig[] TargetFilterCategoryConfigs;
    [HeavyDutyInspector.ReorderableArray]
    public AINodeTargetFilterConfig[] TargetFilterConfigs;

    public long ArenaSize;
    public long DefaultApproachDistance;
    public long BaseScoringDistance;
    public long BallGrabDistance;
    public long HotspotCaptureDistance;
}
