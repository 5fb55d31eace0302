/*
 * Node check states, plus a serializable pairing of one status with its colour.
 */
using System;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public enum AINodeStatus
	{
		Unchecked,
		Valid,
		Invalid
	}

	[Serializable]
	public struct AINodeStatusAppearance
	{
		public AINodeStatus Status;
		public Color Color;
	}
}
