/*
 * Pairs an AI node action with its sprite and a disabled flag; ToString shows only the action.
 */
using System;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots;

[Serializable]
public struct AINodeActionConfig
{
    public AINodeAction Action;
    public Sprite Sprite;
    public bool Disabled;

    public override string ToString()
    {
        return Action.ToString();
    }
}
