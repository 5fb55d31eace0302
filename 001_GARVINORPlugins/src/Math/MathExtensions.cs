/*
 * Extension helpers on numbers: duration formatting, away-from-zero rounding forwarded to
 * MathTools, angle wrapping, clamping, and integer square roots kept in static caches, one entry
 * per distinct input.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GARVINOR.Plugins.Math
{
	public static class MathExtensions
	{
		private static Dictionary<int, int> intSqrtCache = new Dictionary<int, int>();
		private static Dictionary<long, long> longSqrtCache = new Dictionary<long, long>();

		public static string DurationToString(this float duration, string format="HH:mm:ss")
		{
			// The duration is truncated to whole seconds and added to midnight, so the format sees
			// a time of day: 90061 seconds gives "01:01:01", the day not being part of "HH:mm:ss".
			System.DateTime dt= new System.DateTime(1970,1,1,0,0,0,0);
			dt = dt.AddSeconds((int)duration);
			return dt.ToString(format);
		}

		public static float RoundAFZ(this float f)//Away From Zero
		{
			return MathTools.RoundAFZ(f);
		}

		public static int RoundAFZToInt(this float f)//Away From Zero
		{
			return MathTools.RoundAFZToInt(f);
		}

		public static long RoundAFZToLong(this float f)//Away From Zero
		{
			return MathTools.RoundAFZToLong(f);
		}
		
		public static float RoundAFZWithDecimals(this float f, int decimals)//Away From Zero
		{
			return MathTools.RoundAFZWithDecimals(f, decimals);
		}

		public static Rect RoundAFZ(this Rect v)//Away From Zero
		{
			return new Rect(v.x.RoundAFZ(), v.y.RoundAFZ(), v.width.RoundAFZ(), v.height.RoundAFZ());
		}
		
		public static int Sqrt(this int num)
		{
			// Negative input logs an error and returns -1; 0 and 1 are their own roots.
			if (num < 0)
			{
				Debug.LogError("IntSqrt: can't compute square root of a negative value! (" + num + ")");
				return -1;
			}
			if (num <= 1) return num;
			if (!intSqrtCache.ContainsKey(num))
			{
				// Newton's method on integers from a start above the root, stopping once the guess
				// stops shrinking, which gives the floor. For 10: 6, then 3, then 3 again, so 3.
				int sX = (num / 2) + 1;
				for (int iX = (sX + (num / sX)) / 2; iX < sX; sX = iX, iX = (sX + (num / sX)) / 2);
				intSqrtCache.Add(num, sX);
			}
			return intSqrtCache[num];
		}

		public static long Sqrt(this long num)
		{
			if (num < 0)
			{
				Debug.LogError("LongSqrt: can't compute square root of a negative value! (" + num + ")");
				return -1;
			}
			if (num <= 1) return num;
			if (!longSqrtCache.ContainsKey(num))
			{
				long sX = (num / 2) + 1;
				for (long iX = (sX + (num / sX)) / 2; iX < sX; sX = iX, iX = (sX + (num / sX)) / 2);
				longSqrtCache.Add(num, sX);
			}
			long res = longSqrtCache[num];
			return res;
		}

		public static float Minus180Plus180Angle(this float rawAngle)
		{
			// % keeps the sign of rawAngle, so -270 stays -270 and then becomes 90, while 190
			// becomes -170; results lie in (-180, 180].
			float finalAngle = rawAngle % 360;
			if (finalAngle > 180) finalAngle -= 360;
			else if (finalAngle <= -180) finalAngle += 360;
			return finalAngle;
		}
		
		public static float Clamp(this float f, float min, float max)
		{
			return Mathf.Clamp(f, min, max);
		}
	}
}
