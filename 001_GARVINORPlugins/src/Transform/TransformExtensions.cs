/*
 * Transform helpers: a slash-separated hierarchy path, a child array, a search for a component
 * among ancestors, and movement steps computed by Vector3Tools.
 */
using GARVINOR.Plugins.Vector;
using UnityEngine;

namespace GARVINOR.Plugins.Transform
{
	public static class TransformExtensions
	{
		public static string GetScenePath(this UnityEngine.Transform tfm, int maxDepth=int.MaxValue)
		{
			// maxDepth limits how many names are joined: "Root/Arm/Hand" with 2 gives "Arm/Hand",
			// and 1 or less gives only the name.
			if (maxDepth > 1 && tfm.parent != null)
			{
				return GetScenePath(tfm.parent, maxDepth-1) + "/" + tfm.name;
			}
			return tfm.name;
		}

		public static UnityEngine.Transform[] GetChildren(this UnityEngine.Transform tfm)
		{
			UnityEngine.Transform[] children = new UnityEngine.Transform[tfm.childCount];
			int index = 0;
			foreach (UnityEngine.Transform child in tfm)
			{
				children[index++] = child;
			}
			return children;
		}

		/// <summary>
		/// Searches ancestors only, not this transform, and returns null if none match. Since
		/// Component has an instance method with this signature,
		/// tfm.GetComponentInParent&lt;T&gt;() binds to Unity's method instead.
		/// </summary>
		public static T GetComponentInParent<T>(this UnityEngine.Transform tfm) where T:Component
		{
			T res = null;
			UnityEngine.Transform currentTfm = tfm.parent;
			if (currentTfm != null)
			{
				res = currentTfm.GetComponent<T>();
				while (res == null)
				{
					currentTfm = currentTfm.parent;
					if (currentTfm != null) res = currentTfm.GetComponent<T>();
					else break;
				}
			}
			return res;
		}
		
		public static Vector3 GetMoveToPosition(this UnityEngine.Transform transform, Vector3 targetPosition, float moveSpeed, float timeDelta, float approachDistance=0)
		{
			return Vector3Tools.GetMoveToPosition(transform.position, targetPosition, moveSpeed, timeDelta, approachDistance);
		}

		public static bool MoveToPosition(this UnityEngine.Transform transform, Vector3 targetPosition, float moveSpeed, float timeDelta, float approachDistance=0)
		{
			transform.position=Vector3Tools.GetMoveToPosition(transform.position, targetPosition, moveSpeed, timeDelta, approachDistance);
			// Moves first, then reports arrival when CompareDistance against approachDistance is
			// at or below 0.
			return Vector3Tools.CompareDistance(transform.position, targetPosition, approachDistance) <= 0;
		}
		
	}
}
