/*
 * Shows one AI node: a title for the Root, icons for action or condition, target type, selector
 * and filters for other nodes, a tooltip with the node's text, and animator flags for selection
 * and validity. It owns AINodeOutput children that UpdateLinks rebuilds from Node.OutputIDs
 * through the object pool. There is one output per linked node that resolves to a viewer, plus a
 * trailing free slot, and Action nodes get no outputs. Edits made here (editor result, link,
 * unlink, drag end) are written into the AINode and then saved through AIViewer.SaveAI. Selection
 * is held by the AIViewer as a single SelectedNodeViewer. Dragging moves the node and every node
 * reachable through its outputs by the same delta, with a shared static list so that each node
 * moves once per step.
 */
using GARVINOR.Plugins.Pooling;
using GARVINOR.Plugins.String;
using GARVINOR.Plugins.UI;
using GARVINOR.Plugins.Vector;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeViewer
        : AdvancedUIMonoBehaviour
        , IDropHandler
        , IPointerDownHandler
        , IPointerUpHandler
    {
        public delegate void OnEditionCompleteHandler();

        public List<AINodeOutput> Outputs { get; private set; }
        public AINode Node { get; private set; }

        [SerializeField] private RectTransform outputsContainerRT;
        [SerializeField] private GameObject outputPfb;
        [SerializeField] private Text titleLabel;
        [FormerlySerializedAs("toStringContainer")]
        [SerializeField] private RectTransform tooltipContainer;
        [FormerlySerializedAs("toStringLabel")]
        [SerializeField] private Text tooltipLabel;
        [SerializeField] private RectTransform iconsRectTfm;
        [SerializeField] private Image actionIcon;
        [SerializeField] private Image conditionIcon;
        [SerializeField] private Image negativeConditionIcon;
        [SerializeField] private Image targetTypeIcon;
        [SerializeField] private RectTransform targetSelectorIconContainer;
        [SerializeField] private Image targetSelectorIcon;
        [SerializeField] private Image[] targetParamsIcons;
        [SerializeField] private RectTransform targetParamsIconsRectTfm;
        [FormerlySerializedAs("typeBackground")]
        [SerializeField] private AINodeTypeViewerConfig[] typeConfigs;
        [SerializeField] private AINodeStatusAppearance[] statusAppearances;
        [SerializeField] private Vector2 duplicatePositionOffset;
        [SerializeField] private Vector2 childPositionOffset;
        [SerializeField] private RectTransform inputSlotRT;
        [SerializeField] private RectTransform inputIconRT;
        [FormerlySerializedAs("dragZone")]
        [SerializeField] private GUIController dragController;
        [SerializeField] private float doubleClickTimeout;

        /// <summary>
        /// Shared by all viewers and cleared at the start of each drag step, so a node reached
        /// through several parents, or through a cycle, is moved only once and the recursion ends.
        /// </summary>
        private static List<AINodeViewer> alreadyMovedNodes = new List<AINodeViewer>();

        private Animator selectAnim;
        private Color originalColor;
        private AIViewer aiViewer;
        private bool selectability;

        private float previousClickTime;

        /// <summary>
        /// Subscribes to the drag controller's events once per component, and creates Outputs here
        /// so that the list exists before any Init or UpdateLinks call.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            this.selectAnim = this.GetComponent<Animator>();

            this.Outputs = new List<AINodeOutput>();

            this.dragController.OnDragStart += this.OnDragStart;
            this.dragController.OnDragged += this.OnDragged;
            this.dragController.OnDragEnd += this.OnDragEnd;
        }

        public void Init(AIViewer aiViewer, AINode node)
        {
            this.name = string.Format("AINodeViewer_{0}", node.ID);

            this.aiViewer = aiViewer;
            this.Node = node;
            this.UpdateFromNode();

            // Animator flags are only touched when the animator is initialized; clearing them here
            // drops any selected or validity state left from earlier use.
            if(this.selectAnim.isInitialized)
            {
                this.selectAnim.SetBool("IsSelected", false);
                this.selectAnim.SetBool("IsValid", false);
                this.selectAnim.SetBool("IsInvalid", false);
            }

            this.SetSelectability(true);
            // Read-only AIs get nodes that cannot be dragged.
            this.SetDraggability(this.aiViewer.ReadOnly == false);
        }

        public void UpdateFromNode()
        {
            base.RectTfm.localPosition = Node.Position.ToXYVector3();

            // The Root shows only its title; every other type shows the icons container.
            this.titleLabel.gameObject.SetActive(this.Node.Type == AINodeType.Root);
            this.iconsRectTfm.SetVisibility(this.Node.Type != AINodeType.Root);

            this.actionIcon.gameObject.SetActive(this.Node.Type == AINodeType.Action);
            this.conditionIcon.gameObject.SetActive(this.Node.Type == AINodeType.Condition);
            // These three are shown for Action and Condition types here, and may be hidden again
            // below depending on the sprites and filters found.
            this.targetTypeIcon.gameObject.SetActive(this.Node.Type == AINodeType.Condition || this.Node.Type == AINodeType.Action);
            this.targetSelectorIconContainer.SetVisibility(this.Node.Type == AINodeType.Condition || this.Node.Type == AINodeType.Action);
            this.targetParamsIconsRectTfm.SetVisibility(this.Node.Type == AINodeType.Condition || this.Node.Type == AINodeType.Action);

            this.SetTooltipVisibility(false);

            // The Root gets the AI's name; a Neutral node keeps the visibility flags set above and
            // gets no sprites.
            if(this.Node.Type == AINodeType.Root)
            {
                titleLabel.text = aiViewer.AI.Name;
            }
            else if(this.Node.Type != AINodeType.Neutral)
            {
                if(this.Node.Type == AINodeType.Action)
                {
                    actionIcon.sprite = GladiabotsGame.Instance.GetActionSprite(Node.Action);
                    actionIcon.rectTransform.SetVisibility(actionIcon.sprite != null);
                }
                else if(this.Node.Type == AINodeType.Condition)
                {
                    conditionIcon.sprite = GladiabotsGame.Instance.GetConditionSprite(Node.Condition);
                    conditionIcon.rectTransform.SetVisibility(conditionIcon.sprite != null);
                    this.negativeConditionIcon.enabled = this.Node.NegativeCondition;
                }

                targetTypeIcon.sprite = GladiabotsGame.Instance.GetTargetTypeSprite(this.Node.TargetType);
                targetTypeIcon.rectTransform.SetVisibility(targetTypeIcon.sprite != null);

                if(this.Node.TargetSelector != AINodeTargetSelector.None)
                {
                    this.targetSelectorIcon.sprite = GladiabotsGame.Instance.GetTargetSelectorSprite(this.Node.TargetSelector);
                    this.targetSelectorIconContainer.SetVisibility(this.targetSelectorIcon.sprite != null);
                }
                else
                {
                    this.targetSelectorIconContainer.Hide();
                }

                // i and j advance together, so icon i shows filter i. For example, 3 icons and 2
                // filters shows icons 0 and 1, hides icon 2 and counts 2. Filters beyond the
                // number of icons are not shown.
                var filterIconsCount = 0;
                for(int i = 0, j = 0; i < this.targetParamsIcons.Length; i++)
                {
                    var currentIconVisibility = (j < this.Node.TargetFilters.Count);
                    this.targetParamsIcons[i].gameObject.SetActive(currentIconVisibility);
                    if(currentIconVisibility)
                    {
                        this.targetParamsIcons[i].sprite = GladiabotsGame.Instance.GetTargetFilterSprite(this.Node.TargetFilters[j]);
                        filterIconsCount++;
                    }
                    j++;
                }
                // Hides the whole filter row when the node has no filters.
                this.targetParamsIconsRectTfm.SetVisibility(filterIconsCount > 0);
            }

            // The Root has no input slot because nothing links into it.
            this.inputIconRT.SetVisibility(this.Node.Type != AINodeType.Root);

            this.UpdateAppearanceFromNodeType();
        }

        /// <summary>
        /// Each config's background is shown only for the matching type, and the node takes that
        /// config's size. If several configs match, the last one sets the size; if none match, the
        /// size is left as it was.
        /// </summary>
        public void UpdateAppearanceFromNodeType()
        {
            for(int i = 0; i < this.typeConfigs.Length; i++)
            {
                var config = this.typeConfigs[i];
                config.BackgroundRectTfm.SetVisibility(config.Type == this.Node.Type);

                if(config.Type == this.Node.Type)
                {
                    this.RectTfm.sizeDelta = config.Size;
                }
            }
        }

        /// <summary>
        /// Validity is not shown on the Root.
        /// </summary>
        public void UpdateAppearanceFromNodeStatus(AINodeStatus nodeStatus)
        {
            if(this.Node.Type == AINodeType.Root)
            {
                return;
            }

            if(this.selectAnim.isInitialized)
            {
                this.selectAnim.SetBool("IsValid", nodeStatus == AINodeStatus.Valid);
                this.selectAnim.SetBool("IsInvalid", nodeStatus == AINodeStatus.Invalid);
            }
        }

        /// <summary>
        /// Recycles every current output before rebuilding, so the list always mirrors
        /// Node.OutputIDs. IDs with no viewer are skipped, and the free slot is added last so that
        /// a new link can still be dragged out.
        /// </summary>
        public void UpdateLinks()
        {
            for(int i = 0; i < this.Outputs.Count; i++)
            {
                GameObjectPoolManager.Instance.Recycle(this.Outputs[i].gameObject);
            }

            this.Outputs.Clear();

            if(this.Node.Type == AINodeType.Action)
            {
                return;
            }

            for(int i = 0; i < this.Node.OutputIDs.Count; i++)
            {
                var linkedNodeViewer = this.aiViewer.GetNodeViewer(this.Node.OutputIDs[i]);
                if(linkedNodeViewer == null)
                {
                    continue;
                }

                this.InstantiateOutput(linkedNodeViewer);
            }

            this.InstantiateOutput();
        }

        /// <summary>
        /// The pooled instance is reparented and moved to the end so that sibling order follows
        /// creation order, with the free slot last. Its scale and size are then reset from whatever
        /// the instance held before.
        /// </summary>
        public AINodeOutput InstantiateOutput(AINodeViewer linkedNodeViewer = null)
        {
            var output = GameObjectPoolManager.Instance.Instantiate(this.outputPfb, Vector3.zero, Quaternion.identity);
            var rt = output.GetComponent<RectTransform>();
            rt.SetParentAndReset(this.outputsContainerRT);
            rt.SetAsLastSibling();

            rt.localScale = Vector3.one;
            rt.sizeDelta = Vector2.zero;

            var nodeOutput = output.GetComponent<AINodeOutput>();
            nodeOutput.Init(this.aiViewer, this, linkedNodeViewer);

            this.Outputs.Add(nodeOutput);

            return nodeOutput;
        }

        public Vector3 GetInputPosition()
        {
            return this.inputSlotRT.position;
        }

        /// <summary>
        /// Neutral nodes cannot be edited but can be duplicated and deleted; the Root allows none
        /// of these, and a read-only AI allows nothing.
        /// </summary>
        public bool IsEditable()
        {
            return this.aiViewer.ReadOnly == false && this.Node.Type != AINodeType.Root && this.Node.Type != AINodeType.Neutral;
        }

        public bool IsDuplicable()
        {
            return this.aiViewer.ReadOnly == false && this.Node.Type != AINodeType.Root;
        }

        public bool IsDeletable()
        {
            return this.aiViewer.ReadOnly == false && this.Node.Type != AINodeType.Root;
        }

        /// <summary>
        /// Hides the tooltip while the editor panel is open. On completion the result is copied in,
        /// the viewer is looked up again by node ID and selected, and the caller's callback runs.
        /// The second callback shows the tooltip again.
        /// </summary>
        public void Edit(OnEditionCompleteHandler onEditionComplete = null)
        {
            if(this.IsEditable() == false)
            {
                return;
            }

            this.SetTooltipVisibility(false);

            AINodeEditorPanel.Instance.EditNode(Node,
                (AINode node) =>
                {
                    this.SetNode(node);
                    var updatedNodeViewer = aiViewer.GetNodeViewer(this.Node.ID);
                    updatedNodeViewer.Select();

                    if(onEditionComplete != null)
                    {
                        onEditionComplete();
                    }
                }
                , () =>
                {
                    this.SetTooltipVisibility(true);
                }
            );
        }

        public void ShowOptionsPanel()
        {
            if(this.IsEditable())
            {
                AINodeOptionsPanel.Instance.OpenForNodeViewer(this);
            }
        }

        /// <summary>
        /// Copies into the existing AINode instance rather than replacing it, so references held
        /// elsewhere stay valid. The whole AI view is then refreshed and saved.
        /// </summary>
        public void SetNode(AINode node)
        {
            this.Node.Copy(node);
            this.aiViewer.UpdateFromAI();
            this.aiViewer.SaveAI();
        }

        /// <summary>
        /// Returns -1 on a read-only AI; otherwise returns the ID that AIViewer.DuplicateNode gives
        /// for a copy placed at the configured offset.
        /// </summary>
        public int Duplicate()
        {
            if(this.aiViewer.ReadOnly)
            {
                return -1;
            }

            var nodePosition = this.Node.Position + this.duplicatePositionOffset;
            var duplicateNodeId = this.aiViewer.DuplicateNode(this.Node, nodePosition);
            return duplicateNodeId;
        }

        /// <summary>
        /// Unselects first so that the AIViewer's selection does not keep pointing at a node being
        /// removed.
        /// </summary>
        public void Delete()
        {
            if(this.aiViewer.ReadOnly)
            {
                return;
            }

            this.Unselect();
            this.aiViewer.DeleteNode(this);
        }

        public void LinkTo(AINodeViewer nodeViewer)
        {
            // The model link is added first, then the outputs are rebuilt from the model and
            // saved.
            this.Node.LinkTo(nodeViewer.Node);
            this.UpdateLinks();

            this.aiViewer.SaveAI();
        }

        public void Unlink(int linkedNodeID)
        {
            this.Node.Unlink(linkedNodeID);
            this.UpdateLinks();

            this.aiViewer.SaveAI();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Ignored when selectability is off. On a read-only AI only a mobile tap does anything,
        /// toggling the tooltip there. Releases that end a drag are ignored. Otherwise the click
        /// time decides: with a timeout of 0.3 and a previous click at 10.0, a release at 10.25
        /// selects if needed and opens the editor, while one at 10.5 toggles selection.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if(this.selectability == false)
            {
                return;
            }

            if(this.aiViewer.ReadOnly)
            {
                if(Application.isMobilePlatform)
                {
                    this.ToggleTooltipVisibility();
                }
                return;
            }

            if(eventData.dragging)
            {
                return;
            }

            // Double click.
            if(Time.realtimeSinceStartup <= (this.previousClickTime + this.doubleClickTimeout))
            {
                if(this.IsSelected() == false)
                {
                    this.Select();
                }
                this.Edit();
            }
            // Simple click.
            else
            {
                if(this.IsSelected() == true)
                {
                    this.Unselect();
                }
                else
                {
                    this.Select();
                }
            }

            // Recorded for both kinds of click, so a third quick release also counts as a double
            // click. Because the field starts at 0, a click within the timeout after startup also
            // counts as one.
            this.previousClickTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// The Root cannot receive links, and drops that are not from another viewer's output are
        /// ignored.
        /// </summary>
        public void OnDrop(PointerEventData eventData)
        {
            if(this.Node.Type == AINodeType.Root)
            {
                return;
            }

            var nodeOutput = this.GetOutputFromEvent(eventData);

            if(nodeOutput != null)
            {
                nodeOutput.LinkTo(this);
            }
        }

        /// <summary>
        /// Returns null when nothing is being dragged, when the dragged object has no AINodeOutput,
        /// or when the output belongs to this viewer, which stops a node from linking to itself.
        /// </summary>
        private AINodeOutput GetOutputFromEvent(PointerEventData eventData)
        {
            var obj = eventData.pointerDrag;
            if(obj == null)
            {
                return null;
            }

            var nodeOutput = obj.GetComponent<AINodeOutput>();
            if(nodeOutput == null)
            {
                return null;
            }

            if(nodeOutput.ParentNodeViewer == this)
            {
                return null;
            }

            return nodeOutput;
        }

        private void OnDragStart()
        {
            this.SetTooltipVisibility(false);
        }

        /// <summary>
        /// Each drag step passes true to clear the shared visited list, so the previous step's
        /// marks do not block this one.
        /// </summary>
        private void OnDragged(Vector2 worldPosDelta)
        {
            var moveLinkedNodes = true;
            this.MoveBy(worldPosDelta, moveLinkedNodes, true);
        }

        /// <summary>
        /// Recursive calls pass false for the reset, so one visited list covers the whole tree of a
        /// single step. Both the model position and the transform move, keeping them in step
        /// without a full refresh.
        /// </summary>
        private void MoveBy(Vector2 delta, bool moveLinkedNodes = true, bool resetAlreadyMovedNodes = false)
        {
            if(resetAlreadyMovedNodes)
            {
                alreadyMovedNodes.Clear();
            }

            if(alreadyMovedNodes.Contains(this))
            {
                return;
            }

            // A zero-length step changes nothing and returns before the node is marked as visited.
            if(delta.sqrMagnitude <= Mathf.Epsilon)
            {
                return;
            }

            this.Node.Position = this.Node.Position + delta;

            var rt = this.RectTfm;
            rt.localPosition = rt.localPosition + delta.ToXYVector3();
            // Puts the drag handle back at the node's origin, since the node itself now carries
            // the offset.
            this.dragController.RectTfm.localPosition = Vector3.zero;

            alreadyMovedNodes.Add(this);

            if(moveLinkedNodes)
            {
                for(int i = 0; i < this.Outputs.Count; i++)
                {
                    var output = this.Outputs[i];
                    var linkedNodeViewer = output.LinkedNodeViewer;
                    if(linkedNodeViewer != null)
                    {
                        linkedNodeViewer.MoveBy(delta, true);
                    }
                }
            }
        }

        /// <summary>
        /// Saves once per drag rather than on every step; the tooltip returns only for a selected
        /// node.
        /// </summary>
        private void OnDragEnd()
        {
            this.aiViewer.SaveAI();
            if(this.IsSelected())
            {
                this.SetTooltipVisibility(true);
            }
        }

        /// <summary>
        /// The Root can never be selected. The AIViewer records the selection, then the animator
        /// flag and tooltip follow.
        /// </summary>
        public void Select()
        {
            if(this.IsSelected())
            {
                return;
            }

            if(this.Node.Type == AINodeType.Root)
            {
                return;
            }

            this.aiViewer.SelectNodeViewer(this);

            if(this.selectAnim.isInitialized)
            {
                this.selectAnim.SetBool("IsSelected", true);
            }

            this.SetTooltipVisibility(true);
        }

        public void Unselect()
        {
            if(!this.IsSelected())
            {
                return;
            }

            this.aiViewer.UnselectNodeViewer(this);

            if(this.selectAnim.isInitialized)
            {
                this.selectAnim.SetBool("IsSelected", false);
            }

            this.SetTooltipVisibility(false);
        }

        /// <summary>
        /// Selection is a single reference in the AIViewer, so selecting one viewer deselects every
        /// other as far as this check is concerned.
        /// </summary>
        public bool IsSelected()
        {
            return this.aiViewer.SelectedNodeViewer == this;
        }

        public void SetSelectability(bool selectability)
        {
            this.selectability = selectability;
        }

        public void SetDraggability(bool draggability)
        {
            this.dragController.enabled = draggability;
        }

        /// <summary>
        /// Hover changes the tooltip only on unselected nodes, so a selected node keeps its tooltip
        /// shown.
        /// </summary>
        public void SetTooltipVisibilityFromMouseOver(bool visibility)
        {
            if(this.IsSelected() == false)
            {
                this.SetTooltipVisibility(visibility);
            }
        }

        /// <summary>
        /// The text is refreshed from the node only when showing. The container stays hidden when
        /// the node's text is empty.
        /// </summary>
        public void SetTooltipVisibility(bool visibility)
        {
            if(visibility == true)
            {
                this.tooltipLabel.text = this.Node.ToString();
            }
            this.tooltipContainer.SetVisibility(visibility && this.tooltipLabel.text.IsNullOrEmpty() == false);
        }

        /// <summary>
        /// Flips the tooltip's current shown state; this is what a read-only tap on mobile does.
        /// </summary>
        public void ToggleTooltipVisibility()
        {
            this.SetTooltipVisibility(!this.tooltipContainer.IsShown());
        }
    }
}
