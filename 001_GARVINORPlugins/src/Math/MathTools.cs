/*
 * Unix time in seconds, and rounding where halves go away from zero.
 */
using System;
using UnityEngine;

namespace GARVINOR.Plugins.Math
{
	public class MathTools
	{
		public static double GetSystemTimestamp()
		{
			return (DateTime.UtcNow- new DateTime(1970,1,1)).TotalSeconds;
		}
		
		public static float RoundAFZ(float f)//Away From Zero
		{
			// 2.5 gives 3 and -2.5 gives -3, where Mathf.Round would give 2 and -2.
			if (f >= 0)
				return Mathf.Floor(f + 0.5f);
			return Mathf.Ceil(f - 0.5f);	
		}
		
		public static int RoundAFZToInt(float f)//Away From Zero
		{
			return (int)RoundAFZ(f);	
		}
		
		public static long RoundAFZToLong(float f)//Away From Zero
		{
			return (long)RoundAFZ(f);	
		}
		
		public static float RoundAFZWithDecimals(float f, int decimals)//Away From Zero
		{
			if (decimals == 0) return f.RoundAFZ();
			// Scales, rounds and scales back: 1.236 with 2 decimals becomes 123.6, then 124, then
			// 1.24.
			float roundingDiv = Mathf.Pow(10, decimals);
			return (f * roundingDiv).RoundAFZ() / roundingDiv;
		}
	}
}
