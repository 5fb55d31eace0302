/*
 * Shows an AI's node graph as pooled node-viewer objects inside a container whose scale and
 * position give zoom and pan. LoadAI stores the AI and flags, rebuilds the viewers through
 * UpdateFromAI and can fit the graph to the viewport. Node edits change the AI first, then rebuild
 * all viewers from scratch. At most one non-root viewer is selected at a time, and each change
 * raises OnSelectedNodeViewerChanged. With maintainFitToViewport set, Update refits whenever the
 * rect changes.
 */
using System.Collections.Generic;
using GARVINOR.Plugins.Pooling;
using GARVINOR.Plugins.UI;
using GARVINOR.Plugins.Vector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GARVINOR.Games.Gladiabots
{
	public class AIViewer : AdvancedUIMonoBehaviour, IPointerClickHandler
	{
		#region Delegates & Events
		public delegate void SelectedNodeViewerChangedHandler(AINodeViewer selectedNodeViewer);

		public event SelectedNodeViewerChangedHandler OnSelectedNodeViewerChanged;
		#endregion

		#region Fields
		[SerializeField]
		private float zoomSpeed;
		[SerializeField]
		private float scaleFactor = 1;
		[SerializeField]
		private GameObject nodeViewerPfb;
		[SerializeField]
		private RectTransform nodesContainer;

		[SerializeField]
		private bool inGameViewer;

		[SerializeField]
		private Vector2 aiSizeOffset;
		[SerializeField]
		private Vector2 aiViewerMargin;
		[SerializeField]
		private float maxZoomFactor;

		[SerializeField]
		private bool maintainFitToViewport;
		/// <summary>
		/// Rect at the last fit; it starts as the default rect, so the first Update with a real
		/// size triggers a fit.
		/// </summary>
		private Rect previousRect;

		[SerializeField]
		private Vector3 emptyAIPositionOffset;

		private List<AINodeViewer> nodeViewers = new List<AINodeViewer>();
		/// <summary>
		/// Filled and cleared together with nodeViewers; a duplicate node ID makes Add throw.
		/// </summary>
		private Dictionary<int, AINodeViewer> nodeViewersByID = new Dictionary<int, AINodeViewer>();
		#endregion

		#region Properties
		public RectTransform NodesContainer {  get { return nodesContainer; } }

		public bool ReadOnly { get; private set; }
		public bool DisplayNodeNames { get; private set; }

		public AI AI { get; private set; }

		public AINodeViewer SelectedNodeViewer { get; private set; }
		#endregion

		#region Methods
		public void LoadAI(AI ai, bool readOnly = false, bool displayNodeNames = true, bool fillViewport = true)
		{
			AI = ai;
			ReadOnly = readOnly;
			DisplayNodeNames = displayNodeNames;

			UpdateFromAI();

			if (fillViewport)
				FitToViewport();
		}

		public AINodeViewer GetNodeViewer(int nodeID)
		{
			if (nodeViewersByID.ContainsKey(nodeID))
				return nodeViewersByID[nodeID];
			
			Debug.LogError("Unable to get #" + nodeID + " node viewer!");
			return null;
		}

		/// <summary>
		/// Root nodes are never selectable; the old selection is unselected before the new one is
		/// stored, and the event fires only on a real change.
		/// </summary>
		public void SelectNodeViewer(AINodeViewer nodeViewer)
		{
			if (SelectedNodeViewer == nodeViewer)
				return;
			
			if (nodeViewer.Node.Type == AINodeType.Root)
				return;

			AssertNoNodeViewerIsSelected();

			SelectedNodeViewer = nodeViewer;

			if (OnSelectedNodeViewerChanged != null)
				OnSelectedNodeViewerChanged(SelectedNodeViewer);
		}

		/// <summary>
		/// The argument is not compared with the current selection; whatever is selected is
		/// cleared.
		/// </summary>
		public void UnselectNodeViewer(AINodeViewer nodeViewer)
		{
			if (SelectedNodeViewer == null)
				return;
			
			SelectedNodeViewer = null;
		
			if (OnSelectedNodeViewerChanged != null)
				OnSelectedNodeViewerChanged(SelectedNodeViewer);
		}

		public void AssertNoNodeViewerIsSelected()
		{
			if (SelectedNodeViewer != null)
				SelectedNodeViewer.Unselect();
		}
		
		/// <summary>
		/// Scales and centers the container so the nodes' bounding box fits the rect. Example:
		/// nodes spanning 400 by 200, aiSizeOffset (100, 100), rect 1000 by 500, zero margin:
		/// horizontal ratio 500/1000 = 0.5, vertical 300/500 = 0.6; the larger wins, its inverse
		/// 1.67 is capped by maxZoomFactor, then multiplied by scaleFactor.
		/// </summary>
		private void FitToViewport()
		{
			if (AI == null)
				return;
			
			float minX = float.PositiveInfinity;
			float maxX = float.NegativeInfinity;
			float minY = float.PositiveInfinity;
			float maxY = float.NegativeInfinity;

			for (int i = 0; i < AI.Nodes.Count; i++)
			{
				AINode node = AI.Nodes[i];
				if (node.Position.x < minX)
					minX = node.Position.x;
				if (node.Position.x > maxX)
					maxX = node.Position.x;
				if (node.Position.y < minY)
					minY = node.Position.y;
				if (node.Position.y > maxY)
					maxY = node.Position.y;
			}

			float width = maxX - minX;
			float height = maxY - minY;
			float hZoomFactor = (width + aiSizeOffset.x) / (RectTfm.rect.width - aiViewerMargin.x);
			float vZoomFactor = (height + aiSizeOffset.y)/ (RectTfm.rect.height - aiViewerMargin.y);
			float defaultZoomFactor = hZoomFactor > vZoomFactor ? hZoomFactor : vZoomFactor;
			float zoomFactor = Mathf.Min(1 / defaultZoomFactor, maxZoomFactor);

			nodesContainer.localScale = zoomFactor * scaleFactor * Vector3.one;
			// Moves the box center, scaled like the container, onto the parent's origin.
			nodesContainer.localPosition = -new Vector3(minX + width/2, minY + height/2, 0).MultiplyBy(nodesContainer.localScale).ToXYVector2();

			// A single node gives zero width and height, so it gets an extra offset.
			if (AI.Nodes.Count == 1)
				nodesContainer.localPosition += emptyAIPositionOffset;
		}

		public void UnloadAI()
		{
			Clear();

			AI = null;
		}

		/// <summary>
		/// Viewers are unselected before going back to the pool, so no recycled object remains the
		/// selection; the null test also skips destroyed viewers.
		/// </summary>
		private void Clear()
		{
			for (int i = 0; i < nodeViewers.Count; i++)
			{
				AINodeViewer nodeViewer = nodeViewers[i];
				if (nodeViewer != null)
				{
					nodeViewer.Unselect();
					GameObjectPoolManager.Instance.Recycle(nodeViewer.gameObject);
				}
			}

			nodeViewers.Clear();
			nodeViewersByID.Clear();
		}

		public void UpdateFromAI()
		{
			Clear();

			for (int i = 0; i < AI.Nodes.Count; i++)
			{
				AINode node = AI.Nodes[i];
				InstantiateNodeViewer(node);
			}

			// Links are updated in a second pass, once every node has a viewer registered by ID.
			for (int i = 0; i < nodeViewers.Count; i++)
			{
				AINodeViewer nodeViewer = nodeViewers[i];
				nodeViewer.UpdateLinks();
			}
		}

		public void UpdateNodesAppearanceFromStatuses(Dictionary<int, AINodeStatus> nodeStatusesByID)
		{
			for (int i = 0; i < nodeViewers.Count; i++)
			{
				AINodeViewer nodeViewer = nodeViewers[i];
				// Every displayed node ID must be a key, or the indexer throws
				// KeyNotFoundException.
				nodeViewer.UpdateAppearanceFromNodeStatus(nodeStatusesByID[nodeViewer.Node.ID]);
			}
		}

		private AINodeViewer InstantiateNodeViewer(AINode node)
		{
			GameObject nodeViewerGo = GameObjectPoolManager.Instance.Instantiate(nodeViewerPfb, Vector3.zero, Quaternion.identity, nodesContainer, true);
			
			RectTransform nodeViewerRectChart = nodeViewerGo.GetComponent<RectTransform>();
			// Drawn above earlier siblings; scale is reset to one so the viewer takes only the
			// container's zoom.
			nodeViewerRectChart.SetAsLastSibling();
			nodeViewerRectChart.localScale = Vector3.one;
			
			AINodeViewer nodeViewer = nodeViewerGo.GetComponent<AINodeViewer>();
			nodeViewer.Init(this, node);

			nodeViewers.Add(nodeViewer);
			nodeViewersByID.Add(nodeViewer.Node.ID, nodeViewer);

			return nodeViewer;
		}

		public void AddNode(Vector3 screenPoint, AINode parentNode = null)
		{
			Vector3 worldPos;
			// Converts screen to node-local space: the world point on the container is shifted so
			// the screen center is the origin, divided by the canvas scale, then the container's
			// offset and scale are undone. With scale 2, position (100, 0) and shifted point (300,
			// 50), the node lands at (100, 25).
			RectTransformUtility.ScreenPointToWorldPointInRectangle(nodesContainer, screenPoint, null, out worldPos);
			worldPos -= new Vector3(Screen.width/2f, Screen.height/2f, 0);
			worldPos /= nodesContainer.GetParentCanvas().scaleFactor;
			Vector2 localPos = (worldPos - nodesContainer.localPosition).DivideBy(nodesContainer.localScale).ToXYVector2();

			AINode newNode = new AINode(AINodeType.Undefined, localPos);

			if (SelectedNodeViewer != null)
				SelectedNodeViewer.SetTooltipVisibility(false);
			// The node joins the AI only inside the editor panel's callback; without a parent the
			// callback saves nothing itself.
			AINodeEditorPanel.Instance.EditNode(newNode, (nodeCopy) => {
				newNode.Copy(nodeCopy);
				AI.AddNode(newNode);

				if (parentNode != null)
				{
					parentNode.LinkTo(newNode);
					SaveAI();
				}

				UpdateFromAI();
			}, null, true);
		}

		public int DuplicateNode(AINode node, Vector2 duplicatePosition)
		{
			int id = AI.DuplicateNode(node, duplicatePosition);

			UpdateFromAI();

			return id;
		}

		public void DeleteNode(AINodeViewer nodeViewer)
		{
			AI.DeleteNode(nodeViewer.Node);

			UpdateFromAI();
		}

		public void OnEditAIButtonClick()
		{
			if (AI == null)
				return;

			AIEditorScreen aiEditorScreen = UIScreenManager.Instance.GetScreen<AIEditorScreen>();
			aiEditorScreen.Init(AI, GladiabotsGame.Instance.Mission);
		}

		public void ZoomOut()
		{
			Zoom(1/zoomSpeed);
		}

		public void ZoomIn()
		{
			Zoom(zoomSpeed);
		}

		/// <summary>
		/// Scaling position by the same factor keeps the point at the parent's origin fixed:
		/// position (100, 0) zoomed by 1.2 becomes (120, 0). ZoomOut uses the reciprocal, so
		/// zooming in then out restores both.
		/// </summary>
		private void Zoom(float zoomSpeed)
		{
			nodesContainer.localScale *= zoomSpeed;
			nodesContainer.localPosition *= zoomSpeed;
		}

		public void SaveAI()
		{
			if (ReadOnly)
			{
				Debug.LogWarning("AIViewer.SaveAI: READ ONLY!");
				return;
			}
			
			AI.Save();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (ReadOnly)
				return;

			// Only clicks on the viewer's own object, not on a child node and not at the end of a
			// drag, clear the selection.
			if (eventData.pointerEnter == gameObject && !eventData.dragging)
				AssertNoNodeViewerIsSelected();
		}

		private void Update()
		{
			// Auto fit to viewport
			if (maintainFitToViewport && RectTfm.rect != previousRect)
			{
				FitToViewport();
				previousRect = RectTfm.rect;
			}
		}
		#endregion
	}
}
