using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// Shows a ball lying in the arena; a carried ball is shown by its carrier's viewer instead.
	/// </summary>
	public class BallViewer : GladiabotsEntityViewer
	{
		[SerializeField] private Renderer ballRnd;

		public override void UpdateViewer()
		{
			base.UpdateViewer();

			ballRnd.enabled = ((Ball)Entity).Carrier == null;
		}
	}
}
