/*
 * Target filters an AI node can apply and the categories that group them. Two serializable configs
 * go with them. One config gives a category its filter list, whether several of its filters may be
 * combined, and a disabled flag. The other config gives a single filter its sprite and disabled
 * flag.
 */
using System;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public enum AINodeTargetFilter
	{
		ShortRange,
		MediumRange,
		LongRange,
		WithBall,
		Health0To25Percents,
		Health25To50Percents,
		Health50To75Percents,
		Health75To100Percents,
		WithoutBall,
		Shield0To25Percents,
		Shield25To50Percents,
		Shield50To75Percents,
		Shield75To100Percents,
		OnHotspot,
		NotOnHotspot,
		OutOfRange
	}

	public enum AINodeTargetFilterCategory
	{
		Range,
		Ball,
		Health,
		Shield,
		Hotspot
	}

	[Serializable]
	public struct AINodeTargetFilterCategoryConfig
	{
		public AINodeTargetFilterCategory Category;
		public AINodeTargetFilter[] Filters;
		public bool AllowMultipleFilters;
		public bool Disabled;
	}

	[Serializable]
	public struct AINodeTargetFilterConfig
	{
		public AINodeTargetFilter TargetFilter;
		public Sprite Sprite;
		public bool Disabled;
	}
}
