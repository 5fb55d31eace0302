/*
 * Names three capacity module choices, numbered 0 to 2 in declared order.
 */
namespace GARVINOR.Games.Gladiabots
{
	public enum CapacityModule
	{
		Capacity1,
		Capacity2,
		Capacity3,
	}
} // ns Gladiabots
