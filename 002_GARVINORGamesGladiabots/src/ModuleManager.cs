/*
 * Looks up the config for a module value from four inspector-filled arrays. Each getter puts its
 * array into a base-typed local, builds the matching dictionary on first use, then indexes it by
 * module and casts back to the derived config type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public class ModuleManager : MonoBehaviour
	{
		public static ModuleManager Instance { get; private set; }

		[SerializeField]
		private LocomotionModuleConfig[] locomotionModuleConfigs;
		[SerializeField]
		private ArmorModuleConfig[] armorModuleConfigs;
		[SerializeField]
		private WeaponModuleConfig[] weaponModuleConfigs;
		[SerializeField]
		private CapacityModuleConfig[] capacityModuleConfigs;

		/// <summary>
		/// Null until the first lookup of that kind; once built they are never rebuilt, so later
		/// array edits are not seen.
		/// </summary>
		private Dictionary<LocomotionModule, ModuleConfig<LocomotionModule>> indexedLocomotionModuleConfigs;
		private Dictionary<ArmorModule, ModuleConfig<ArmorModule>> indexedArmorModuleConfigs;
		private Dictionary<WeaponModule, ModuleConfig<WeaponModule>> indexedWeaponModuleConfigs;
		private Dictionary<CapacityModule, ModuleConfig<CapacityModule>> indexedCapacityModuleConfigs;

		public ModuleManager()
		{
			Instance = this;
		}

		/// <summary>
		/// Indexes configs by their Module; a duplicate module makes Add throw ArgumentException,
		/// and a null array throws when its Length is read.
		/// </summary>
		private void AssertModuleConfigIndexation<T_MODULE>(
			ref ModuleConfig<T_MODULE>[] moduleConfigs,
			ref Dictionary<T_MODULE, ModuleConfig<T_MODULE>> indexedModuleConfigs)
		{
			if (indexedModuleConfigs == null)
			{
				indexedModuleConfigs = new Dictionary<T_MODULE, ModuleConfig<T_MODULE>>();

				for (int i = 0; i < moduleConfigs.Length; i++)
				{
					ModuleConfig<T_MODULE> moduleConfig = moduleConfigs[i];
					indexedModuleConfigs.Add(moduleConfig.Module, moduleConfig);
				}
			}
		}

		public LocomotionModuleConfig GetLocomotionModuleConfig(LocomotionModule module)
		{
			// ref needs a variable of the exact parameter type, so the derived array goes into a
			// base-typed local, which array covariance allows.
			ModuleConfig<LocomotionModule>[] configs = locomotionModuleConfigs;
			AssertModuleConfigIndexation(ref configs, ref indexedLocomotionModuleConfigs);

			// An unconfigured module throws KeyNotFoundException; the cast holds because every
			// value came from the LocomotionModuleConfig array.
			return (LocomotionModuleConfig)indexedLocomotionModuleConfigs[module];
		}

		public ArmorModuleConfig GetArmorModuleConfig(ArmorModule module)
		{
			ModuleConfig<ArmorModule>[] configs = armorModuleConfigs;
			AssertModuleConfigIndexation(ref configs, ref indexedArmorModuleConfigs);
			
			return (ArmorModuleConfig)indexedArmorModuleConfigs[module];
		}

		public WeaponModuleConfig GetWeaponModuleConfig(WeaponModule module)
		{
			ModuleConfig<WeaponModule>[] configs = weaponModuleConfigs;
			AssertModuleConfigIndexation(ref configs, ref indexedWeaponModuleConfigs);

			return (WeaponModuleConfig)indexedWeaponModuleConfigs[module];
		}

		public CapacityModuleConfig GetCapacityModuleConfig(CapacityModule module)
		{
			ModuleConfig<CapacityModule>[] configs = capacityModuleConfigs;
			AssertModuleConfigIndexation(ref configs, ref indexedCapacityModuleConfigs);

			return (CapacityModuleConfig)indexedCapacityModuleConfigs[module];
		}
	}
}
