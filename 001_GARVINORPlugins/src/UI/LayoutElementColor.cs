/*
 * Sets a sibling Button's normal color once at Start from its sibling index: even indices (0, 2,
 * …) get evenColor and odd ones get oddColor, so rows alternate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
    /// <summary>
    /// a component for tuning color of siblings with odd/even siblingIndex 
    /// </summary>
    public class LayoutElementColor : MonoBehaviour
    {
        [SerializeField] private Color oddColor;
        [SerializeField] private Color evenColor;

        private Button button;

        public void Start()
        {
            button = GetComponent<Button>();
            RectTransform rectTransform = GetComponent<RectTransform>();
            
            ColorBlock cb = button.colors;
            // The index is read only here, so reordering the siblings later does not recolor them.
            if (rectTransform.GetSiblingIndex() % 2 == 0)
            {
                cb.normalColor = evenColor;
            }
            else
            {
                cb.normalColor = oddColor;
            }
            button.colors = cb;
        }
    }
}
