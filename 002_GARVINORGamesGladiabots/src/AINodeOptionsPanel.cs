/*
 * Options menu for a single node. OpenForNodeViewer stores the viewer that opened it, shows the
 * edit button only for action and condition nodes, and shows the panel. Each button then forwards
 * to that stored viewer and hides the panel, so the buttons rely on OpenForNodeViewer having run
 * first. Delete asks for confirmation, and only the confirm callback deletes and hides.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeOptionsPanel : UIPanel
    {
        // Instance ////////////////////////////////////////////////////////////
        public static AINodeOptionsPanel Instance { get; private set; }
        public AINodeOptionsPanel() { Instance = this; }

        // UI //////////////////////////////////////////////////////////////////
        [SerializeField] private RectTransform editButton;

        // Data ////////////////////////////////////////////////////////////////
        private AINodeViewer nodeViewer;

        // Control /////////////////////////////////////////////////////////////
        public void OpenForNodeViewer(AINodeViewer nodeViewer)
        {
            this.nodeViewer = nodeViewer;

            // Edit button is available on condition and action nodes only (not on neutral nodes)
            editButton.SetVisibility(this.nodeViewer.Node.Type == AINodeType.Action || this.nodeViewer.Node.Type == AINodeType.Condition, true);

            Show();
        }

        // Buttons /////////////////////////////////////////////////////////////
        public void OnEditButtonClick()
        {
            nodeViewer.Edit();
            Hide();
        }

        public void OnDuplicateButtonClick()
        {
            nodeViewer.Duplicate();
            Hide();
        }

        public void OnDeleteButtonClick()
        {
            // The callback reads the nodeViewer field when the user confirms, not when the
            // question opens, so it acts on whichever viewer is stored at that moment.
            ABQuestionPanel.Instance.Show(
                "DELETE NODE",
                "Are you sure you want to delete this node?",
                "DELETE",
                "CANCEL",
                () =>
                {
                    nodeViewer.Delete();
                    Hide();
                });
        }
    }
}
