/*
 * Zooming is allowed only when the base permits it and neither the AI list nor the node editor
 * panel is shown.
 */
using GARVINOR.Plugins.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class AIViewerGUIController : GUIController
	{
		#region Properties
		protected override bool CanZoom() { return base.CanZoom()
				&& !AIListPanel.Instance.IsShown()
				&& !AINodeEditorPanel.Instance.IsShown(); }
		#endregion
	}
}
