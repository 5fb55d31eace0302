/*
 * Collapsible row for one target filter category. It fills its inner toggle list with that
 * category's filters from the game config, shows or hides them, and sets its LayoutElement height
 * so the surrounding layout makes room. The node editor pushes the node's filters in through
 * SelectFilters and reads the user's choice back through GetSelectedFilters. A row with any
 * selected filter is opened by SelectFilters and cannot be collapsed by the user.
 */
using GARVINOR.Plugins.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeTargetFilterCategoryUIListElement : UIListElement<AINodeTargetFilterCategory>
    {
        // UI //////////////////////////////////////////////////////////////////
        [SerializeField]
        private Text label;
        [SerializeField]
        private AINodeTargetFilterUIList filterList;
        [SerializeField]
        private float heightOverhead;
        [SerializeField]
        private float heightByFilter;
        [SerializeField]
        private ToggleGroup toggleGroup;
        [SerializeField]
        private RectTransform openIcon;
        [SerializeField]
        private RectTransform closeIcon;

        // Data ////////////////////////////////////////////////////////////////
        private LayoutElement layoutElement;

        // MonoBehaviour ///////////////////////////////////////////////////////
        protected override void Awake()
        {
            base.Awake();
            // Caches the LayoutElement that Open and Close resize, so the row needs one on the
            // same GameObject.
            layoutElement = GetComponent<LayoutElement>();
        }

        // UIListElement ///////////////////////////////////////////////////////
        public override void SetData(AINodeTargetFilterCategory category)
        {
            base.SetData(category);
            label.text = category.ToString();

            // Find appropriate filters for category
            foreach(AINodeTargetFilterCategoryConfig config in GladiabotsGame.Instance.Config.TargetFilterCategoryConfigs)
            {
                if(config.Category == category)
                {
                    filterList.SetData(config.Filters);

                    // Update toggle groups
                    for(int i = 0;i < filterList.GetElementCount();i++)
                    {
                        AINodeTargetFilterUIListElement filterElement = filterList.GetElement(i) as AINodeTargetFilterUIListElement;
                        // Filters of a category that allows one choice share this row's
                        // ToggleGroup, so turning one on turns the others off; otherwise each
                        // toggle has no group and stands alone.
                        filterElement.AdvancedToggle.SetGroup(config.AllowMultipleFilters ? null : toggleGroup);
                    }

                    // Ignore other configs
                    break;
                }
            }
        }

        /// <summary>
        /// Opens the row when any filter is selected after the update, and closes it otherwise.
        /// </summary>
        public void SelectFilters(List<AINodeTargetFilter> filters)
        {
            filterList.SelectElements(filters);
            if(filterList.GetSelectedElements().Count > 0)
            {
                Open();
            }
            else
            {
                Close();
            }
        }

        public List<AINodeTargetFilter> GetSelectedFilters()
        {
            return filterList.GetSelectedElements();
        }

        // UI //////////////////////////////////////////////////////////////////
        public void OnToggleCollapseButtonClick()
        {
            Toggle();
        }

        /// <summary>
        /// Switches on whether the inner list is currently shown, not on a stored open flag.
        /// </summary>
        private void Toggle()
        {
            if(filterList.RectTfm.IsShown())
            {
                // But don't close if it has a selected item
                if(GetSelectedFilters().Count == 0)
                {
                    Close();
                }
            }
            else
            {
                Open();
            }
        }

        private void Open()
        {
            filterList.RectTfm.Show(true);
            openIcon.Hide(true);
            closeIcon.Show(true);
            // The height grows linearly with the filter count; e.g. with an overhead of 40, 30 per
            // filter and 3 filters, it becomes 40 + 30 * 3 = 130.
            layoutElement.preferredHeight = heightOverhead + heightByFilter * filterList.GetElementCount();
        }

        private void Close()
        {
            filterList.RectTfm.Hide(true);
            openIcon.Show(true);
            closeIcon.Hide(true);
            // A closed row keeps only the overhead height.
            layoutElement.preferredHeight = heightOverhead;
        }
    }
}
