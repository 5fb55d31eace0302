/*
 * Names four entity kinds: bot, base, ball and hotspot, numbered 0 to 3.
 */
namespace GARVINOR.Games.Gladiabots
{
	public enum EntityType
	{
		Bot,
		Base,
		Ball,
		Hotspot,
	}
} // ns Gladiabots
