/*
 * Blueprint editor. LoadBlueprint sets the current blueprint and redraws the screen. Each
 * Set*Module method writes one module into that blueprint, redraws and saves all blueprints, and
 * those methods are also handed as callbacks to the module groups built in Start. UpdateDisplay
 * refreshes the name, the module pickers and the stat bars, then rebuilds the bot preview. The
 * locomotion model goes under the container, the weapon and capacity models go into slots found
 * inside that model, and armor pieces are switched on or off. The next and previous buttons step
 * through the game's blueprint list.
 */
using GARVINOR.Games.Gladiabots;
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class BlueprintsScreen : GladiabotsUIScreen
	{
		[SerializeField] private Text nameLabel;
		[SerializeField] private BlueprintModuleGroupComponent weaponModuleGroupCpnt;
		[SerializeField] private BlueprintModuleGroupComponent locomotionModuleGroupCpnt;
		[SerializeField] private BlueprintModuleGroupComponent capacityModuleGroupCpnt;
		[SerializeField] private BlueprintModuleGroupComponent armorModuleGroupCpnt;
		[SerializeField] private BlueprintModuleGroupComponent aiModuleGroupCpnt;
		[SerializeField] private StatBar mobilityStatBar;
		[SerializeField] private StatBar armorStatBar;
		[SerializeField] private StatBar damagesStatBar;
		[SerializeField] private StatBar rateOfFireStatBar;
		[SerializeField] private StatBar precisionStatBar;
		[SerializeField] private Transform botContainerTfm;

		private WeaponBlueprintModuleGroup weaponModuleGroup;
		private LocomotionBlueprintModuleGroup locomotionModuleGroup;
		private CapacityBlueprintModuleGroup capacityModuleGroup;
		private ArmorBlueprintModuleGroup armorModuleGroup;
		private AIBlueprintModuleGroup aiModuleGroup;
		private Blueprint currentBlueprint;

		protected override void Start()
		{
			base.Start();

			// The groups exist only after Start, and UpdateDisplay calls into them, so a blueprint
			// must not be loaded before Start has run.
			armorModuleGroup = new ArmorBlueprintModuleGroup(armorModuleGroupCpnt, SetArmorModule);
			locomotionModuleGroup = new LocomotionBlueprintModuleGroup(locomotionModuleGroupCpnt, SetLocomotionModule);
			weaponModuleGroup = new WeaponBlueprintModuleGroup(weaponModuleGroupCpnt, SetWeaponModule);
			capacityModuleGroup = new CapacityBlueprintModuleGroup(capacityModuleGroupCpnt, SetCapacityModule);
		}

		protected override void PreShow()
		{
			base.PreShow();

			// Each show refreshes the blueprint list panel before displaying it, so blueprints
			// added while the screen was hidden are listed.
			BlueprintListPanel.Instance.UpdateList();
			BlueprintListPanel.Instance.Show();
		}

		public void LoadBlueprint(Blueprint blueprint)
		{
			currentBlueprint = blueprint;

			UpdateDisplay();
		}

		public void SetArmorModule(ArmorModule armorModule)
		{
			// Requires a loaded blueprint; the change is drawn and saved at once through
			// OnBlueprintUpdate.
			currentBlueprint.armorModule = armorModule;

			OnBlueprintUpdate();
		}

		public void SetLocomotionModule(LocomotionModule locomotionModule)
		{
			currentBlueprint.locomotionModule = locomotionModule;

			OnBlueprintUpdate();
		}

		public void SetWeaponModule(WeaponModule weaponModule)
		{
			currentBlueprint.weaponModule = weaponModule;

			OnBlueprintUpdate();
		}

		public void SetCapacityModule(CapacityModule capacityModule)
		{
			currentBlueprint.capacityModule = capacityModule;

			OnBlueprintUpdate();
		}

		private void UpdateDisplay()
		{
			nameLabel.text = currentBlueprint.Name;
			armorModuleGroup.SetModule(currentBlueprint.armorModule);
			locomotionModuleGroup.SetModule(currentBlueprint.locomotionModule);
			weaponModuleGroup.SetModule(currentBlueprint.weaponModule);
			capacityModuleGroup.SetModule(currentBlueprint.capacityModule);

			// Stats are read after the modules are set, so the bars match the blueprint's current
			// modules.
			BlueprintStats stats = currentBlueprint.GetStats();
			mobilityStatBar.SetValue(stats.Mobility);
			armorStatBar.SetValue(stats.Armor);
			damagesStatBar.SetValue(stats.Damages);
			rateOfFireStatBar.SetValue(stats.RateOfFire);
			precisionStatBar.SetValue(stats.Precision);

			// Locomotion
			string moduleName = currentBlueprint.locomotionModule.ToString();
			GameObject modulePfb = ModuleManager.Instance.GetLocomotionModuleConfig(currentBlueprint.locomotionModule).ModelPfb;
			Transform moduleTfm = SetModule(moduleName, modulePfb, botContainerTfm);

			// Weapon
			moduleName = currentBlueprint.weaponModule.ToString();
			modulePfb = ModuleManager.Instance.GetWeaponModuleConfig(currentBlueprint.weaponModule).ModelPfb;
			// GetComponentInChildren also searches moduleTfm itself, and the locomotion model must
			// contain a WeaponSlot, otherwise weaponSlot is null and the next line throws.
			WeaponSlot weaponSlot = moduleTfm.GetComponentInChildren<WeaponSlot>();
			SetModule(moduleName, modulePfb, weaponSlot.transform);

			// Capacity
			moduleName = currentBlueprint.capacityModule.ToString();
			modulePfb = ModuleManager.Instance.GetCapacityModuleConfig(currentBlueprint.capacityModule).ModelPfb;
			CapacitySlot capacitySlot = moduleTfm.GetComponentInChildren<CapacitySlot>();
			SetModule(moduleName, modulePfb, capacitySlot.transform);

			// Armor
			foreach (ArmorElement armorElement in moduleTfm.GetComponentsInChildren<ArmorElement>(true))
				armorElement.gameObject.SetActive(armorElement.ArmorModule == currentBlueprint.armorModule);
		}

		private Transform SetModule(string moduleName, GameObject modulePfb, Transform parentTfm)
		{
			// The model is reused when the parent holds exactly one child named after the module.
			// For example, changing only the weapon keeps the locomotion model and its slots
			// intact.
			if (parentTfm.childCount == 1 && parentTfm.GetChild(0).name == moduleName)
				return parentTfm.GetChild(0);

			// Destroy all current children
			for (int i = 0; i < parentTfm.childCount; ++i)
			{
				Transform childTfm = parentTfm.GetChild(i);
				// Destroy takes effect at the end of the frame, so childCount does not shrink
				// during the loop and each index still reaches a child.
				Destroy(childTfm.gameObject);
			}

			GameObject moduleGo = (GameObject)Instantiate(modulePfb, parentTfm.position, parentTfm.rotation);
			// The name is set to the module's name so the reuse check above recognises this model
			// on the next redraw.
			moduleGo.name = moduleName;
			Transform moduleTfm = moduleGo.transform;
			// Assigning parent keeps the world pose, so the model stays at the parent's position
			// and rotation where it was spawned.
			moduleTfm.parent = parentTfm;

			return moduleTfm;
		}

		public void OnAddBlueprintButtonClick()
		{
			List<Blueprint> blueprints = GladiabotsGame.Instance.GetBlueprints();
			List<string> reservedNames = new List<string>();
			for (int i = 0; i < blueprints.Count; ++i)
			{
				// Existing names are reserved so the input panel refuses duplicates.
				reservedNames.Add(blueprints[i].Name);
			}

			TextInputPanel.Instance.ShowFor("ENTER BLUEPRINT NAME", "<Blueprint name>", string.Empty, 3, 30, reservedNames,
				"Name already used!", delegate (string blueprintName)
				{
					Blueprint newBlueprint = new Blueprint(blueprintName);
					// The new blueprint is stored and the list refreshed, but it is not loaded
					// into the editor.
					PlayerBlueprintStorageManager.Instance.AddObject(newBlueprint, true);
					BlueprintListPanel.Instance.UpdateList();
				});
		}

		public void OnNextBlueprintButtonClick()
		{
			ChangeCurrentBlueprintIndex(1);
		}

		public void OnPreviousBlueprintButtonClick()
		{
			ChangeCurrentBlueprintIndex(-1);
		}

		private void ChangeCurrentBlueprintIndex(int delta)
		{
			if (currentBlueprint == null)
				return;

			List<Blueprint> blueprints = GladiabotsGame.Instance.GetBlueprints();

			// Example: with three blueprints and the current one at index 2, a delta of +1 gives
			// 3, which is out of range, so nothing loads and the list does not wrap. If the
			// current blueprint is not in the list, IndexOf gives -1, so +1 loads index 0.
			int currentBlueprintIndex = blueprints.IndexOf(currentBlueprint);

			int newBlueprintIndex = currentBlueprintIndex + delta;
			if (newBlueprintIndex < 0 || newBlueprintIndex >= blueprints.Count)
				return;

			LoadBlueprint(blueprints[newBlueprintIndex]);
		}

		private void OnBlueprintUpdate()
		{
			// The display is redrawn first and then every blueprint is saved, after each single
			// module change.
			UpdateDisplay();
			GladiabotsGame.Instance.SaveBlueprints();
		}
	}
}
