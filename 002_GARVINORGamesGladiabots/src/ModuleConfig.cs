/*
 * Inspector-editable data for bot modules: each config pairs a module value with its stat bonuses,
 * some also with a model prefab, and BlueprintStats adds field by field so stats can be summed.
 */
using System;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	[Serializable]
	public struct BlueprintStats
	{
		public int Armor;
		public int Mobility;
		public int Damages;
		public int RateOfFire;
		public int Precision;

		/// <summary>
		/// Field-wise sum, e.g. Armor 2 plus 3 gives 5; int fields wrap silently on overflow in an
		/// unchecked context.
		/// </summary>
		public static BlueprintStats operator +(BlueprintStats a, BlueprintStats b)
		{
			return new BlueprintStats
				{
					Armor = a.Armor + b.Armor,
					Mobility = a.Mobility + b.Mobility,
					Damages = a.Damages + b.Damages,
					RateOfFire = a.RateOfFire + b.RateOfFire,
					Precision = a.Precision + b.Precision
				};
		}
	}

	[Serializable]
	public class ModuleConfig<T>
	{
		public T Module;
		public BlueprintStats Stats;
	}

	[Serializable]
	public class ModuleWithModelConfig<T> : ModuleConfig<T>
	{
		public GameObject ModelPfb;
	}

	[Serializable]
	public class LocomotionModuleConfig : ModuleWithModelConfig<LocomotionModule>
	{ }

	[Serializable]
	public class ArmorModuleConfig : ModuleConfig<ArmorModule>
	{ }

	[Serializable]
	public class WeaponModuleConfig : ModuleWithModelConfig<WeaponModule>
	{ }

	[Serializable]
	public class CapacityModuleConfig : ModuleWithModelConfig<CapacityModule>
	{ }
}
