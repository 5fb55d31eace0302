/*
 * Float vector helpers: comparing a distance without a square root, stepping a position toward a
 * target, and small Vector2 and Vector3 conversions and per-component operations.
 */
using UnityEngine;

namespace GARVINOR.Plugins.Vector
{
	public static class Vector3Tools
	{
		/// <summary>Sign of (|a - b| - distance): -1 closer than distance, 0 at it, 1 farther.</summary>
		public static int CompareDistance(Vector3 a, Vector3 b, float distance)
		{
			// Squared lengths are compared: a - b of (3, 4, 0) has 25 against 5 * 5, so the result
			// is 0.
			return (a - b).sqrMagnitude.CompareTo(distance * distance);
		}

		/// <summary>Moves position toward target by moveSpeed * timeDelta, stopping approachDistance away.</summary>
		public static Vector3 GetMoveToPosition(Vector3 position, Vector3 targetPosition, float moveSpeed, float timeDelta, float approachDistance = 0)
		{
			Vector3 delta = targetPosition - position;
			float distance = delta.magnitude;
			// Also covers position equal to target with no approach, so the division below never
			// sees a distance of 0.
			if (distance <= approachDistance)
			{
				return position;
			}
			// Distance 10, approach 2: speed 3 for 1 second moves 3; speed 10 is cut to 8,
			// stopping 2 away.
			float step = Mathf.Min(moveSpeed * timeDelta, distance - approachDistance);
			return position + delta / distance * step;
		}
	}

	public static class VectorExtensions
	{
		public static Vector3 ToXYVector3(this Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static Vector2 ToXYVector2(this Vector3 v) { return new Vector2(v.x, v.y); }
		public static Vector3 MultiplyBy(this Vector3 a, Vector3 b) { return Vector3.Scale(a, b); }
		public static Vector3 DivideBy(this Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }
		public static Vector2 SetX(this Vector2 v, float x) { v.x = x; return v; }
		public static Vector2 SetY(this Vector2 v, float y) { v.y = y; return v; }
	}
}
