/*
 * Runs a mission's scripted tutorial as a list of steps, chosen from missionTutorials by mission
 * ID and tracked by currentMissionID and currentStepIndex, where both at -1 means idle.
 * DisplayCurrentStep applies one step: its panel text, element visibility, enabled components,
 * colliders and selectables, highlights taken from two pooled highlighter arrays, and the triggers
 * that end it. NextStep removes the old triggers, advances the index, and then either displays the
 * next step or ends the tutorial. The public setters start coroutines that poll each frame until
 * viewer components exist under the AI debugger, the AI editor or the game viewer, then act on
 * them. Each wait coroutine records the step it belongs to and advances only if that step is still
 * current, so the first trigger to fire wins.
 */
using GARVINOR.Plugins.Analytics;
using GARVINOR.Plugins.String;
using GARVINOR.Plugins.UI;
using GARVINOR.Plugins.Vector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	public class TutorialManager : MonoBehaviour
	{
		/// <summary>
		/// Set by the constructor, so it refers to the most recently constructed manager;
		/// TutorialPanel reads the current step through it.
		/// </summary>
		public static TutorialManager Instance{ get ; private set ; }
		public TutorialManager()
		{
			Instance = this ;
		}
		
		[SerializeField] private AIViewer aiDebugger ;
		private AINodeViewer[] aiDebuggerNodeViewers ;
		/// <summary>
		/// Clears the cached array, then polls once per frame until the AI debugger has at least
		/// one AINodeViewer child; it keeps waiting for as long as none exist.
		/// </summary>
		private IEnumerator GetAIDebuggerNodeViewersCoroutine()
		{
			aiDebuggerNodeViewers = null ;
			while(aiDebuggerNodeViewers == null || aiDebuggerNodeViewers.Length < 1)
			{
				// Yielding before the lookup means at least one frame always passes, even when the
				// viewers already exist.
				yield return null ;
				aiDebuggerNodeViewers = aiDebugger.GetComponentsInChildren<AINodeViewer>() ;
			}
		}
		/// <summary>
		/// Like the other coroutine-backed setters here, it only starts a coroutine and returns;
		/// the tooltips change once the viewers have been found.
		/// </summary>
		public void SetAIDebuggerNodesTooltipVisibility(bool visibility)
		{
			StartCoroutine(SetAIDebuggerNodesTooltipVisibilityCoroutine(visibility)) ;
		}
		private IEnumerator SetAIDebuggerNodesTooltipVisibilityCoroutine(bool visibility)
		{
			yield return GetAIDebuggerNodeViewersCoroutine() ;

			for(int i = 0 ; i < aiDebuggerNodeViewers.Length ; i++)
			{
				AINodeViewer nodeViewer = aiDebuggerNodeViewers[i] ;
				nodeViewer.SetTooltipVisibility(visibility) ;
			}
		}
		
		[SerializeField] private RectTransform nodeEditorActionList ;
		[SerializeField] private RectTransform nodeEditorConditionList ;
		[SerializeField] private RectTransform nodeEditorTargetTypeList ;
		[SerializeField] private RectTransform nodeEditorTargetSelectorList ;
		[SerializeField] private UIRectTransformSync nodeDrag ;
		[SerializeField] private AIViewer aiEditor ;
		private AINodeViewer[] aiEditorNodeViewers ;
		/// <summary>
		/// Same polling as for the debugger, but over the AI editor; each editor method below waits
		/// on it, so each call rescans the children.
		/// </summary>
		private IEnumerator GetAIEditorNodeViewersCoroutine()
		{
			aiEditorNodeViewers = null ;
			while(aiEditorNodeViewers == null || aiEditorNodeViewers.Length < 1)
			{
				yield return null ;
				aiEditorNodeViewers = aiEditor.GetComponentsInChildren<AINodeViewer>() ;
			}
		}
		public void SetAIEditorNodesDraggability(bool draggability)
		{
			StartCoroutine(SetAIEditorNodesDraggabilityCoroutine(draggability)) ;
		}
		private IEnumerator SetAIEditorNodesDraggabilityCoroutine(bool draggability)
		{
			yield return GetAIEditorNodeViewersCoroutine() ;

			for(int i = 0 ; i < aiEditorNodeViewers.Length ; i++)
			{
				AINodeViewer nodeViewer = aiEditorNodeViewers[i] ;
				nodeViewer.SetDraggability(draggability) ;
			}
		}
		public void SetAIEditorNodeDragAnimNodeID(int nodeID)
		{
			StartCoroutine(SetAIEditorNodeDragAnimNodeIDCoroutine(nodeID)) ;
		}
		/// <summary>
		/// Searches the editor nodes for the given ID and points the drag animation at the icon of
		/// that node's last output, stopping at the first match; with no match nodeDrag keeps its
		/// previous model.
		/// </summary>
		private IEnumerator SetAIEditorNodeDragAnimNodeIDCoroutine(int nodeID)
		{
			yield return GetAIEditorNodeViewersCoroutine() ;

			for(int i = 0 ; i < aiEditorNodeViewers.Length ; i++)
			{
				AINodeViewer nodeViewer = aiEditorNodeViewers[i] ;
				if(nodeViewer.Node.ID == nodeID)
				{
					nodeDrag.SetModel(nodeViewer.Outputs[nodeViewer.Outputs.Count - 1].IconRT) ;
					yield break ;
				}
			}
		}
		public void SetAIEditorNodeDragAnimRotation(float zRotation)
		{
			// Only the Z angle is set and X and Y become zero: for example, 30 gives Euler angles
			// (0, 0, 30). Unlike its neighbours, this acts at once, without a coroutine.
			nodeDrag.RectTfm.eulerAngles = zRotation * Vector3.forward ;
		}
		public void SetAIEditorLastNodeXPosition(float xPosition)
		{
			StartCoroutine(SetAIEditorLastNodeXPositionCoroutine(xPosition)) ;
		}
		/// <summary>
		/// The last node is the last AINodeViewer in the scanned array; its model node gets the new
		/// X, and UpdateFromAI then refreshes the editor from the changed data.
		/// </summary>
		private IEnumerator SetAIEditorLastNodeXPositionCoroutine(float xPosition)
		{
			yield return GetAIEditorNodeViewersCoroutine() ;

			AINodeViewer nodeViewer = aiEditorNodeViewers[aiEditorNodeViewers.Length - 1] ;
			nodeViewer.Node.Position = nodeViewer.Node.Position.SetX(xPosition) ;
			aiEditor.UpdateFromAI() ;
		}
		public void SetAIEditorLastNodeYPosition(float yPosition)
		{
			StartCoroutine(SetAIEditorLastNodeYPositionCoroutine(yPosition)) ;
		}
		private IEnumerator SetAIEditorLastNodeYPositionCoroutine(float yPosition)
		{
			yield return GetAIEditorNodeViewersCoroutine() ;

			AINodeViewer nodeViewer = aiEditorNodeViewers[aiEditorNodeViewers.Length - 1] ;
			nodeViewer.Node.Position = nodeViewer.Node.Position.SetY(yPosition) ;
			aiEditor.UpdateFromAI() ;
		}
		public void DisableAIEditorNodesEdition(int allowedLinkNodeID)
		{
			StartCoroutine(DisableAIEditorNodesEditionCoroutine(allowedLinkNodeID)) ;
		}
		/// <summary>
		/// Every node stops being selectable and loses its output delete buttons. Output dragging
		/// stays on only for the node whose ID equals allowedLinkNodeID, so an ID that matches no
		/// node locks every output.
		/// </summary>
		private IEnumerator DisableAIEditorNodesEditionCoroutine(int allowedLinkNodeID)
		{
			yield return GetAIEditorNodeViewersCoroutine() ;

			for(int nodeIndex = 0 ; nodeIndex < aiEditorNodeViewers.Length ; nodeIndex++)
			{
				AINodeViewer nodeViewer = aiEditorNodeViewers[nodeIndex] ;
				nodeViewer.SetSelectability(false) ;
				
				for(int outputIndex = 0 ; outputIndex < nodeViewer.Outputs.Count ; outputIndex++)
				{
					AINodeOutput nodeOutput = nodeViewer.Outputs[outputIndex] ;
					nodeOutput.SetDeleteButtonVisibility(false) ;
					nodeOutput.SetDraggability(nodeViewer.Node.ID == allowedLinkNodeID) ;
				}
			}
		}
		public void SetAIEditorNodesTooltipVisibility(bool visibility)
		{
			StartCoroutine(SetAIEditorNodesTooltipVisibilityCoroutine(visibility)) ;
		}
		private IEnumerator SetAIEditorNodesTooltipVisibilityCoroutine(bool visibility)
		{
			yield return GetAIEditorNodeViewersCoroutine() ;

			for(int i = 0 ; i < aiEditorNodeViewers.Length ; i++)
			{
				AINodeViewer nodeViewer = aiEditorNodeViewers[i] ;
				nodeViewer.SetTooltipVisibility(visibility) ;
			}
		}

		[SerializeField] private Transform gameViewer ;
		private BallViewer[] ballViewers ;
		/// <summary>
		/// Polls the game viewer for BallViewer children; the base and bot lookups below use the
		/// same wait.
		/// </summary>
		private IEnumerator GetBallViewersCoroutine()
		{
			ballViewers = null ;
			while(ballViewers == null || ballViewers.Length < 1)
			{
				yield return null ;
				ballViewers = gameViewer.GetComponentsInChildren<BallViewer>() ;
			}
		}
		public void HightlightBallViewers()
		{
			StartCoroutine(HightlightBallViewersCoroutine()) ;
		}
		/// <summary>
		/// Only the UI highlighters are reset, before the wait; each ball then takes the next world
		/// highlighter from the pool, after any the step itself already used.
		/// </summary>
		private IEnumerator HightlightBallViewersCoroutine()
		{
			ResetUIHighlighters() ;
			yield return GetBallViewersCoroutine() ;
			for(int i = 0 ; i < ballViewers.Length ; i++)
			{
				BallViewer ballViewer = ballViewers[i] ;
				HighlightWorldElement(ballViewer.Tfm) ;
			}
		}
		public void SetBallViewersTutorialUIVisibility(bool visibility)
		{
			StartCoroutine(SetBallViewersTutorialUIVisibilityCoroutine(visibility)) ;
		}
		private IEnumerator SetBallViewersTutorialUIVisibilityCoroutine(bool visibility)
		{
			yield return GetBallViewersCoroutine() ;
			for(int i = 0 ; i < ballViewers.Length ; i++)
			{
				BallViewer ballViewer = ballViewers[i] ;
				ballViewer.SetTutorialUIVisibility(visibility) ;
			}
		}
		
		private BaseViewer[] baseViewers ;
		private IEnumerator GetBaseViewersCoroutine()
		{
			baseViewers = null ;
			while(baseViewers == null || baseViewers.Length < 1)
			{
				yield return null ;
				baseViewers = gameViewer.GetComponentsInChildren<BaseViewer>() ;
			}
		}
		public void SetBaseViewersTutorialUIVisibility(bool visibility)
		{
			StartCoroutine(SetBaseViewersTutorialUIVisibilityCoroutine(visibility)) ;
		}
		private IEnumerator SetBaseViewersTutorialUIVisibilityCoroutine(bool visibility)
		{
			yield return GetBaseViewersCoroutine() ;
			for(int i = 0 ; i < baseViewers.Length ; i++)
			{
				BaseViewer baseViewer = baseViewers[i] ;
				baseViewer.SetTutorialUIVisibility(visibility) ;
			}
		}
		
		private BotViewer[] botViewers ;
		private IEnumerator GetBotViewersCoroutine()
		{
			botViewers = null ;
			while(botViewers == null || botViewers.Length < 1)
			{
				yield return null ;
				botViewers = gameViewer.GetComponentsInChildren<BotViewer>() ;
			}
		}
		public void SetBotViewersSelectability(bool selectable)
		{
			StartCoroutine(SetBotViewersSelectabilityCoroutine(selectable)) ;
		}
		private IEnumerator SetBotViewersSelectabilityCoroutine(bool selectable)
		{
			yield return GetBotViewersCoroutine() ;

			for(int i = 0 ; i < botViewers.Length ; i++)
			{
				BotViewer botViewer = botViewers[i] ;
				botViewer.SetSelectability(selectable) ;
			}
		}
		public void SetBotViewersSelection(bool selected)
		{
			StartCoroutine(SetBotViewersSelectionCoroutine(selected)) ;
		}
		private IEnumerator SetBotViewersSelectionCoroutine(bool selected)
		{
			yield return GetBotViewersCoroutine() ;
			// Only the first bot viewer found is selected or unselected.
			BotViewer botViewer = botViewers[0] ;
			if(selected)
			{
				botViewer.Select() ;
			}
			else
			{
				botViewer.Unselect() ;
			}
		}
		public void HightlightBotViewers()
		{
			StartCoroutine(HightlightBotViewersCoroutine()) ;
		}
		private IEnumerator HightlightBotViewersCoroutine()
		{
			ResetUIHighlighters() ;
			yield return GetBotViewersCoroutine() ;
			for(int i = 0 ; i < botViewers.Length ; i++)
			{
				BotViewer botViewer = botViewers[i] ;
				HighlightWorldElement(botViewer.Tfm) ;
			}
		}
		public void SetBotViewersRangesVisibility(bool visibility)
		{
			StartCoroutine(SetBotViewersRangesVisibilityCoroutine(visibility)) ;
		}
		private IEnumerator SetBotViewersRangesVisibilityCoroutine(bool visibility)
		{
			yield return GetBotViewersCoroutine() ;

			for(int i = 0 ; i < botViewers.Length ; i++)
			{
				BotViewer botViewer = botViewers[i] ;
				botViewer.SetRangesVisibility(visibility) ;
			}
		}
		public void WaitForBotViewerHasBall(bool hasBall)
		{
			StartCoroutine(WaitForBotViewerHasBallCoroutine(hasBall)) ;
		}
		/// <summary>
		/// The step is captured before waiting for viewers, so a step change during that wait is
		/// still noticed. The loop ends when the first bot's ball state equals hasBall or the step
		/// has changed, and only the first case advances.
		/// </summary>
		private IEnumerator WaitForBotViewerHasBallCoroutine(bool hasBall)
		{
			TutorialStep step = GetCurrentStep() ;
			yield return GetBotViewersCoroutine() ;
			BotViewer botViewer = botViewers[0] ;
			while(botViewer.Bot.HasBall() != hasBall && GetCurrentStep() == step)
			{
				yield return null ;
			}
			if(GetCurrentStep() == step)
			{
				NextStep() ;
			}
		}
		public void WaitForBotSelection()
		{
			StartCoroutine(WaitForBotSelectionCoroutine()) ;
		}
		private IEnumerator WaitForBotSelectionCoroutine()
		{
			TutorialStep step = GetCurrentStep() ;
			// Advances once any bot viewer is selected; if another trigger moves the step on
			// first, the wait ends without advancing.
			while(GladiabotsGame.Instance.SelectedBotViewer == null && GetCurrentStep() == step)
			{
				yield return null ;
			}
			if(GetCurrentStep() == step)
			{
				NextStep() ;
			}
		}
				
		public void WaitForGameOver()
		{
			StartCoroutine(WaitForGameOverCoroutine()) ;
		}
		private IEnumerator WaitForGameOverCoroutine()
		{
			TutorialStep step = GetCurrentStep() ;
			// Both the game-over flag and a shown game-over panel are needed; either one alone
			// keeps the wait going.
			while((!GladiabotsGame.Instance.IsGameOver || !GameOverPanel.Instance.IsShown()) && GetCurrentStep() == step)
			{
				yield return null ;
			}
			if(GetCurrentStep() == step)
			{
				NextStep() ;
			}
		}
		
		public void WaitForVisibility(RectTransform rectTfm, bool visibility)
		{
			StartCoroutine(WaitForVisibilityCoroutine(rectTfm, visibility)) ;
		}
		private IEnumerator WaitForVisibilityCoroutine(RectTransform rectTfm, bool visibility)
		{
			// The wait ends with its step, when another trigger advanced it first.
			TutorialStep step = GetCurrentStep() ;
			// A coroutine runs synchronously up to its first yield, so this yield keeps NextStep
			// from running inside DisplayCurrentStep when the element is already in the wanted
			// state; the check starts a frame later.
			yield return null ;
			while(rectTfm.IsShownInHierarchy() != visibility && GetCurrentStep() == step)
			{
				yield return null ;
			}
			if(GetCurrentStep() == step)
			{
				NextStep() ;
			}
		}

		private void HighlightUIElement(RectTransform parentRectTfm, string childName)
		{
			StartCoroutine(HighlightUIElementCoroutine(parentRectTfm, childName)) ;
		}
		/// <summary>
		/// Waits a frame, then waits until the parent has a direct child with the given name. It
		/// then walks every direct child: matching children are highlighted and their first Button
		/// and Toggle become interactable triggers for NextStep, while the controls of all other
		/// children are made non-interactable. Children that share the name are each handled as a
		/// match.
		/// </summary>
		private IEnumerator HighlightUIElementCoroutine(RectTransform parentRectTfm, string childName)
		{
			yield return null ;

			while(parentRectTfm.childCount < 1 || parentRectTfm.FindChild(childName) == null)
			{
				yield return null ;
			}
			for(int i = 0 ; i < parentRectTfm.childCount ; i++)
			{
				RectTransform childRectTfm = parentRectTfm.GetChild(i) as RectTransform ;
				if(childRectTfm.name == childName)
				{
					HighlightUIElement(childRectTfm) ;
				}
				Button triggerButton = childRectTfm.GetComponentInChildren<Button>() ;
				if(triggerButton != null)
				{
					triggerButton.interactable = childRectTfm.name == childName ;
					if(childRectTfm.name == childName)
					{
						AddTriggerButton(triggerButton) ;
					}
				}
				Toggle triggerToggle = childRectTfm.GetComponentInChildren<Toggle>() ;
				if(triggerToggle != null)
				{
					triggerToggle.interactable = childRectTfm.name == childName ;
					if(childRectTfm.name == childName)
					{
						AddTriggerToggle(triggerToggle) ;
					}
				}
			}
		}

		/// <summary>
		/// These four helpers differ only in which node editor list is searched for the named
		/// child.
		/// </summary>
		public void HighlightNodeEditorAction(string action)
		{
			HighlightUIElement(nodeEditorActionList, action) ;
		}
		public void HighlightNodeEditorCondition(string condition)
		{
			HighlightUIElement(nodeEditorConditionList, condition) ;
		}
		public void HighlightNodeEditorTargetType(string targetType)
		{
			HighlightUIElement(nodeEditorTargetTypeList, targetType) ;
		}
		public void HighlightNodeEditorTargetSelector(string targetSelector)
		{
			HighlightUIElement(nodeEditorTargetSelectorList, targetSelector) ;
		}

		[SerializeField] private TutorialPanel instructionsPanel ;

		[FormerlySerializedAs("hightlighters")]
		[SerializeField] private UITutorialHighlighter[] uiHightlighters ;
		[SerializeField] private WorldTutorialHighlighter[] worldHightlighters ;
		
		[SerializeField] private MissionTutorial[] missionTutorials ;

		/// <summary>
		/// Both at -1 means no tutorial is running; IsRunning needs both to be zero or more, and
		/// NextStep sets them back to -1 after the last step.
		/// </summary>
		private int currentMissionID = -1, currentStepIndex = -1 ;
		/// <summary>
		/// Cursors into the highlighter pools: each highlight takes the next slot, and the reset
		/// methods set the cursors back to 0.
		/// </summary>
		private int nextUIHightlighterIndex = 0, nextWorldHightlighterIndex = 0 ;
		/// <summary>
		/// Controls whose listeners currently call NextStep, kept so those listeners can be removed
		/// when the step changes.
		/// </summary>
		private List<Button> triggerButtons = new List<Button>() ;
		private List<Toggle> triggerToggles = new List<Toggle>() ;
		
		/// <summary>
		/// A call while a tutorial is running is ignored. If the mission has no tutorial entry or
		/// no first step, the state goes back to idle, so IsRunning stays false.
		/// </summary>
		public void StartMissionTutorial(int missionID)
		{
			if(IsRunning())
			{
				return ;
			}
			currentMissionID = missionID ;
			currentStepIndex = 0 ;

			if(GetCurrentStep() != null)
			{
				DisplayCurrentStep() ;
			}
			else
			{
				currentMissionID = -1 ;
				currentStepIndex = -1 ;
			}
		}
		public bool IsRunning()
		{
			return currentMissionID >= 0 && currentStepIndex >= 0 ;
		}
		/// <summary>
		/// Returns the step at currentStepIndex of the first tutorial whose MissionID matches; an
		/// index past the end or an unknown mission gives null, which NextStep treats as the end of
		/// the tutorial.
		/// </summary>
		public TutorialStep GetCurrentStep()
		{
			for(int i = 0 ; i < missionTutorials.Length ; i++)
			{
				MissionTutorial missionTuto = missionTutorials[i] ;
				if(missionTuto.MissionID == currentMissionID)
				{
					if(currentStepIndex < missionTuto.Steps.Length)
					{
						return missionTuto.Steps[currentStepIndex] ;
					}
					break ;
				}
			}
			return null ;
		}
		private void DisplayCurrentStep()
		{
			TutorialStep step = GetCurrentStep() ;
			// The log shows a 1-based step number and the analytics event the 0-based index: the
			// third step logs #3 and sends StepIndex 2.
			Debug.LogFormat("Tutorial step: {0} (#{1})", step.Name, currentStepIndex + 1) ;
			AnalyticsManager.Instance.CustomEvent("TutorialStep", new Dictionary<string, object>()
			{
				{"MissionID", currentMissionID},
				{"StepIndex", currentStepIndex},
			}) ;
			if(step.StartCallback != null)
			{
				step.StartCallback.Invoke() ;
			}

			// A step that advances by timeout or by its trigger button never shows the next
			// button; the flag is written onto the step object itself, so it stays false on later
			// runs.
			if(step.Timeout > 0f || step.TriggerButton != null)
			{
				step.ShowNextButton = false ;
			}
			
			if(!step.Instructions.IsNullOrEmpty())
			{
				instructionsPanel.ShowFor(step.Instructions, step.DisplayOverlay, step.ShowNextButton, step.InstructionsPanelConfig) ;
			}
			else
			{
				instructionsPanel.Hide() ;
			}
			
			// Hiding runs before showing and disabling before enabling, so an item listed in both
			// lists of a pair ends up shown or enabled.
			for(int i = 0 ; i < step.HiddenRectTfm.Length ; i++)
			{
				RectTransform rectTfm = step.HiddenRectTfm[i] ;
				rectTfm.Hide(true, false) ;
			}
			for(int i = 0 ; i < step.ShownRectTfm.Length ; i++)
			{
				RectTransform rectTfm = step.ShownRectTfm[i] ;
				rectTfm.Show(true, false) ;
			}
			for(int i = 0 ; i < step.DisabledComponents.Length ; i++)
			{
				MonoBehaviour comp = step.DisabledComponents[i] ;
				comp.enabled = false ;
			}
			for(int i = 0 ; i < step.EnabledComponents.Length ; i++)
			{
				MonoBehaviour comp = step.EnabledComponents[i] ;
				comp.enabled = true ;
			}
			for(int i = 0 ; i < step.DisabledColliders.Length ; i++)
			{
				Collider comp = step.DisabledColliders[i] ;
				comp.enabled = false ;
			}
			for(int i = 0 ; i < step.EnabledColliders.Length ; i++)
			{
				Collider comp = step.EnabledColliders[i] ;
				comp.enabled = true ;
			}
			for(int i = 0 ; i < step.DisabledButtons.Length ; i++)
			{
				Selectable comp = step.DisabledButtons[i] ;
				comp.interactable = false ;
			}
			for(int i = 0 ; i < step.EnabledButtons.Length ; i++)
			{
				Selectable comp = step.EnabledButtons[i] ;
				comp.interactable = true ;
			}
			
			// Resetting first stops all earlier highlights and puts both pool cursors back to 0
			// before this step's highlights claim slots.
			ResetUIHighlighters() ;
			ResetWorldHighlighters() ;
			for(int i = 0 ; i < step.UIHighlights.Length ; i++)
			{
				RectTransform rectTfm = step.UIHighlights[i] ;
				HighlightUIElement(rectTfm) ;
			}
			for(int i = 0 ; i < step.WorldHighlights.Length ; i++)
			{
				Transform tfm = step.WorldHighlights[i] ;
				HighlightWorldElement(tfm) ;
			}

			triggerButtons.Clear() ;
			if(step.TriggerButton != null)
			{
				AddTriggerButton(step.TriggerButton) ;
			}

			triggerToggles.Clear() ;
			if(step.TriggerToggle != null)
			{
				AddTriggerToggle(step.TriggerToggle) ;
			}

			// Several triggers may be armed at once; the first one that fires advances the step,
			// and the other waits then see the changed step and stop.
			if(step.TriggerDisplay != null)
			{
				WaitForVisibility(step.TriggerDisplay, true) ;
			}
			if(step.TriggerHide != null)
			{
				WaitForVisibility(step.TriggerHide, false) ;
			}
			if(step.Timeout > 0f)
			{
				StartCoroutine(WaitForStepTimeoutCoroutine(step.Timeout)) ;
			}

			// With AutoNextStep the next step is displayed recursively here, so this step's
			// EndCallback runs only after the following step has been set up.
			if(step.AutoNextStep)
			{
				NextStep() ;
			}
			if(step.EndCallback != null)
			{
				step.EndCallback.Invoke() ;
			}
		}
		/// <summary>
		/// Set by NextStep and cleared by a timeout wait one frame after that wait starts; while
		/// the wait runs, a true value ends it without advancing.
		/// </summary>
		private bool cancelNextStepWait ;
		private IEnumerator WaitForStepTimeoutCoroutine(float timeout)
		{
			TutorialStep step = GetCurrentStep() ;
			// The one-frame wait before clearing the flag drops the true value left by the
			// NextStep call that displayed this step.
			yield return null ;
			cancelNextStepWait = false ;
			
			// Real time ignores Time.timeScale, so the timeout keeps running when the scale is 0
			// or changed. With a timeout of 3 started at 10.0, the step advances at 13.0 unless it
			// changed first.
			float startTime = Time.realtimeSinceStartup ;
			while(Time.realtimeSinceStartup < startTime + timeout)
			{
				// The next step's timeout resets the shared flag, so the step itself tells too.
				if(cancelNextStepWait || GetCurrentStep() != step)
				{
					yield break ;
				}
				yield return null ;
			}
			if(GetCurrentStep() == step)
			{
				NextStep() ;
			}
		}
		public void OnNextButtonClick()
		{
			NextStep() ;
		}
		/// <summary>
		/// The toggle's new state is ignored, so switching it either way advances.
		/// </summary>
		public void OnNextToggleClick(bool state)
		{
			NextStep() ;
		}
		/// <summary>
		/// Listeners are removed before the index moves, so controls that triggered the old step
		/// cannot advance the new one. Past the last step the tutorial ends: the panel is hidden,
		/// all highlights stop and the state goes back to idle.
		/// </summary>
		private void NextStep()
		{
			cancelNextStepWait = true ;

			ClearTriggerButtons() ;
			ClearTriggerToggles() ;
			
			currentStepIndex++ ;
			
			if(GetCurrentStep() != null)
			{
				DisplayCurrentStep() ;
			}
			else
			{
				Debug.Log("Tutorial complete!") ;
				AnalyticsManager.Instance.CustomEvent("TutorialComplete", new Dictionary<string, object>()
				{
					{"MissionID", currentMissionID},
				}) ;
				instructionsPanel.Hide() ;
				ResetUIHighlighters() ;
				ResetWorldHighlighters() ;
				currentMissionID = -1 ;
				currentStepIndex = -1 ;
			}
		}
		private void ResetUIHighlighters()
		{
			for(int i = 0 ; i < uiHightlighters.Length ; i++)
			{
				UITutorialHighlighter hightlighter = uiHightlighters[i] ;
				hightlighter.StopHighlight() ;
			}
			nextUIHightlighterIndex = 0 ;
		}
		private void ResetWorldHighlighters()
		{
			for(int i = 0 ; i < worldHightlighters.Length ; i++)
			{
				WorldTutorialHighlighter hightlighter = worldHightlighters[i] ;
				hightlighter.StopHighlight() ;
			}
			nextWorldHightlighterIndex = 0 ;
		}
		
		/// <summary>
		/// Each call claims the next UI highlighter from the pool and uses the current step's
		/// offset, size and wait settings; nothing happens when no step is current.
		/// </summary>
		private void HighlightUIElement(RectTransform targetRectTfm)
		{
			TutorialStep step = GetCurrentStep() ;
			if(step == null) return ;
			UITutorialHighlighter hightlighter = uiHightlighters[nextUIHightlighterIndex++] ;
			hightlighter.HighlightUI(targetRectTfm, step.HighlightScreenOffset, step.HighlightSizeDelta, step.HighlightWait) ;
		}
		
		private void HighlightWorldElement(Transform targetTfm)
		{
			TutorialStep step = GetCurrentStep() ;
			if(step == null) return ;
			WorldTutorialHighlighter hightlighter = worldHightlighters[nextWorldHightlighterIndex++] ;
			hightlighter.HighlightWorld(targetTfm, step.HighlightWorldOffset, step.HighlightScreenOffset, step.HighlightSizeDelta, step.HighlightWait) ;
		}
		
		/// <summary>
		/// The listener stays on the control until NextStep runs ClearTriggerButtons.
		/// </summary>
		private void AddTriggerButton(Button triggerButton)
		{
			triggerButton.onClick.AddListener(OnNextButtonClick) ;
			triggerButtons.Add(triggerButton) ;
		}
		private void ClearTriggerButtons()
		{
			for(int i = 0 ; i < triggerButtons.Count ; i++)
			{
				Button triggerButton = triggerButtons[i] ;
				triggerButton.onClick.RemoveListener(OnNextButtonClick) ;
			}
			triggerButtons.Clear() ;
		}
		private void AddTriggerToggle(Toggle triggerToggle)
		{
			triggerToggle.onValueChanged.AddListener(OnNextToggleClick) ;
			triggerToggles.Add(triggerToggle) ;
		}
		private void ClearTriggerToggles()
		{
			for(int i = 0 ; i < triggerToggles.Count ; i++)
			{
				Toggle triggerToggle = triggerToggles[i] ;
				triggerToggle.onValueChanged.RemoveListener(OnNextToggleClick) ;
			}
			triggerToggles.Clear() ;
		}
	}
}
