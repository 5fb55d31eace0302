/*
 * Names three armor module choices, LightWeight is 0 and Carapace is 2.
 */
namespace GARVINOR.Games.Gladiabots
{
	public enum ArmorModule
	{
		LightWeight,
		Reinforced,
		Carapace
	}
} // ns Gladiabots
