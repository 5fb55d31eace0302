/*
 * Names three weapon module choices, with Railgun as the default zero value.
 */
namespace GARVINOR.Games.Gladiabots
{
	public enum WeaponModule
	{
		Railgun,
		MachineGun,
		Shotgun,
	}
} // ns Gladiabots
