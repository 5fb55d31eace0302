/*
 * Names the event kinds an EntityEvent carries: three for bots, one for bases.
 */
namespace GARVINOR.Games.Gladiabots
{
	public enum EntityEventType
	{
		Bot_Fire,
		Bot_Impact,
		Bot_ShieldImpact,
		Base_Score,
	}
} // ns Gladiabots
