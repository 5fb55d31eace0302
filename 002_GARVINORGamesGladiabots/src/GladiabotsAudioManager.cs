/*
 * Subclass of the plugin AudioManager that adds no members.
 */
using GARVINOR.Plugins.Audio;

namespace GARVINOR.Games.Gladiabots
{
	public class GladiabotsAudioManager : AudioManager
	{
	}
}
