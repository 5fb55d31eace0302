/*
 * Reads and sets the selection in a UIList whose elements are ToggleListElements, by asking each
 * element's AdvancedToggle for its state. The getters scan uiElements in order and return the
 * first toggle that is on, or all of them for GetSelectedElements. The setters only switch a
 * toggle on; nothing here switches others off. Previous and next move one index from
 * GetSelectedElementIndex.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GARVINOR.Plugins.UI
{
    /// <summary>
    /// A list where mutually exclusive <see cref="UIListElement{T}"/>s can be selected
    /// </summary>
    /// <typeparam name="T_DATA"></typeparam>
    public class ToggleList<T_DATA> : UIList<T_DATA>
    {
        public T_DATA GetSelectedElement(bool allowNoSelection=false)
        {
            if (uiElements != null)
            {
                for (int i = 0; i < uiElements.Count; i++) {
                    UIListElement<T_DATA> elementData = uiElements[i];
                    // The cast is not null-checked, so every element must be a ToggleListElement.
                    ToggleListElement<T_DATA> toggleElement = elementData as ToggleListElement<T_DATA>;
                    if (toggleElement.AdvancedToggle.GetState())
                    {
                        return elementData.ElementData;
                    }
                }

                // With allowNoSelection the error log is skipped; default(T_DATA) is returned
                // either way.
                if (!allowNoSelection)
                    Debug.LogError("Unable to get current selected element index!");
            }

            return default(T_DATA);
        }
        
        public int GetSelectedElementIndex()
        {
            if (uiElements != null)
            {
                for (int i = 0; i < uiElements.Count; i++) {
                    UIListElement<T_DATA> elementData = uiElements[i];
                    ToggleListElement<T_DATA> toggleElement = elementData as ToggleListElement<T_DATA>;
                    if (toggleElement.AdvancedToggle.GetState())
                    {
                        return i;
                    }
                }
            
                Debug.LogError("Unable to get current selected element index!");
            }

            // With no selection, index 0 is returned, which looks the same as having the first
            // element selected. SelectNextElement checks GetSelectedElements first for this
            // reason.
            return 0;
        }

        public List<T_DATA> GetSelectedElements()
        {
            List<T_DATA> selectedElement = new List<T_DATA>();
            
            if (uiElements != null)
            {
                for (int i = 0; i < uiElements.Count; i++) {
                    UIListElement<T_DATA> elementData = uiElements[i];
                    ToggleListElement<T_DATA> toggleElement = elementData as ToggleListElement<T_DATA>;
                    if (toggleElement.AdvancedToggle.GetState())
                    {
                        selectedElement.Add(elementData.ElementData);
                    }
                }
            }    

            return selectedElement;
        }
        
        public void SelectElement(T_DATA elementData)
        {
            for (int i = 0; i < uiElements.Count; i++)
            {
                // Matching uses Equals on the stored data. The first equal element wins, and no
                // match does nothing.
                if (uiElements[i].ElementData.Equals(elementData))
                {
                    SelectElementByIndex(i);
                    return;
                }
            }
        }

        public void SelectElementByIndex(int elementIndex)
        {
            if (uiElements == null || uiElements.Count == 0)
            {
                Debug.LogError("Unable to select an element: no elements!");
                return;
            }
            
            // Indices past the end are clamped to the last element: with 5 elements, index 7
            // selects index 4. Negative indices are not clamped.
            if (elementIndex >= uiElements.Count && uiElements.Count > 0) {
                elementIndex = uiElements.Count - 1;
            }
            var elementData = uiElements[elementIndex];
            ToggleListElement<T_DATA> toggleElement = elementData as ToggleListElement<T_DATA>;
            // Only this toggle is set on; whether the others turn off depends on its ToggleGroup.
            toggleElement.AdvancedToggle.SetState(true);
        }

        public void SelectElements(List<T_DATA> elementDatas)
        {
            for (int i = 0; i < elementDatas.Count; i++)
            {
                // Each match is switched on in turn, so toggles sharing one ToggleGroup end up
                // with only the last match on.
                SelectElement(elementDatas[i]);
            }
        }

        public void SelectPreviousElement()
        {
            int currentIndex = GetSelectedElementIndex();
            // At index 0, or with no selection (which also reads as 0 and logs an error), nothing
            // changes.
            if (currentIndex <= 0) return;
            
            SelectElementByIndex(currentIndex-1);
        }
        
        public void SelectNextElement()
        {
            // With no selection, the next element is the first one.
            int currentIndex = GetSelectedElements().Count > 0 ? GetSelectedElementIndex() : -1;
            // At the last index nothing happens. An empty list gives -1 >= -1 and also returns
            // before SelectElementByIndex is reached.
            if (currentIndex >= uiElements.Count-1) return;
            
            SelectElementByIndex(currentIndex+1);
        }
    }
}
