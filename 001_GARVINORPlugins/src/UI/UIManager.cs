using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
	/// <summary>
	/// Sits on the root canvas and answers UI-wide questions about the pointer and keyboard shortcuts.
	/// </summary>
	public class UIManager : AdvancedUIMonoBehaviour
	{
		public static UIManager Instance { get; private set; }

		public UIManager()
		{
			Instance = this;
		}

		/// <summary>Shortcuts are off while an input field has the focus, so typing doesn't trigger them.</summary>
		public bool AreShortcutEnabled
		{
			get
			{
				EventSystem eventSystem = EventSystem.current;
				return eventSystem == null
					|| eventSystem.currentSelectedGameObject == null
					|| eventSystem.currentSelectedGameObject.GetComponent<InputField>() == null;
			}
		}

		public bool IsPointerOverUIElement()
		{
			return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
		}
	}
}
