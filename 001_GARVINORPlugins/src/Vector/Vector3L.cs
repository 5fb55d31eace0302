/*
 * Fixed-point vector for the deterministic game: positions in thousandths of a unit, so every
 * machine computes the same turns. ToVector3 converts back to Unity units for viewers.
 */
using System;
using UnityEngine;

namespace GARVINOR.Plugins.Vector
{
	[Serializable]
	public struct Vector3L
	{
		public long x;
		public long y;
		public long z;

		public Vector3L(long x, long y, long z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3L zero { get { return new Vector3L(0, 0, 0); } }
		public static Vector3L forward { get { return new Vector3L(0, 0, 1000); } }

		public long SqrMagnitude()
		{
			return x * x + y * y + z * z;
		}

		public long Magnitude()
		{
			return (long)System.Math.Sqrt(SqrMagnitude());
		}

		public static long Distance(Vector3L a, Vector3L b)
		{
			return (a - b).Magnitude();
		}

		/// <summary>Same direction, scaled to the given length (zero stays zero).</summary>
		public Vector3L WithMagnitude(long length)
		{
			long magnitude = Magnitude();
			if (magnitude == 0) return zero;
			return new Vector3L(x * length / magnitude, y * length / magnitude, z * length / magnitude);
		}

		public Vector3 ToVector3(long divisor = 1000)
		{
			return new Vector3((float)x / divisor, (float)y / divisor, (float)z / divisor);
		}

		/// <summary>
		/// Moves pos toward target by speed (units per second) over timeDelta (milliseconds), stopping
		/// approach away from it. Returns true once pos is within approach of target.
		/// </summary>
		public static bool MoveToPosition(ref Vector3L pos, Vector3L target, long speed, long timeDelta, long approach)
		{
			Vector3L delta = target - pos;
			long distance = delta.Magnitude();
			if (distance <= approach)
			{
				return true;
			}
			long step = speed * timeDelta / 1000;
			if (step >= distance - approach)
			{
				pos = target - delta.WithMagnitude(approach);
				return true;
			}
			pos = pos + delta.WithMagnitude(step);
			return false;
		}

		public static Vector3L operator +(Vector3L a, Vector3L b) { return new Vector3L(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3L operator -(Vector3L a, Vector3L b) { return new Vector3L(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3L operator -(Vector3L a) { return new Vector3L(-a.x, -a.y, -a.z); }
		public static bool operator ==(Vector3L a, Vector3L b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=(Vector3L a, Vector3L b) { return !(a == b); }

		public override bool Equals(object obj) { return obj is Vector3L && this == (Vector3L)obj; }
		public override int GetHashCode() { return HashCode.Combine(x, y, z); }
		public override string ToString() { return string.Format("({0}, {1}, {2})", x, y, z); }
	}
}
