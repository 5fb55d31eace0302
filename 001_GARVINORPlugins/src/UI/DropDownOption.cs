/*
 * Represents one row of a DropDown. Init stores the owning dropdown, the row's index and its label
 * text. OnOptionClick reports that index back to the owner, so Init must run first.
 */
using UnityEngine;

namespace GARVINOR.Plugins.UI
{
    /// <summary>
    /// a component for <see cref="DropDown"/>'s selectable options
    /// </summary>
    public class DropDownOption : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Text text = null;
        
        private DropDown list = null;
        private int index = 0;
        
        public void Init(DropDown list,int index,string content)
        {
            this.list = list;
            this.index = index;
            text.text = content;
        }

        public void OnOptionClick()
        {
            list.OnOptionClick(index);
        }
    }
}
