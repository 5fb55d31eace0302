/*
 * Adds a click sound, on/off marker objects and Animator state to a sibling Toggle. OnValueChanged
 * copies a boolean into the Animator parameter named by selectedAnimParam. It shows onMarkers and
 * hides offMarkers when the boolean is true, and does the reverse when it is false. It runs from
 * Start and OnEnable, and nothing in this class subscribes it to the Toggle's own changes. A left
 * click raises OnToggleClick and plays sfxName through AudioManager when the name is set.
 */
using GARVINOR.Plugins.Audio;
using GARVINOR.Plugins.String;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
    using UnityEngine;
    /// <summary>
    /// a component for <see cref="Toggle"/> with more functions
    /// </summary>
    public class AdvancedToggle : AdvancedUIMonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private string sfxName = null;

        [SerializeField] private RectTransform[] onMarkers = null;
        [SerializeField] private RectTransform[] offMarkers = null;

        private Toggle toggle;
        private Animator animator;
        [SerializeField] private string selectedAnimParam = "Selected";
        [SerializeField] private bool autoGroup = true;

        public delegate void OnToggleClickedDlg();

        public event OnToggleClickedDlg OnToggleClick;

        protected override void Awake()
        {
            base.Awake();
            toggle = GetComponent<Toggle>();
            // The Animator is optional; every use checks it for null and for isInitialized before
            // setting parameters.
            animator = GetComponent<Animator>();
        }


        protected override void Start()
        {
            base.Start();

            // A toggle without a group from the inspector joins the nearest ToggleGroup found by
            // GetComponentInParent, which also checks this GameObject. If none exists, the group
            // stays null.
            if (autoGroup && toggle.group == null && transform.parent != null)
            {
                SetFirstParentGroup();
            }

            OnValueChanged(toggle.isOn);
        }

        public void SetFirstParentGroup()
        {
            toggle.group = GetComponentInParent<ToggleGroup>();
        }

        public bool GetState()
        {
            return toggle.isOn;
        }

        public void SetState(bool state)
        {
            toggle.isOn = state;
        }

        public void SetInteractable(bool interactable)
        {
            toggle.interactable = interactable;
        }

        public void SetGroup(ToggleGroup group)
        {
            toggle.group = group;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Only left-button clicks count; other buttons neither raise OnToggleClick nor play
            // the sound.
            if (eventData.button != PointerEventData.InputButton.Left) return;

            if (OnToggleClick != null)
            {
                OnToggleClick();
            }

            if (!sfxName.IsNullOrEmpty())
            {
                AudioManager.Instance.PlaySFX(sfxName);
            }
        }

        private void OnEnable()
        {
            if (animator != null && animator.isInitialized)
            {
                // This parameter name is fixed in code, unlike the selection parameter, which is
                // configurable.
                animator.SetBool("IsMobilePlatform", Application.isMobilePlatform);
            }

            // Reactivating the object re-syncs the markers and Animator with the toggle's current
            // state; toggle is already set because Awake runs before OnEnable.
            OnValueChanged(toggle.isOn);
        }


        public void OnValueChanged(bool state)
        {
            if (animator != null && animator.isInitialized)
            {
                animator.SetBool(selectedAnimParam, state);
            }

            // An empty marker array is allowed; its loop simply does nothing.
            for (int i = 0; i < onMarkers.Length; i++)
            {
                RectTransform marker = onMarkers[i];
                marker.SetVisibility(state, true);
            }

            for (int i = 0; i < offMarkers.Length; i++)
            {
                RectTransform marker = offMarkers[i];
                marker.SetVisibility(!state, true);
            }
        }
    }
}
