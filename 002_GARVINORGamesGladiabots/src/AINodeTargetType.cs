/*
 * Kinds of target a node can aim at, plus a serializable config giving one kind its sprite and a
 * disabled flag.
 */
using System;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public enum AINodeTargetType
	{
		Self,
		Ally,
		Enemy,
		AllyBase,
		EnemyBase,
		Ball,
		Hotspot
	}

	[Serializable]
	public struct AINodeTargetTypeConfig
	{
		public AINodeTargetType TargetType;
		public Sprite Sprite;
		public bool Disabled;
	}
}
