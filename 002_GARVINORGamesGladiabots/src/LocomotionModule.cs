/*
 * Names three locomotion module choices, with UAV as the default zero value.
 */
namespace GARVINOR.Games.Gladiabots
{
	public enum LocomotionModule
	{
		UAV,
		Quadruped,
		Biped,
	}
} // ns Gladiabots
