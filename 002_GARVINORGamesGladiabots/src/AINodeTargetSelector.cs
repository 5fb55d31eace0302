/*
 * Target selectors. None is -1, below the zero-based values of the others. A serializable config
 * gives one selector its sprite and a disabled flag.
 */
using System;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public enum AINodeTargetSelector
	{
		Any,
		Closest,
		Furthest,
		Weakest,
		Strongest,
		WeakestShield,
		StrongestShield,
		None = -1
	}

	[Serializable]
	public struct AINodeTargetSelectorConfig
	{
		public AINodeTargetSelector TargetSelector;
		public Sprite Sprite;
		public bool Disabled;
	}
}
