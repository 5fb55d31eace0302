/*
 * Lists the kinds of AI node and pairs each kind with a background rectangle and a size for
 * viewing.
 */
using System;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public enum AINodeType
	{
		/// <summary>
		/// Undefined is -1, so Root is 0 and Neutral is 3.
		/// </summary>
		Undefined = -1,
		Root,
		Condition,
		Action,
		Neutral,
	}

	[Serializable]
	public struct AINodeTypeViewerConfig
	{
		public AINodeType Type;
		public RectTransform BackgroundRectTfm;
		public Vector2 Size;
	}
} // ns Gladiabots
