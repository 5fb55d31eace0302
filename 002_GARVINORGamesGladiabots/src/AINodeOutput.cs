/*
 * Draws one outgoing link slot of a node viewer, in one of two modes chosen in Init by whether a
 * linked viewer is passed. A free slot shows its icon and an active drag zone. A linked slot shows
 * a line stretched and rotated toward the linked node's input slot, plus a delete button when the
 * AI is editable. Update redraws the line only when either end has moved since the last draw.
 * Dragging a free slot previews the line under the pointer, and releasing it asks the AIViewer to
 * add a node for the parent node. Every editing entry point returns early on a read-only AIViewer.
 */
using GARVINOR.Plugins.UI;
using GARVINOR.Plugins.Vector;

using UnityEngine;
using UnityEngine.EventSystems;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeOutput
        : AdvancedUIMonoBehaviour
        , IDragHandler
        , IBeginDragHandler
        , IEndDragHandler
    {
        public AINodeViewer ParentNodeViewer { get; private set; }
        public AINodeViewer LinkedNodeViewer { get; private set; }
        public bool IsDraggingLink { get; private set; }

        [SerializeField] private RectTransform linkRT;
        [SerializeField] private RectTransform linkDeleteIconRT;
        [SerializeField] private RectTransform iconRT;
        [SerializeField] private GameObject dragZone;

        public RectTransform IconRT { get { return this.iconRT; } }

        private RectTransform parentCanvasRectTfm;
        private AIViewer aiViewer;

        /// <summary>
        /// Line ends from the last redraw, which UpdateLinkVector compares against to skip
        /// per-frame work when neither node has moved.
        /// </summary>
        private Vector3 previousLinkStartPosition;
        private Vector3 previousLinkEndPosition;

        public void Init(AIViewer aiViewer, AINodeViewer parentNodeViewer, AINodeViewer linkedNodeViewer = null)
        {
            this.aiViewer = aiViewer;
            this.ParentNodeViewer = parentNodeViewer;
            this.LinkedNodeViewer = linkedNodeViewer;
            this.IsDraggingLink = false;

            // Its scale, together with the nodes container scale, turns world distances into the
            // line's local length in UpdateLinkPosition.
            this.parentCanvasRectTfm = (UIManager.Instance as AdvancedUIMonoBehaviour).RectTfm;

            this.iconRT.SetVisibility((linkedNodeViewer == null));
            this.linkRT.SetVisibility((linkedNodeViewer != null));
            this.SetDeleteButtonVisibility(linkedNodeViewer != null && this.aiViewer.ReadOnly == false);

            // Forced so that the line is drawn even when the cached end positions left from an
            // earlier Init happen to equal the current ones.
            this.UpdateLinkVector(true);
            // Only a free slot starts drags; a linked slot is changed through its delete button
            // instead.
            this.SetDraggability(linkedNodeViewer == null);
        }

        public void SetDeleteButtonVisibility(bool visibility)
        {
            this.linkDeleteIconRT.SetVisibility(visibility);
        }

        public void LinkTo(AINodeViewer nodeViewer)
        {
            if(this.aiViewer.ReadOnly)
            {
                return;
            }

            this.ParentNodeViewer.LinkTo(nodeViewer);
        }

        public void OnDeleteButtonClick()
        {
            if(this.aiViewer.ReadOnly)
            {
                return;
            }

            this.DeleteLink();
        }

        private void DeleteLink()
        {
            if(this.aiViewer.ReadOnly)
            {
                Debug.LogWarning("AINodeOutput.DeleteLink: READ ONLY!");
                return;
            }

            if(this.LinkedNodeViewer == null)
            {
                Debug.LogWarning("AINodeOutput.DeleteLink: NO LINKED NODE!");
                return;
            }

            // The parent viewer removes the ID from its node, rebuilds all of its outputs through
            // UpdateLinks and saves, so this output is recycled as part of the call.
            this.ParentNodeViewer.Unlink(this.LinkedNodeViewer.Node.ID);
        }

        /// <summary>
        /// Only a linked slot that is not being dragged is redrawn, and only when an end moved or
        /// forceUpdate is set; it also makes sure the line is shown and the icon hidden.
        /// </summary>
        private void UpdateLinkVector(bool forceUpdate = false)
        {
            if(this.LinkedNodeViewer != null && this.IsDraggingLink == false)
            {
                var linkStartPosition = this.linkRT.position;
                var linkEndPosition = this.LinkedNodeViewer.GetInputPosition();

                if(forceUpdate == false && linkStartPosition == this.previousLinkStartPosition && linkEndPosition == this.previousLinkEndPosition)
                {
                    return;
                }

                this.UpdateLinkPosition(linkEndPosition);

                this.linkRT.Show();
                this.iconRT.Hide();

                this.previousLinkStartPosition = linkStartPosition;
                this.previousLinkEndPosition = linkEndPosition;
            }
        }

        /// <summary>
        /// The length is the planar distance divided by both scales, e.g. 200 world units with
        /// container scale 2 and canvas scale 0.5 gives 200 / 2 / 0.5 = 200. The angle is the
        /// unsigned 0–180 angle between up and the reversed direction, signed by direction.x: an
        /// end straight below gives 0, an end straight to the right gives +90 about z.
        /// </summary>
        public void UpdateLinkPosition(Vector3 endPosition)
        {
            var linkStartPosition = this.linkRT.position;
            var direction = endPosition - linkStartPosition;
            var distance = (direction.ToXYVector2().magnitude / aiViewer.NodesContainer.localScale.x / this.parentCanvasRectTfm.localScale.x);

            this.linkRT.sizeDelta = new Vector2(this.linkRT.sizeDelta.x, distance);
            this.linkRT.eulerAngles = Mathf.Sign(direction.x) * (Vector3.Angle(Vector3.up, -direction)) * Vector3.forward;
            // Undoes the rotation inherited from the line so that the delete icon stays upright.
            this.linkDeleteIconRT.rotation = Quaternion.identity;
        }

        public void OnBeginDrag(PointerEventData data)
        {
            if(this.aiViewer.ReadOnly)
            {
                return;
            }

            if(this.LinkedNodeViewer != null)
            {
                return;
            }

            this.linkRT.Show();
            this.IsDraggingLink = true;
        }

        public void OnDrag(PointerEventData data)
        {
            if(this.aiViewer.ReadOnly)
            {
                return;
            }

            if(this.LinkedNodeViewer != null)
            {
                return;
            }

            Vector3 worldPoint;

            // Projects the pointer onto the nodes container plane; if the projection fails, the
            // line keeps its last shape for this event.
            if(RectTransformUtility.ScreenPointToWorldPointInRectangle(aiViewer.NodesContainer, data.position, data.pressEventCamera, out worldPoint))
            {
                this.UpdateLinkPosition(worldPoint);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if(this.aiViewer.ReadOnly)
            {
                return;
            }

            if(this.LinkedNodeViewer != null)
            {
                return;
            }

            // The new node is placed from the release point's screen position and given this
            // slot's parent node.
            aiViewer.AddNode(eventData.position, this.ParentNodeViewer.Node);

            this.IsDraggingLink = false;
            this.linkRT.Hide();
        }

        /// <summary>
        /// Per-frame check; UpdateLinkVector's cache keeps this cheap while nothing moves.
        /// </summary>
        void Update()
        {
            this.UpdateLinkVector();
        }

        public void SetDraggability(bool draggable)
        {
            this.dragZone.SetActive(draggable);
        }
    }
}
