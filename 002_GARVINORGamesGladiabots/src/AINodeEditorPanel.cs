/*
 * Edits an AI node on a private copy, so the caller's node is untouched until the user applies.
 * EditNode copies the node, stores the apply and cancel callbacks and shows the panel. Each pick
 * from the type, action, condition, target type or target selector lists writes into the copy,
 * runs ValidateNode to replace values that no longer fit, and redraws with UpdateFromNode. For a
 * new node, each pick opens the next list, walking the user through type, action or target,
 * selector and condition. Apply copies the negation toggle and filter rows into the copy and hands
 * it to the apply callback; cancel calls the cancel callback; both end the edit and hide the
 * panel.
 */
using GARVINOR.Plugins.Collection;
using GARVINOR.Plugins.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeEditorPanel : UIPanel
    {
        // Callbacks ///////////////////////////////////////////////////////////
        public delegate void OnNodeEditionValidatedHandler(AINode node);
        public delegate void OnNodeEditionCancelledHandler();
        /// <summary>
        /// Each callback fires at most once per edit: apply and cancel set the one they call back
        /// to null, and EditNode replaces both.
        /// </summary>
        private OnNodeEditionValidatedHandler onNodeEditionValidated;
        private OnNodeEditionCancelledHandler onNodeEditionCancelled;

        // Instance ////////////////////////////////////////////////////////////
        public static AINodeEditorPanel Instance { get; private set; }
        /// <summary>
        /// The most recently constructed panel is the one that list rows and other panels reach
        /// through Instance.
        /// </summary>
        public AINodeEditorPanel() { Instance = this; }

        // UI //////////////////////////////////////////////////////////////////
        [SerializeField] private RectTransform actionGroupRectTfm;
        [SerializeField] private RectTransform conditionGroupRectTfm;
        [SerializeField] private RectTransform targetTypeGroupRectTfm;
        [SerializeField] private RectTransform targetSelectorGroupRectTfm;
        /// <summary>
        /// Each animator's "Selected" bool mirrors whether the matching drop-down list is open.
        /// </summary>
        [SerializeField] private Animator actionButtonAnim;
        [SerializeField] private Animator conditionButtonAnim;
        [SerializeField] private Animator targetTypeButtonAnim;
        [SerializeField] private Animator targetSelectorButtonAnim;
        /// <summary>
        /// Drop-down lists that are refilled, each time they open, with only the values valid for
        /// the copy at that moment.
        /// </summary>
        [SerializeField] private AINodeActionUIList actionList;
        [SerializeField] private AINodeConditionUIList conditionList;
        [SerializeField] private AINodeTargetTypeUIList targetTypeList;
        [SerializeField] private AINodeTargetSelectorUIList targetSelectorList;
        [SerializeField] private AINodeTargetFilterCategoryUIList filterCategoryList;
        [SerializeField] private RectTransform noFilterMessage;
        [SerializeField] private Image actionIcon;
        [SerializeField] private Text actionLabel;
        [SerializeField] private Image conditionIcon;
        [SerializeField] private Text conditionLabel;
        [SerializeField] private Toggle negativeConditionToggle;
        [SerializeField] private Image targetTypeIcon;
        [SerializeField] private Text targetTypeLabel;
        [SerializeField] private Image targetSelectorIcon;
        [SerializeField] private Text targetSelectorLabel;

        // Data ////////////////////////////////////////////////////////////////
        private AINode nodeCopy = new AINode();
        /// <summary>
        /// When true, each value pick opens the next list, and picking the value already set still
        /// revalidates and redraws.
        /// </summary>
        private bool isNewNode;
        /// <summary>
        /// True from EditNode until apply or cancel; ShowIfNeeded only reshows the panel while it
        /// is set.
        /// </summary>
        private bool isEditing;
        /// <summary>
        /// Buffer prepared by CollectionTools.Init and filled by GetSelectedFilters.
        /// </summary>
        private List<AINodeTargetFilter> selectedFilters;

        // Control /////////////////////////////////////////////////////////////
        public void EditNode(AINode node, OnNodeEditionValidatedHandler onNodeEditionValidated = null, OnNodeEditionCancelledHandler onNodeEditionCancelled = null, bool isNewNode = false)
        {
            // Make sure we don't initiate recursive calls
            Hide();

            // Copy the node that needs editing
            nodeCopy.Copy(node);
            isEditing = true;
            
            // Store callbacks
            this.onNodeEditionValidated = onNodeEditionValidated;
            this.onNodeEditionCancelled = onNodeEditionCancelled;

            // Update UI
            UpdateFromNode();
            // Must be stored before the type panel opens below, because OnTypeValueSelected reads
            // it to decide whether to open the next list.
            this.isNewNode = isNewNode;

            // Hide drop downs
            actionList.Hide();
            conditionList.Hide();
            targetTypeList.Hide();
            targetSelectorList.Hide();

            // Show node editor
            Show();

            // If it's a new node, show type selector
            if(this.isNewNode)
            {
                // OnTypeValueSelected is passed as the callback, so the type the user picks comes
                // back to the copy through it.
                AINodeTypeListPanel.Instance.ShowFor(nodeCopy.Type, isNewNode, OnTypeValueSelected);
            }
        }
        /// <summary>
        /// Applies a picked node type. ValidateNode reads the type to decide whether the action and
        /// condition need fixing, so it runs before the redraw. For a new node, the next step
        /// depends on the type: action nodes open the action list (which then leads to the target
        /// type list), condition nodes start with the target type list (the condition is picked
        /// last), and neutral nodes have nothing more to choose and are applied at once.
        /// </summary>
        private void OnTypeValueSelected(AINodeType type)
        {
            nodeCopy.Type = type;
            ValidateNode();
            UpdateFromNode();

            // Open list for next picking step
            if(isNewNode)
            {
                switch(nodeCopy.Type)
                {
                    case AINodeType.Action:
                    {
                        OnActionButtonClick();
                        break;
                    }
                    case AINodeType.Condition:
                    {
                        OnTargetTypeButtonClick();
                        break;
                    }
                    case AINodeType.Neutral:
                    {
                        OnApplyButtonClick();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reshows the panel only while an edit is open, and never for a copy whose type is
        /// Neutral.
        /// </summary>
        public void ShowIfNeeded()
        {
            // Don't show for neutral nodes
            if(nodeCopy.Type == AINodeType.Neutral)
            {
                return;
            }

            if(isEditing)
            {
                Show();
            }
        }
        /// <summary>
        /// Brings each field of the copy back into the set the node itself reports as valid, in a
        /// fixed order: action, target type, target selector, condition, then filters. Each later
        /// valid set is queried after the earlier fields are fixed, so any dependence on them sees
        /// the corrected values. An invalid value falls back to the first valid entry, or to a
        /// fixed default (Idle, Self, Any, Exists) when the set is empty; e.g. if the valid actions
        /// are [A, B] and the current one is neither, it becomes A. The action and condition are
        /// only checked for nodes of that type.
        /// </summary>
        private void ValidateNode()
        {
            // Fix action
            if(nodeCopy.Type == AINodeType.Action)
            {
                List<AINodeAction> validActions = nodeCopy.GetValidActions();
                if(!validActions.Contains(nodeCopy.Action))
                {
                    // Invalid, fix it with first "valid" one
                    if(validActions.Count > 0)
                    {
                        nodeCopy.Action = validActions[0];
                    }
                    // Invalid, and no fallback, use default
                    else
                    {
                        nodeCopy.Action = AINodeAction.Idle;
                    }
                }
            }

            // Fix target
            List<AINodeTargetType> validTargetTypes = nodeCopy.GetValidTargetTypes();
            if(!validTargetTypes.Contains(nodeCopy.TargetType))
            {
                // Invalid, fix it with first "valid" one
                if(validTargetTypes.Count > 0)
                {
                    nodeCopy.TargetType = validTargetTypes[0];
                }
                // Invalid, and no fallback, use default
                else
                {
                    nodeCopy.TargetType = AINodeTargetType.Self;
                }
            }

            List<AINodeTargetSelector> validTargetSelectors = nodeCopy.GetValidTargetSelectors();
            if(!validTargetSelectors.Contains(nodeCopy.TargetSelector))
            {
                // Invalid, fix it with first "valid" one
                if(validTargetSelectors.Count > 0)
                {
                    nodeCopy.TargetSelector = validTargetSelectors[0];
                }
                // Invalid, and no fallback, use default
                else
                {
                    nodeCopy.TargetSelector = AINodeTargetSelector.Any;
                }
            }

            // Fix condition
            if(nodeCopy.Type == AINodeType.Condition)
            {
                List<AINodeCondition> validConditions = nodeCopy.GetValidConditions();
                if(!validConditions.Contains(nodeCopy.Condition))
                {
                    // Invalid, fix it with first "valid" one
                    if(validConditions.Count > 0)
                    {
                        nodeCopy.Condition = validConditions[0];
                    }
                    // Invalid, and no fallback, use default
                    else
                    {
                        nodeCopy.Condition = AINodeCondition.Exists;
                    }
                }
            }

            // Update list of selected filters, don't keep filters that don't apply to new target
            List<AINodeTargetFilter> validTargetFilters = nodeCopy.GetValidTargetFilters();
            // Assumes TargetFilters is not null. Removing a filter shifts the later ones down one
            // place, so i is stepped back to check the same index again; e.g. with [a, b] and a
            // invalid, a is removed, i goes to -1, and the next pass checks b at index 0.
            for(int i = 0;i < nodeCopy.TargetFilters.Count;i++)
            {
                AINodeTargetFilter filter = nodeCopy.TargetFilters[i];
                if(!validTargetFilters.Contains(filter))
                {
                    nodeCopy.TargetFilters.Remove(filter);
                    --i;
                }
            }
        }
        /// <summary>
        /// Redraws the whole panel from the copy, without changing the copy. A Neutral node matches
        /// neither case of the switch, so the action and condition groups keep whatever visibility
        /// they had before.
        /// </summary>
        public void UpdateFromNode()
        {
            // Close all drop downs
            DropDown.HideDisplayedDropDown();

            // Update node class-specific part
            switch(nodeCopy.Type)
            {
                case AINodeType.Action:
                {
                    actionLabel.text = nodeCopy.Action.ToString();
                    actionIcon.sprite = GladiabotsGame.Instance.GetActionSprite(nodeCopy.Action);
                    // The icon is hidden when the game has no sprite for the action.
                    actionIcon.rectTransform.SetVisibility(actionIcon.sprite != null, true);
                    actionGroupRectTfm.Show(true);
                    conditionGroupRectTfm.Hide(true);
                    break;
                }
                case AINodeType.Condition:
                {
                    conditionLabel.text = nodeCopy.Condition.ToString();
                    conditionIcon.sprite = GladiabotsGame.Instance.GetConditionSprite(nodeCopy.Condition);
                    conditionIcon.rectTransform.SetVisibility(conditionIcon.sprite != null, true);
                    actionGroupRectTfm.Hide(true);
                    conditionGroupRectTfm.Show(true);
                    negativeConditionToggle.isOn = nodeCopy.NegativeCondition;
                    break;
                }
            }

            // Update target
            targetTypeLabel.text = nodeCopy.TargetType.ToString();
            targetTypeIcon.sprite = GladiabotsGame.Instance.GetTargetTypeSprite(nodeCopy.TargetType);
            targetTypeIcon.rectTransform.SetVisibility(targetTypeIcon.sprite != null, true);

            // Update target selector
            // Hide drop down if there is no valid target selector
            List<AINodeTargetSelector> validTargetSelectors = nodeCopy.GetValidTargetSelectors();
            // When there is no valid selector, the group is hidden and its label and icon are left
            // as they were.
            targetSelectorGroupRectTfm.SetVisibility(validTargetSelectors.Count > 0, true);
            if(validTargetSelectors.Count > 0)
            {
                targetSelectorLabel.text = nodeCopy.TargetSelector.ToString();
                targetSelectorIcon.sprite = GladiabotsGame.Instance.GetTargetSelectorSprite(nodeCopy.TargetSelector);
                targetSelectorIcon.rectTransform.SetVisibility(targetSelectorIcon.sprite != null, true);
            }

            // Update target filter categories
            // Hide panel if there is no valid filter category
            List<AINodeTargetFilterCategory> validTargetFilterCategories = nodeCopy.GetValidTargetFilterCategories();
            // Exactly one of the no-filter message and the category list is visible. Categories
            // are only reloaded when some are valid, and the copy's filters are then selected in
            // the freshly set rows.
            noFilterMessage.SetVisibility(validTargetFilterCategories.Count == 0, true);
            filterCategoryList.SetVisibility(validTargetFilterCategories.Count > 0);
            if(validTargetFilterCategories.Count > 0)
            {
                filterCategoryList.SetData(validTargetFilterCategories);
                SelectFilters(nodeCopy.TargetFilters);
            }
        }

        /// <summary>
        /// Every element of filterCategoryList must be an AINodeTargetFilterCategoryUIListElement;
        /// each category row is given the whole filter list.
        /// </summary>
        private void SelectFilters(List<AINodeTargetFilter> filters)
        {
            for(int i = 0;i < filterCategoryList.GetElementCount();i++)
            {
                AINodeTargetFilterCategoryUIListElement categoryElement = filterCategoryList.GetElement(i) as AINodeTargetFilterCategoryUIListElement;
                categoryElement.SelectFilters(filters);
            }
        }

        /// <summary>
        /// Concatenates the selected filters of every category row, in row order, into the
        /// selectedFilters field and returns that field.
        /// </summary>
        private List<AINodeTargetFilter> GetSelectedFilters()
        {
            // Query them from all UI elements
            CollectionTools.Init(ref selectedFilters);
            for(int i = 0;i < filterCategoryList.GetElementCount();i++)
            {
                AINodeTargetFilterCategoryUIListElement categoryElement = filterCategoryList.GetElement(i) as AINodeTargetFilterCategoryUIListElement;
                List<AINodeTargetFilter> categoryElementSelectedFilters = categoryElement.GetSelectedFilters();
                selectedFilters.AddRange(categoryElementSelectedFilters);
            }
            return selectedFilters;
        }

        // Lists ///////////////////////////////////////////////////////////////
        private void HideAllDropDowns()
        {
            actionList.Hide();
            conditionList.Hide();
            targetTypeList.Hide();
            targetSelectorList.Hide();
            actionButtonAnim.SetBool("Selected", false);
            conditionButtonAnim.SetBool("Selected", false);
            targetTypeButtonAnim.SetBool("Selected", false);
            targetSelectorButtonAnim.SetBool("Selected", false);
        }
        /// <summary>
        /// When the list is about to open, it is refilled with the conditions valid now, and every
        /// drop-down is closed, including this one. The toggle that follows then reopens it, so
        /// this order leaves it as the only open list. The button animator follows the list's final
        /// state.
        /// </summary>
        public void OnConditionButtonClick()
        {
            // Hide other ones, and update content if this is not visible
            if(!conditionList.IsShown())
            {
                conditionList.SetData(nodeCopy.GetValidConditions());
                HideAllDropDowns();
            }
            conditionList.ToggleVisibility();
            conditionButtonAnim.SetBool("Selected", conditionList.IsShown());
        }
        /// <summary>
        /// A pick equal to the current condition is ignored for an existing node, but still applied
        /// for a new one, so re-picking during creation revalidates and redraws. Nothing opens
        /// after a condition pick.
        /// </summary>
        public void OnConditionValueSelected(AINodeCondition condition)
        {
            conditionList.Hide();
            conditionButtonAnim.SetBool("Selected", false);
            if(condition == nodeCopy.Condition && !isNewNode)
            {
                return;
            }
            nodeCopy.Condition = condition;
            ValidateNode();
            UpdateFromNode();
        }
        /// <summary>
        /// Same open-and-refill pattern as OnConditionButtonClick, with the actions valid for the
        /// copy.
        /// </summary>
        public void OnActionButtonClick()
        {
            // Hide other ones, and update content if this is not visible
            if(!actionList.IsShown())
            {
                actionList.SetData(nodeCopy.GetValidActions());
                HideAllDropDowns();
            }
            actionList.ToggleVisibility();
            actionButtonAnim.SetBool("Selected", actionList.IsShown());
        }
        /// <summary>
        /// After a real change, or any pick on a new node, it always opens the target type list
        /// next; an unchanged pick on an existing node returns before that.
        /// </summary>
        public void OnActionValueSelected(AINodeAction action)
        {
            actionList.Hide();
            actionButtonAnim.SetBool("Selected", false);
            if(action == nodeCopy.Action && !isNewNode)
            {
                return;
            }
            nodeCopy.Action = action;
            ValidateNode();
            UpdateFromNode();

            // Automatically choose target type after action pick
            OnTargetTypeButtonClick();
        }
        /// <summary>
        /// Same open-and-refill pattern as OnConditionButtonClick, with the target types valid for
        /// the copy.
        /// </summary>
        public void OnTargetTypeButtonClick()
        {
            // Hide other ones, and update content if this is not visible
            if(!targetTypeList.IsShown())
            {
                targetTypeList.SetData(nodeCopy.GetValidTargetTypes());
                HideAllDropDowns();
            }
            targetTypeList.ToggleVisibility();
            targetTypeButtonAnim.SetBool("Selected", targetTypeList.IsShown());
        }
        /// <summary>
        /// With more than one valid selector, the selector list is opened for the user. With one
        /// valid selector or none, ValidateNode has already set the selector, so condition nodes go
        /// straight to the condition list and action nodes stop here.
        /// </summary>
        public void OnTargetTypeValueSelected(AINodeTargetType targetType)
        {
            targetTypeList.Hide();
            targetTypeButtonAnim.SetBool("Selected", false);
            if(targetType == nodeCopy.TargetType && !isNewNode)
            {
                return;
            }
            nodeCopy.TargetType = targetType;
            ValidateNode();
            UpdateFromNode();

            // Automatically choose selector type after target pick (based on current context)...
            List<AINodeTargetSelector> validTargetSelectors = nodeCopy.GetValidTargetSelectors();
            if(validTargetSelectors.Count > 1)
            {
                OnTargetSelectorButtonClick();
            }
            // ...or proceed directly to next step if there no the choice to make
            else if(nodeCopy.Type == AINodeType.Condition)
            {
                OnConditionButtonClick();
            }
        }
        /// <summary>
        /// Same open-and-refill pattern as OnConditionButtonClick, with the target selectors valid
        /// for the copy.
        /// </summary>
        public void OnTargetSelectorButtonClick()
        {
            // Hide other ones, and update content if this is not visible
            if(!targetSelectorList.IsShown())
            {
                targetSelectorList.SetData(nodeCopy.GetValidTargetSelectors());
                HideAllDropDowns();
            }
            targetSelectorList.ToggleVisibility();
            targetSelectorButtonAnim.SetBool("Selected", targetSelectorList.IsShown());
        }
        /// <summary>
        /// Unlike the other value handlers, it has no early return, so re-picking the same selector
        /// still revalidates, redraws and, for condition nodes, opens the condition list.
        /// </summary>
        public void OnTargetSelectorValueSelected(AINodeTargetSelector targetSelector)
        {
            targetSelectorList.Hide();
            targetSelectorButtonAnim.SetBool("Selected", false);
            nodeCopy.TargetSelector = targetSelector;
            ValidateNode();
            UpdateFromNode();

            // Automatically choose condition after target selector pick
            if(nodeCopy.Type == AINodeType.Condition)
            {
                OnConditionButtonClick();
            }
        }
        /// <summary>
        /// The negation toggle and the filter rows are read only here, so changes to them reach the
        /// copy only on apply; the toggle is read for every node type. ValidateNode then drops any
        /// selected filter that is not valid for the final target. Clearing the callback after the
        /// call means a second apply without a new EditNode does not fire it again.
        /// </summary>
        public void OnApplyButtonClick()
        {
            // Transfer user options to copy version
            nodeCopy.NegativeCondition = negativeConditionToggle.isOn;
            CollectionTools.Init(ref nodeCopy.TargetFilters, GetSelectedFilters());
            ValidateNode();

            // Edition validated
            if(onNodeEditionValidated != null)
            {
                onNodeEditionValidated(nodeCopy);
                onNodeEditionValidated = null;
            }

            // Edition toggle
            isEditing = false;

            // Hide node editor, and other possibly opened drop downs
            Hide();
        }
        /// <summary>
        /// Nothing is passed back to the caller; the copy stays as it is until the next EditNode
        /// overwrites it.
        /// </summary>
        public void OnCancelButtonClick()
        {
            // Edition can be retried later
            if(onNodeEditionCancelled != null)
            {
                onNodeEditionCancelled();
                onNodeEditionCancelled = null;
            }

            // Edition toggle
            isEditing = false;

            // Hide node editor
            Hide();
        }
    }
}
