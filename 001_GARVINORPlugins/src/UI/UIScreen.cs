/*
 * Full-screen page managed by UIScreenManager, with only one screen current at a time. Each screen
 * registers itself in Awake; in Start the default screen is displayed and the others are hidden.
 * Showing a screen first hides the manager's current screen, then moves this one to the local
 * origin and turns on its linked objects and components. Finally it becomes current, starts its
 * background music and logs a Screen analytics event. Hiding restores the authored position and
 * turns the linked items off.
 */
using System.Collections.Generic;

using GARVINOR.Plugins.Audio;
using GARVINOR.Plugins.Analytics;
using GARVINOR.Plugins.Transform;

namespace GARVINOR.Plugins.UI
{
	using UnityEngine;
	public class UIScreen : AdvancedUIMonoBehaviour
	{
		[SerializeField]
		private bool defaultScreen;
		[SerializeField]
		private string bgmName;
		// Linked game objects that state synchronized with this screen
		[SerializeField]
		private GameObject[] linkedGameObjects;
		// Linked components that state synchronized with this screen
		[SerializeField]
		private MonoBehaviour[] linkedComponents;
	
		private Vector3 initLocalPosition;

		protected override void Awake()
		{
			base.Awake();
			
			this.initLocalPosition = this.RectTfm.localPosition;
			// Registration is keyed by concrete type, so a second screen of the same type makes
			// Dictionary.Add throw; UIScreenManager.Instance must already exist at this point.
			UIScreenManager.Instance.RegisterScreen(this);
		}
	
		protected override void Start()
		{
			base.Start();
	
			if (this.defaultScreen)
			{
				// Shown through the manager so the default screen is looked up and displayed the
				// same way as any later screen change.
				UIScreenManager.Instance.DisplayScreen(this.GetType());
			}
			else
			{
				this.Hide();
			}
		}

		/// <summary>
		/// Subclasses can override this to choose the music when the screen is shown; a null or
		/// empty name skips PlayBGM.
		/// </summary>
		protected virtual string GetBGMName()
		{
			return this.bgmName;
		}
		
		protected override void PreShow()
		{
			base.PreShow();

			// If this screen is already current, it is still hidden and shown again, with only a
			// warning.
			if (UIScreenManager.Instance.CurrentScreen == this)
			{
				Debug.LogWarning(this.name + " > UIScreen.ShowCoroutine: already current screen!");
			}

			// CurrentScreen is only updated in PostShow, so here it still names the outgoing
			// screen.
			if (UIScreenManager.Instance.CurrentScreen != null)
			{
				UIScreenManager.Instance.CurrentScreen.Hide();
			}
		}

		protected override void DoShow()
		{
			base.DoShow();
			
			this.RectTfm.localPosition = Vector3.zero;

			// Activate linked game objects
			if (this.linkedGameObjects != null && this.linkedGameObjects.Length > 0)
			{
				for (int i = 0; i < this.linkedGameObjects.Length; i++)
				{
					this.linkedGameObjects[i].SetActive(true);
				}
			}

			// Activate linked components
			if (this.linkedComponents != null && this.linkedComponents.Length > 0)
			{
				for (int i = 0; i < this.linkedComponents.Length; i++)
				{
					this.linkedComponents[i].enabled = true;
				}
			}
		}
		
		protected override void PostShow()
		{
			base.PostShow();

			// Setting this screen as current moves the old current screen into PreviousScreen,
			// which back navigation uses.
			UIScreenManager.Instance.SetCurrentScreen(this);
			string bgmName = this.GetBGMName();

            if (!string.IsNullOrEmpty(bgmName))
			{
				AudioManager.Instance.PlayBGM(bgmName);
			}

			if (AnalyticsManager.Instance != null)
			{
				AnalyticsManager.Instance.CustomEvent(
					"Screen",
					new Dictionary<string, object>()
					{
						{ "ScenePath", this.RectTfm.GetScenePath() },
					}
				);
			}
		}
		
		protected override void DoHide()
		{
			base.DoHide();
			
			// Reset position to initial value
			this.RectTfm.localPosition = this.initLocalPosition;

			// Deactivate linked game objects
			if (this.linkedGameObjects != null && this.linkedGameObjects.Length > 0)
			{
				for (int i = 0; i < this.linkedGameObjects.Length; i++)
				{
					this.linkedGameObjects[i].SetActive(false);
				}
			}

			// Deactivate linked components
			if (this.linkedComponents != null && this.linkedComponents.Length > 0)
			{
				for (int i = 0; i < this.linkedComponents.Length; i++)
				{
					this.linkedComponents[i].enabled = false;
				}
			}
		}
	}
}
