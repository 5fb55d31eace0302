/*
 * Pairs list data with an AdvancedToggle. SetData resets the toggle to off and interactable for
 * each new item. Awake subscribes OnToggleClicked, an empty virtual hook for subclasses, to the
 * toggle's left-click event, so advancedToggle must be assigned before Awake.
 */
namespace GARVINOR.Plugins.UI
{
    public class ToggleListElement<T> : UIListElement<T>
    {
        [UnityEngine.SerializeField] private AdvancedToggle advancedToggle = null;
        public AdvancedToggle AdvancedToggle
        {
            get
            {
                return advancedToggle;
            }
        }
        
        protected override void Awake()
        {
            base.Awake();
            advancedToggle.OnToggleClick += OnToggleClicked;
        }

        public override void SetData(T elementData)
        {
            base.SetData(elementData);
            
            advancedToggle.SetState(false);
            advancedToggle.SetInteractable(true);
        }

        protected virtual void OnToggleClicked()
        {
            
        }
    }
}
