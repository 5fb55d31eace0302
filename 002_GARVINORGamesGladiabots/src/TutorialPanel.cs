/*
 * Shows a tutorial step's instructions, turning square-bracket markup into coloured rich text,
 * sets the overlay and next button visibility, and applies the step's saved panel layout. The two
 * highlighter classes follow a UI or world target through their base sync classes, and each can
 * skip its wait animation.
 */
using GARVINOR.Plugins.UI ;
using HeavyDutyInspector;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public class TutorialPanel : UIPanel
	{
		[SerializeField] private UnityEngine.UI.Text instructionsLabel ;
		[SerializeField] private RectTransform instructionsOverlay ;
		[SerializeField] private float moveSpeed ;
		[SerializeField] private RectTransform nextStepButton ;
		
		[SerializeField] private string highlightColor ;
		private string hightlightStr1, hightlightStr2 ;
		protected override void Awake()
		{
			base.Awake() ;
			
			// highlightColor goes straight into a rich-text colour tag, so it must be a colour
			// value that tag accepts.
			hightlightStr1 = string.Format("<color={0}>", highlightColor) ;
			hightlightStr2 = "</color>" ;
		}

		public void ShowFor(string instructions, bool displayOverlay, bool showNextButton, RectTransformConfig config)
		{
			// Every "[" opens and every "]" closes a colour tag: with the colour #FF0, "Press
			// [Go]" becomes "Press <color=#FF0>Go</color>".
			instructionsLabel.text = instructions.Replace("[", hightlightStr1).Replace("]", hightlightStr2) ;
			instructionsOverlay.SetVisibility(displayOverlay, true) ;
			nextStepButton.SetVisibility(showNextButton, true) ;
			
			RectTfm.SetConfig(config) ;
			Show() ;
		}
		
		[Button("Save panel config", "SaveInstructionsPanelConfig", true)] public bool _SaveInstructionsPanelConfigButton ;
		/// <summary>
		/// Copies the panel's current layout into the current tutorial step, so ShowFor applies it
		/// the next time that step is displayed; with no current step nothing changes.
		/// </summary>
		[ContextMenu("SaveInstructionsPanelConfig")]
		private void SaveInstructionsPanelConfig()
		{
			TutorialStep step = TutorialManager.Instance.GetCurrentStep() ;
			if(step != null)
			{
				step.InstructionsPanelConfig = RectTfm.GetConfig() ;
			}
		}
	}

	public class UITutorialHighlighter : UIRectTransformSync
	{
		private Animator animator ;
		protected override void Awake()
		{
			base.Awake() ;
			// The Animator sits on the synced rect, not on this object.
			animator = synchedRectTfm.GetComponent<Animator>() ;
		}
		
		public void HighlightUI(RectTransform targetRectTfm, Vector3 screenOffset, Vector2 screenSize, bool wait = true)
		{
			SetModel(targetRectTfm, screenOffset, screenSize) ;
			// A false wait fires the SkipWait trigger on that Animator.
			if(!wait)
			{
				animator.SetTrigger("SkipWait") ;
			}
		}
		
		public void StopHighlight()
		{
			SetModel((RectTransform)null) ;
		}
	}

	public class WorldTutorialHighlighter : WorldRectTransformSync
	{
		private Animator animator ;
		protected override void Awake()
		{
			base.Awake() ;
			animator = synchedRectTfm.GetComponent<Animator>() ;
		}
		
		public void HighlightWorld(Transform targetTfm, Vector3 worldOffset, Vector3 screenOffset, Vector2 screenSize, bool wait = true)
		{
			SetModel(targetTfm, worldOffset, screenOffset, screenSize) ;
			if(!wait)
			{
				animator.SetTrigger("SkipWait") ;
			}
		}
		
		public void StopHighlight()
		{
			SetModel((Transform)null) ;
		}
	}
}
