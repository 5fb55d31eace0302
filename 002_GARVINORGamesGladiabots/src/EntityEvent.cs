/*
 * Records one serializable entity event as its kind plus a Vector3L position and forward
 * direction.
 */
using System;
using GARVINOR.Plugins.Vector;

namespace GARVINOR.Games.Gladiabots
{
	[Serializable]
	public struct EntityEvent
	{
		public EntityEventType type;
		public Vector3L position;
		public Vector3L forward;
	}
} // ns Gladiabots
