/*
 * A storable bot design made of four module choices, serialized to JSON through Newtonsoft
 * attributes. CopyData copies the base data, then the four module fields from another Blueprint;
 * GetStats sums the configured stats of three of the modules.
 */
using GARVINOR.Plugins.DataStorage;
using Newtonsoft.Json;

namespace GARVINOR.Games.Gladiabots
{
	[System.Serializable]
	public class Blueprint : StorableObject
	{
		#region Fields
		[JsonProperty]
		public LocomotionModule locomotionModule;
		[JsonProperty]
		public WeaponModule weaponModule;
		[JsonProperty]
		public ArmorModule armorModule;
		[JsonProperty]
		public CapacityModule capacityModule;
		#endregion

		#region Constructors
		public Blueprint() : base()
		{

		}
		public Blueprint(string name) : base(name)
		{
			
		}
		#endregion

		#region Methods
		public override void CopyData(StorableObject originalObject)
		{
			base.CopyData(originalObject);
			
			// The cast throws InvalidCastException if originalObject is not a Blueprint.
			Blueprint blueprint = (Blueprint)originalObject;
			locomotionModule = blueprint.locomotionModule;
			weaponModule = blueprint.weaponModule;
			armorModule = blueprint.armorModule;
			capacityModule = blueprint.capacityModule;
		}

		public BlueprintStats GetStats()
		{
			BlueprintStats stats = new BlueprintStats();

			// Starts from all-zero stats and adds the locomotion, weapon and armor config stats;
			// capacityModule contributes nothing here.
			stats += ModuleManager.Instance.GetLocomotionModuleConfig(locomotionModule).Stats;
			stats += ModuleManager.Instance.GetWeaponModuleConfig(weaponModule).Stats;
			stats += ModuleManager.Instance.GetArmorModuleConfig(armorModule).Stats;

			return stats;
		}
		#endregion
	}
}
