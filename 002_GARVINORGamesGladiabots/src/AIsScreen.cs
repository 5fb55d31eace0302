/*
 * Screen that fills its list with the game's AIs once at Start. UpdateAIList can be called again
 * to refresh the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class AIsScreen : GladiabotsUIScreen
	{
		[SerializeField] private AIUIList aiList;

		protected override void Start()
		{
			base.Start();
			UpdateAIList();
		}

		public void UpdateAIList()
		{
			List<AI> ais = GladiabotsGame.Instance.GetAIs();
			aiList.SetData(ais);
		}
	}
}
