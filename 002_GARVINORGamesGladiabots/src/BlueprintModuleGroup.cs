using System.Collections.Generic;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// Binds a BlueprintModuleGroupComponent to one kind of module: switching a toggle on hands its
	/// module to the callback, and SetModule shows a module as chosen.
	/// </summary>
	public abstract class BlueprintModuleGroup<T_MODULE>
	{
		public delegate void OnModuleSelectedHandler(T_MODULE module);

		private readonly BlueprintModuleGroupComponent component;
		private readonly IList<T_MODULE> modules;
		private bool isSettingModule;

		/// <summary>A module enum: one toggle per value, in order.</summary>
		protected BlueprintModuleGroup(BlueprintModuleGroupComponent component, OnModuleSelectedHandler onModuleSelected)
		{
			this.component = component;
			this.modules = (T_MODULE[])System.Enum.GetValues(typeof(T_MODULE));

			for (int i = 0; i < component.ModuleToggles.Length && i < modules.Count; i++)
			{
				T_MODULE module = modules[i];
				component.ModuleToggles[i].onValueChanged.AddListener(isOn =>
				{
					if (isOn && !isSettingModule)
						onModuleSelected(module);
				});
			}
		}

		public void SetModule(T_MODULE module)
		{
			isSettingModule = true;
			int index = modules.IndexOf(module);
			for (int i = 0; i < component.ModuleToggles.Length; i++)
				component.ModuleToggles[i].isOn = i == index;
			component.ModuleLabel.text = module.ToString();
			isSettingModule = false;
		}
	}

	public class ArmorBlueprintModuleGroup : BlueprintModuleGroup<ArmorModule>
	{
		public ArmorBlueprintModuleGroup(BlueprintModuleGroupComponent component, OnModuleSelectedHandler onModuleSelected)
			: base(component, onModuleSelected) { }
	}

	public class LocomotionBlueprintModuleGroup : BlueprintModuleGroup<LocomotionModule>
	{
		public LocomotionBlueprintModuleGroup(BlueprintModuleGroupComponent component, OnModuleSelectedHandler onModuleSelected)
			: base(component, onModuleSelected) { }
	}

	public class WeaponBlueprintModuleGroup : BlueprintModuleGroup<WeaponModule>
	{
		public WeaponBlueprintModuleGroup(BlueprintModuleGroupComponent component, OnModuleSelectedHandler onModuleSelected)
			: base(component, onModuleSelected) { }
	}

	public class CapacityBlueprintModuleGroup : BlueprintModuleGroup<CapacityModule>
	{
		public CapacityBlueprintModuleGroup(BlueprintModuleGroupComponent component, OnModuleSelectedHandler onModuleSelected)
			: base(component, onModuleSelected) { }
	}

	/// <summary>The AI slot: the blueprints screen holds a field of it, which nothing fills.</summary>
	public class AIBlueprintModuleGroup
	{
	}
}
