/*
 * A button whose click or keyboard shortcut shows an optional screen and panel, opens an optional
 * URL and plays an optional sound effect; on enable, its Animator is told whether the platform is
 * mobile.
 */
using UnityEngine.EventSystems;
using GARVINOR.Plugins.Audio;
using GARVINOR.Plugins.String;
using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
	using UnityEngine;
	public class AdvancedButton:AdvancedUIMonoBehaviour, IPointerClickHandler
	{
		[SerializeField] private KeyCode shortcut;
		[SerializeField] private UIScreen screen;
		[SerializeField] private UIPanel panel;
		[SerializeField] private string url;
		[SerializeField] private string sfxName;

		private Button button;
		private Animator animator;
		private bool wasInteractableOnPreviousFrame;

		protected override void Awake()
		{
			base.Awake();
			button = GetComponent<Button>();
			animator = GetComponent<Animator>();
		}
		
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			OnPointerClick_();
		}

		private void OnPointerClick_()
		{
			// A click is ignored only when the button is neither interactable now nor was
			// interactable last frame.
			if (!button.interactable && !wasInteractableOnPreviousFrame) return;
			if(screen!=null)screen.Show();
			if(panel!=null)panel.Show();
			if (!url.IsNullOrEmpty()) Application.OpenURL(url);
			if (!sfxName.IsNullOrEmpty()) AudioManager.Instance.PlaySFX(sfxName);
		}

		private void OnEnable()
		{
			if (animator != null) animator.SetBool("IsMobilePlatform", Application.isMobilePlatform);
		}

		private void Update()
		{
			if (wasInteractableOnPreviousFrame && shortcut != KeyCode.None)
			{
				if (UIManager.Instance == null || UIManager.Instance.AreShortcutEnabled)
				{
					// The shortcut fires the Button's own onClick listeners as well as the actions
					// above. It needs the button to have been interactable last frame and
					// RectTfm.IsShownInHierarchy to hold.
					if (UnityEngine.Input.GetKeyDown(shortcut) && RectTfm.IsShownInHierarchy())
					{
						button.onClick.Invoke();
						OnPointerClick_();
					}
				}
			}
			wasInteractableOnPreviousFrame = button.interactable;
		}
	}
}
