using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// The widgets of one module slot in the blueprints screen: a toggle per module, in the order of
	/// the module enum, and a label naming the chosen one.
	/// </summary>
	public class BlueprintModuleGroupComponent : MonoBehaviour
	{
		[SerializeField] private Toggle[] moduleToggles;
		[SerializeField] private Text moduleLabel;

		public Toggle[] ModuleToggles { get { return moduleToggles; } }
		public Text ModuleLabel { get { return moduleLabel; } }
	}
}
