using GARVINOR.Plugins.Vector;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// A ball to grab and score at a base. A carried ball follows its carrier; a scored ball goes
	/// back to where the match placed it.
	/// </summary>
	public class Ball : GladiabotsEntity
	{
		public Bot Carrier { get; private set; }

		private readonly Vector3L spawnPosition;

		public Ball(int playerID, Vector3L position)
			: base(playerID, position)
		{
			spawnPosition = position;
		}

		public void GrabBy(Bot bot)
		{
			Carrier = bot;
			Position = bot.Position;
		}

		public void Drop()
		{
			Carrier = null;
		}

		public void Respawn()
		{
			Carrier = null;
			Position = spawnPosition;
		}

		public override void PostTurn()
		{
			base.PostTurn();

			if (Carrier != null)
				Position = Carrier.Position;
		}
	}
}
