/*
 * Conditions an AI node can test, plus a serializable config that pairs one condition with its
 * sprite and a flag marking it disabled.
 */
using System;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public enum AINodeCondition
	{
		IsAtShortRange,
		IsAtMediumRange,
		IsAtLongRange,
		HasBall,
		Health0To25Percents,
		Health25To50Percents,
		Health50To75Percents,
		Health75To100Percents,
		Exists,
		Shield0To25Percents,
		Shield25To50Percents,
		Shield50To75Percents,
		Shield75To100Percents,
		IsOnHotspot,
		IsOutOfRange
	}

	[Serializable]
	public struct AINodeConditionConfig
	{
		public AINodeCondition Condition;
		public Sprite Sprite;
		public bool Disabled;
	}
}
