/*
 * A panel that picks a node type. ShowFor stores a callback and whether the node is new, then
 * disables the button of the current type. A button click hides the panel and passes the chosen
 * type to the stored callback. Cancel also hides it, and for a new node it also cancels the node
 * editor panel.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    /// <summary>
    /// Asks which type a node is (condition, action or neutral) and hands the choice to a callback.
    /// </summary>
    public class AINodeTypeListPanel : UIPanel
    {
        /// <summary>
        /// Receives the type chosen with one of the three buttons.
        /// </summary>
        public delegate void OnTypeSelectedHandler(AINodeType type);

        // Instance ////////////////////////////////////////////////////////////
        public static AINodeTypeListPanel Instance { get; private set; }
        public AINodeTypeListPanel() { Instance = this; }

        // UI //////////////////////////////////////////////////////////////////
        [SerializeField] private Button conditionButton;
        [SerializeField] private Button actionButton;
        [SerializeField] private Button neutralButton;

        // Data ////////////////////////////////////////////////////////////////
        private OnTypeSelectedHandler onTypeSelected;
        /// <summary>
        /// Kept from ShowFor so that cancelling can tell a new node from an existing one.
        /// </summary>
        private bool isNewNode;

        // Control /////////////////////////////////////////////////////////////
        /// <summary>The current type is not offered again.</summary>
        public void ShowFor(AINodeType currentType, bool isNewNode, OnTypeSelectedHandler onTypeSelected)
        {
            this.onTypeSelected = onTypeSelected;
            this.isNewNode = isNewNode;

            // The current type's button is disabled, so the callback only ever gets a different
            // type.
            conditionButton.interactable = currentType != AINodeType.Condition;
            actionButton.interactable = currentType != AINodeType.Action;
            neutralButton.interactable = currentType != AINodeType.Neutral;

            Show();
        }

        /// <summary>
        /// The panel hides before the callback runs; with no callback set, the choice is dropped.
        /// </summary>
        private void Select(AINodeType type)
        {
            Hide();

            if (onTypeSelected != null)
            {
                onTypeSelected(type);
            }
        }

        // Buttons /////////////////////////////////////////////////////////////
        public void OnConditionButtonClick()
        {
            Select(AINodeType.Condition);
        }

        public void OnActionButtonClick()
        {
            Select(AINodeType.Action);
        }

        public void OnNeutralButtonClick()
        {
            Select(AINodeType.Neutral);
        }

        /// <summary>A new node without a type is not created.</summary>
        public void OnCancelButtonClick()
        {
            Hide();

            // For an existing node, cancelling only closes this panel and leaves its type
            // unchanged.
            if (isNewNode)
            {
                AINodeEditorPanel.Instance.OnCancelButtonClick();
            }
        }
    }
}
