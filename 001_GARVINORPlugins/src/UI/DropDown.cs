/*
 * Builds a dropdown from a header Text, a list panel and option prefabs. InitForStrings, or
 * InitForEnum which feeds it the enum value names, creates one DropDownOption per string and
 * selects the starting index. Clicking an option calls back into OnOptionClick, which updates the
 * header, raises OnOptionSelected and closes the list. While open, the list is reparented under
 * parentRT (by default the enclosing Canvas) and drawn last. The static displayedDD keeps only one
 * dropdown open at a time. Update pins the list to the dropdown's position every frame.
 */
using System.Runtime.InteropServices;
using GARVINOR.Plugins.Enum;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GARVINOR.Plugins.UI
{
    using UnityEngine;
    /// <summary>
    /// component for a dropdown without using the built in <see cref="Dropdown"/> because it doesn't render within the bounds of a parent
    /// </summary>
    public class DropDown : AdvancedUIMonoBehaviour
    {
        /// <summary>
        /// the currently open dropdown
        /// </summary>
        private static DropDown displayedDD = null;

        [SerializeField] private Text selectedText = null;
        [SerializeField] private RectTransform listRT = null;
        [SerializeField] private GameObject optionPfb = null;
        [SerializeField] private RectTransform optionsTableRT = null;
        [SerializeField] private RectTransform arrowIconRT = null;

        [SerializeField] private RectTransform parentRT = null;

        [SerializeField] private float optionsTableAdditionalHeight = 0;

        private string[] optionStrs = null;

        public delegate void OnOptionSelectedDLG(int optionIndex);

        public event OnOptionSelectedDLG OnOptionSelected;

        public static void HideDisplayedDropDown()
        {
            if (displayedDD != null)
            {
                displayedDD.ToggleList();
            }
        }

        protected override void Start()
        {
            base.Start();
            if (parentRT == null)
            {
                // With no parent assigned, an open list is lifted to the nearest Canvas above it,
                // so intermediate parents do not confine it.
                parentRT = listRT.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            }
        }

        public void SetParentRT(RectTransform parentRT)
        {
            this.parentRT = parentRT;
        }

        public void InitForEnum<T>([Optional] T selectedOption)
        {
            var enumValues = EnumTools.GetEnumValues<T>();
            string[] enumValueStrings = new string[enumValues.Length];
            int selectedOptionIndex = 0;
            for (int i = 0; i < enumValues.Length; i++)
            {
                enumValueStrings[i] = enumValues[i].ToString();
                // Values are matched by ToString. An omitted selectedOption arrives as default(T);
                // if its string matches no value name, index 0 stays selected.
                if (enumValueStrings[i] == selectedOption.ToString())
                {
                    selectedOptionIndex = i;
                }
            }

            InitForStrings(enumValueStrings, selectedOptionIndex);
        }

        public void InitForStrings(string[] optionStrs, int selectedOptionIndex = 0)
        {
            this.optionStrs = optionStrs;

            // Existing option rows are not cleared; each call adds one row per string, with
            // indices starting at 0.
            for (int i = 0; i < this.optionStrs.Length; i++)
            {
                GameObject go = (GameObject) Instantiate(optionPfb, Vector3.zero, Quaternion.identity);
                RectTransform currentOption = go.GetComponent<RectTransform>();
                currentOption.SetParent(optionsTableRT);
                // SetParent keeps the world transform by default, which can change localScale, so
                // the scale is reset to one afterwards.
                currentOption.localScale = Vector3.one;

                DropDownOption option = go.GetComponent<DropDownOption>();

                option.Init(this, i, this.optionStrs[i]);
            }

            // Going through OnOptionClick means initialisation also raises OnOptionSelected and
            // closes the list.
            OnOptionClick(selectedOptionIndex);
        }

        public void OnButtonClick()
        {
            ToggleList();
        }

        public void ToggleList()
        {
            if (listRT.IsShown())
            {
                HideList();
            }
            else
            {
                ShowList();
            }
        }

        public void ShowList()
        {
            if (listRT.IsShown())
                return;

            listRT.Show();
            listRT.SetParent(parentRT);
            // Moving the list to the last sibling under parentRT makes it draw above that parent's
            // other children.
            listRT.SetAsLastSibling();

            // The previously open dropdown is closed through its ToggleList before this one is
            // recorded, so at most one list stays open.
            HideDisplayedDropDown();

            displayedDD = this;
            // The arrow is turned 180 degrees about Z while the list is open and reset to zero
            // when it closes.
            arrowIconRT.eulerAngles = 180 * Vector3.forward;
        }

        public void HideList()
        {
            if (!listRT.IsShown())
                return;

            listRT.Hide();
            // While hidden, the list goes back under this dropdown. displayedDD is cleared only if
            // it still points here, so closing a stale list does not forget a different open one.
            listRT.SetParent(RectTfm);

            if (displayedDD == this)
            {
                displayedDD = null;
            }

            arrowIconRT.eulerAngles = Vector3.zero;
        }

        public void OnOptionClick(int optionIndex)
        {
            SelectOptionByIndex(optionIndex);
            HideList();
        }

        public void SelectOptionByIndex(int optionIndex, bool triggerEvent = true)
        {
            // optionIndex must lie within optionStrs; there is no range check.
            selectedText.text = optionStrs[optionIndex];
            if (triggerEvent)
            {
                if (OnOptionSelected != null)
                {
                    OnOptionSelected(optionIndex);
                }
            }
        }

        public void SelectOptionByEnum<T>(T option, bool triggerEvent = true)
        {
            var enumValues = EnumTools.GetEnumValues<T>();
            for (int i = 0; i < enumValues.Length; i++)
            {
                if (enumValues[i].ToString() == option.ToString())
                {
                    SelectOptionByIndex(i, triggerEvent);
                    return;
                }
            }

            // An enum value with no name match falls back to index 0, and still raises the event
            // when triggerEvent is true.
            SelectOptionByIndex(0, triggerEvent);
        }

        private void Update()
        {
            // The list may live under another parent, so its world position is copied from the
            // dropdown every frame.
            listRT.position = RectTfm.position;
        }

        private void OnDestroy()
        {
            // The list is destroyed explicitly because, when open, it sits outside this object's
            // hierarchy and would otherwise outlive it.
            Destroy(listRT.gameObject);
        }
    }
}
