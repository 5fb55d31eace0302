/*
 * Holds eight assigned AudioSources and one private method per source that plays it, four for
 * leg-up and four for leg-down sounds. Being private and parameterless, the methods can be reached
 * by Unity's name-based calls such as animation events.
 */
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public class BotSFXTrigger : MonoBehaviour
	{
		[SerializeField]
		private AudioSource legUp1;
		[SerializeField]
		private AudioSource legUp2;
		[SerializeField]
		private AudioSource legUp3;
		[SerializeField]
		private AudioSource legUp4;
		[SerializeField]
		private AudioSource legDown1;
		[SerializeField]
		private AudioSource legDown2;
		[SerializeField]
		private AudioSource legDown3;
		[SerializeField]
		private AudioSource legDown4;

		private void PlayLegUp1() { legUp1.Play(); }
		private void PlayLegUp2() { legUp2.Play(); }
		private void PlayLegUp3() { legUp3.Play(); }
		private void PlayLegUp4() { legUp4.Play(); }
		private void PlayLegDown1() { legDown1.Play(); }
		private void PlayLegDown2() { legDown2.Play(); }
		private void PlayLegDown3() { legDown3.Play(); }
		private void PlayLegDown4() { legDown4.Play(); }
	}
}
