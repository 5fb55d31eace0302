/*
 * Shows toggleRT while the pointer is over this object and hides it on exit; it starts hidden from
 * Start. updateIgnoreLayout is passed to every Show and Hide call. Events already marked used are
 * ignored. With useEvents on, the handler marks the event used, so later handlers that check it
 * skip it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GARVINOR.Plugins.UI
{
    /// <summary>
    /// a component that toggle the visibility of a <see cref="RectTransform"/> based on mouse hover
    /// </summary>
    public class HoverToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private RectTransform toggleRT = null;
        [SerializeField] private bool updateIgnoreLayout = true;
        [SerializeField] private bool useEvents = false;
        [SerializeField] private bool isActive = true;

        public void Start()
        {
            toggleRT.Hide(updateIgnoreLayout);
        }

        public void OnPointerEnter(PointerEventData data)
        {
            if (!isActive) return;
            
            if (data.used) return;
            
            toggleRT.Show(updateIgnoreLayout);
            if (useEvents)
            {
                data.Use();
            }
        }
        
        public void OnPointerExit(PointerEventData data)
        {
            if (!isActive) return;
            
            if (data.used) return;
            
            toggleRT.Hide(updateIgnoreLayout);
            if (useEvents)
            {
                data.Use();
            }
        }

        public void SetActive(bool active)
        {
            isActive = active;
            // Deactivating hides the panel at once; reactivating does not show it again until the
            // next pointer enter.
            if (!active)
                toggleRT.Hide(updateIgnoreLayout);
        }
    }
}
