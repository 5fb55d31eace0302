using System.Collections.Generic;
using GARVINOR.Plugins.DeterministGame;
using GARVINOR.Plugins.Vector;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// A zone that a player captures by having bots on it while no enemy bot is; it stays theirs
	/// until another player captures it.
	/// </summary>
	public class Hotspot : GladiabotsEntity
	{
		public int OwnerPlayerID { get; private set; }

		public Hotspot(int playerID, Vector3L position)
			: base(playerID, position)
		{
		}

		public bool Contains(Vector3L position)
		{
			return Vector3L.Distance(Position, position) <= GladiabotsGame.Instance.Config.HotspotCaptureDistance;
		}

		public override void PostTurn()
		{
			base.PostTurn();

			int capturingPlayerID = 0;
			List<Entity> bots = GladiabotsGame.Instance.GetEntities<Bot>();
			for (int i = 0; i < bots.Count; i++)
			{
				if (!Contains(bots[i].Position))
					continue;
				if (capturingPlayerID != 0 && capturingPlayerID != bots[i].PlayerID)
					return;
				capturingPlayerID = bots[i].PlayerID;
			}

			if (capturingPlayerID != 0)
				OwnerPlayerID = capturingPlayerID;
		}
	}
}
