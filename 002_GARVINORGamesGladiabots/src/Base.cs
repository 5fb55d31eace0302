using GARVINOR.Plugins.Vector;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// A player's base: each ball brought to it scores a point for its player.
	/// </summary>
	public class Base : GladiabotsEntity
	{
		public int Score { get; private set; }

		public Base(int playerID, Vector3L position)
			: base(playerID, position)
		{
		}

		public void ScoreBall(Ball ball)
		{
			Score++;
			ball.Respawn();
			AddEvent(EntityEventType.Base_Score, Position);
		}
	}
}
