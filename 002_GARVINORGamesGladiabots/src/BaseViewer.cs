/*
 * Shows a base's score; on a Base_Score event it logs the scoring instead of passing the event on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// Shows a base and the points scored at it.
	/// </summary>
	public class BaseViewer : GladiabotsEntityViewer
	{
		[SerializeField] private Text scoreLabel;

		public override void UpdateViewer()
		{
			// The label is refreshed before the base viewer update, from the score the Base entity
			// holds.
			scoreLabel.text = ((Base)Entity).Score.ToString();

			base.UpdateViewer();
		}

		protected override void ExecuteEvent(EntityEvent entityEvent)
		{
			// Events other than Base_Score go to the base viewer; a score event only writes a log
			// line.
			if (entityEvent.type != EntityEventType.Base_Score)
			{
				base.ExecuteEvent(entityEvent);
				return;
			}

			Debug.LogFormat("{0} scored ({1})", Entity.Name, ((Base)Entity).Score);
		}
	}
}
