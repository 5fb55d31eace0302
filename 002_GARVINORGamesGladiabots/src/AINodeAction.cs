/*
 * Node actions; Grab is pinned to 4, so 3 is unused and ScoreTo is 5.
 */
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public enum AINodeAction
	{
		MoveToward,
		FleeFrom,
		Attack,
		Grab = 4,
		ScoreTo,
		Idle,
		Capture
	}
}
