/*
 * Lets the user pan a RectTransform by dragging it and scale it with the mouse wheel or a
 * two-finger pinch. The drag callbacks only mark when a drag begins and ends. The movement itself
 * is computed in LateUpdate by CheckDrag, which projects the current mouse position onto
 * raycastCollider's plane every frame. LateUpdate then picks desktop or touch zoom: in the editor
 * by simulateTouchControlsInEditor, elsewhere by whether the platform is mobile. Zooming scales
 * dragTargetRectTfm uniformly and scales its local position by the same factor. OnDragStart,
 * OnDragged and OnDragEnd report drag progress to listeners.
 */
using GARVINOR.Plugins.Vector;
using HeavyDutyInspector;
using UnityEngine.EventSystems;

namespace GARVINOR.Plugins.UI
{
    using UnityEngine;
    /// <summary>
    /// a component that allows UI drag and zoom based on user's input
    /// </summary>
    public class GUIController : AdvancedUIMonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// zoom control by mouse wheel axis
        /// </summary>
        [SerializeField, HideConditional("canZoom", true)]
        protected string mouseWheelAxisName = "Mouse ScrollWheel";

        /// <summary>
        /// the local scale change per unit of mouse wheel axis
        /// </summary>
        [SerializeField, HideConditional("canZoom", true)]
        protected float mouseWheelZoomSpeed = 0;

        /// <summary>
        /// the minimum change in distance between two touches before zooming starts
        /// </summary>
        [SerializeField, HideConditional("canZoom", true)]
        protected float pinchZoomMinScreenDistDelta = 10f;

        /// <summary>
        /// Becomes true once a pinch has moved past pinchZoomMinScreenDistDelta, and is cleared
        /// whenever the touch count is not two.
        /// </summary>
        private bool isZooming = false;

        /// <summary>
        /// Marks that the current two-finger touch has already recorded its starting distance.
        /// </summary>
        private bool previousDoubleTouch = false;
        /// <summary>
        /// Pixel distance between the fingers when the pinch began; it is used only for the
        /// threshold test.
        /// </summary>
        private float doubleTouchStartScreenDist = 0;
        /// <summary>
        /// This distance and zoomStartLocalScale are captured when zooming starts. Each frame's
        /// scale is then computed relative to that moment, not to the previous frame, so rounding
        /// does not accumulate.
        /// </summary>
        private float zoomStartScreenDist = 0;
        private float zoomStartLocalScale = 0;


        /// <summary>
        /// the <see cref="RectTransform"/> that has an image/text component permitted to listen to drag
        /// </summary>
        [SerializeField, HideConditional("canDrag",true)] protected RectTransform raycastCollider = null;
        /// <summary>
        /// the <see cref="RectTransform"/> to move when being dragged
        /// </summary>
        [SerializeField] protected RectTransform dragTargetRectTfm = null;
        /// <summary>
        /// lower clamped localScale
        /// </summary>
        [SerializeField, HideConditional("canZoom", true)] protected float zoomMinLocalScale = 1;
        /// <summary>
        /// upper clamped localScale
        /// </summary>
        [SerializeField, HideConditional("canZoom", true)] protected float zoomMaxLocalScale = 1;
        /// <summary>
        /// allow using touch controls inside the editor
        /// </summary>
        [SerializeField] protected bool simulateTouchControlsInEditor = false;
        
        /// <summary>
        /// Despite its name, this holds the world point on raycastCollider's plane where the press
        /// began. The drag threshold is therefore measured in world units.
        /// </summary>
        private Vector3 singleTouchStartScreenPos;
        private bool isDragging = false;
        /// <summary>
        /// Offset from the target's position to the grab point. It is kept so the target moves with
        /// the pointer without snapping its pivot onto it.
        /// </summary>
        private Vector3 dragOffset;
        /// <summary>
        /// True from a valid OnBeginDrag until OnEndDrag; CheckDrag does nothing outside that span.
        /// </summary>
        private bool isDragEventRunning = false;
        /// <summary>
        /// The press camera is reused every frame because CheckDrag reads the pointer from Input,
        /// not from event data.
        /// </summary>
        private Camera dragEventCamera = null;

        /// <summary>
        /// if true, drag control is enabled
        /// </summary>
        [SerializeField] protected bool canDrag = true;
        /// <summary>
        /// if false, only the drag events are raised and the target is not moved
        /// </summary>
        [SerializeField, HideConditional("canDrag",true)] protected bool moveDragTarget = true;
        /// <summary>
        /// types of <see cref="PointerEventData.InputButton"/>
        /// </summary>
        [SerializeField, HideConditional("canDrag",true)] protected PointerEventData.InputButton[] validDragButtons = new PointerEventData.InputButton[1];
        /// <summary>
        /// the minimum distance before dragging starts
        /// </summary>
        [SerializeField, HideConditional("canDrag",true)] protected float dragMinScreenPosDelta = 10f;
        
        /// <summary>
        /// if false, zoom control is disabled
        /// </summary>
        [SerializeField] protected bool canZoom = true;
        
        /// <summary>
        /// disable all controls if false
        /// </summary>
        [SerializeField] protected bool isActive = true;

        public delegate void OnDragStartDlg();
        /// <summary>
        /// delta is the world-space XY step of the target for that frame.
        /// </summary>
        public delegate void OnDraggedDlg(Vector2 delta);
        public delegate void OnDragEndDlg();

        /// <summary>
        /// OnDragStart fires once the distance threshold is crossed. OnDragEnd fires when the drag
        /// ends or a second finger appears, and only if OnDragStart fired.
        /// </summary>
        public event OnDragStartDlg OnDragStart;
        public event OnDraggedDlg OnDragged;
        public event OnDragEndDlg OnDragEnd;

        private void CheckDesktopInputs()
        {
            if (CanZoom())
            {
                float axis = Input.GetAxis(mouseWheelAxisName);
                if (axis != 0)
                {
                    // The change is additive: with speed 0.5 and a wheel reading of 0.1, scale 1
                    // becomes 1.05 before clamping. The x component is taken as the current
                    // uniform scale.
                    float clampedLocalScale = Mathf.Clamp(dragTargetRectTfm.localScale.x + (axis * mouseWheelZoomSpeed),
                        zoomMinLocalScale, zoomMaxLocalScale);
                    SetLocalScale(clampedLocalScale);
                }
            }
        }
        
        private Vector2 GetTouchScreenPosition(int touchIndex)
        {
            Vector2 touchScreenPos = Vector2.zero;
            touchScreenPos = Input.GetTouch(touchIndex).position;
            return touchScreenPos;
        }

        /// <summary>
        /// Callers must make sure at least two touches exist.
        /// </summary>
        private float GetDoubleTouchScreenDistance()
        {
            Vector2 touch1ScreenPos = GetTouchScreenPosition(0);
            Vector2 touch2ScreenPos = GetTouchScreenPosition(1);
            float screenDistance = Vector2.Distance(touch1ScreenPos, touch2ScreenPos);
            return screenDistance;
        }

        private void CheckTouchInputs()
        {
            // Only exactly two touches count as a pinch; three or more fingers reset the pinch
            // state the same way a single finger does.
            bool isDoubleTouch = Input.touchCount == 2;
            if (isDoubleTouch)
            {
                // A second finger ends any drag in progress, but isDragEventRunning stays set, so
                // CheckDrag can start a new drag once its threshold test passes again.
                StopDragging();
                
                // The first two-finger frame only records the start distance; zooming can begin
                // from the next frame.
                if (!previousDoubleTouch)
                {
                    doubleTouchStartScreenDist = GetDoubleTouchScreenDistance();
                    previousDoubleTouch = true;
                    isZooming = false;
                }
                else if (CanZoom())
                {
                    float currentScreenDist = GetDoubleTouchScreenDistance();

                    //Wait till the difference in start and current distances is large enough
                    if (!isZooming)
                    {
                        // Example: with a start distance of 200 px and a threshold of 10, zooming
                        // begins once the fingers are at most 190 px or at least 210 px apart.
                        if (Mathf.Abs(currentScreenDist - doubleTouchStartScreenDist) >= pinchZoomMinScreenDistDelta)
                        {
                            isZooming = true;
                            zoomStartScreenDist = currentScreenDist;
                            zoomStartLocalScale = dragTargetRectTfm.localScale.x;
                        }
                    }
                    else
                    {
                        // Scale follows the ratio of finger distances since zoom start. Starting
                        // at scale 1 and 210 px, fingers at 315 px give 1.5 before clamping.
                        float clampedLocalScale = Mathf.Clamp(zoomStartLocalScale * (currentScreenDist / zoomStartScreenDist),
                            zoomMinLocalScale, zoomMaxLocalScale);
                        SetLocalScale(clampedLocalScale);
                    }
                }

            }
            else
            {
                isZooming = false;
                previousDoubleTouch = false;
            }
        }
        
        private void Reset()
        {
            // Unity calls Reset in the editor when the component is added or reset, which defaults
            // the target to this object's RectTransform.
            dragTargetRectTfm = GetComponent<RectTransform>();
        }

        protected override void Awake()
        {
            base.Awake();
            
            // The same default is applied at runtime when nothing was assigned.
            if (dragTargetRectTfm == null)
            {
                dragTargetRectTfm = RectTfm;
            }
        }

        /// <summary>
        /// Both desktop and touch zoom go through this check, so subclasses can add conditions by
        /// overriding it.
        /// </summary>
        protected virtual bool CanZoom()
        {
            return canZoom;
        }

        private bool IsValidButton(PointerEventData eventData)
        {
            // With the default one-element array, whose entry is Left, only left-button drags
            // pass. An empty array blocks every drag.
            for (int i = 0; i < validDragButtons.Length; i++)
            {
                if (eventData.button == validDragButtons[i])
                {
                    return true;
                }
            }
            return false;
        }
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!isActive) return;
            if (!canDrag) return;

            if (!IsValidButton(eventData)) return;
            
            dragEventCamera = eventData.pressEventCamera;
            Vector3 screenPosWorld;
            // The start point is only updated when the projection hits the collider's plane;
            // otherwise the previous start point stays.
            Vector2 pointerScreenPos = Input.mousePosition.ToXYVector2();
            bool hit = RectTransformUtility.ScreenPointToWorldPointInRectangle(raycastCollider, pointerScreenPos,
                dragEventCamera, out screenPosWorld);
            if (hit)
            {
                singleTouchStartScreenPos = screenPosWorld;
            }

            // Beginning a drag event does not start dragging yet; isDragging waits for CheckDrag's
            // distance threshold.
            isDragging = false;
            isDragEventRunning = true;
        }

        /// <summary>
        /// Movement is polled in CheckDrag instead. Implementing IDragHandler is still what lets
        /// the event system send begin and end drag events to this object.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            
        }

        private void CheckDrag()
        {
            if (!isActive) return;
            if (!canDrag) return;
            if (!isDragEventRunning) return;
            
            Vector3 screenPosWorld;
            Vector2 pointerScreenPos = Input.mousePosition.ToXYVector2();
            bool hit = RectTransformUtility.ScreenPointToWorldPointInRectangle(raycastCollider, pointerScreenPos,
                dragEventCamera, out screenPosWorld);
            if (hit)
            {
                if (!isDragging)
                {
                    // Squared lengths avoid a square root: a threshold of 10 is compared against
                    // 100.
                    float currentScreenPosDelta = Vector3.SqrMagnitude(screenPosWorld - singleTouchStartScreenPos);
                    float minScreenPosDeltaSqrd = dragMinScreenPosDelta * dragMinScreenPosDelta;
                    if (currentScreenPosDelta >= minScreenPosDeltaSqrd)
                    {
                        isDragging = true;
                        // The offset is taken at the point where the threshold is crossed, not at
                        // the press, so the target does not jump by the threshold distance when it
                        // starts moving.
                        dragOffset = screenPosWorld - dragTargetRectTfm.position;
                        if (OnDragStart != null)
                        {
                            OnDragStart();
                        }
                    }
                }
                else
                {
                    Vector3 goalPos = screenPosWorld - dragOffset;
                    // The delta is computed before the move, so listeners get the step even when
                    // moveDragTarget is false.
                    Vector3 posDelta = goalPos - dragTargetRectTfm.position;
                    if (moveDragTarget)
                    {
                        dragTargetRectTfm.position = goalPos;
                    }

                    if (OnDragged != null)
                    {
                        OnDragged(posDelta.ToXYVector2());
                    }
                }
            }
        }

        /// <summary>
        /// Event System For Drag
        /// </summary>
        /// <param name="eventData"></param>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!isActive) return;
            if (!canDrag) return;
            
            if (!IsValidButton(eventData)) return;
            
            // The same button filter applies here, so only an end with a valid button clears the
            // running drag.
            StopDragging();
            isDragEventRunning = false;
        }

        private void StopDragging()
        {
            // A press that never crossed the threshold ends silently, with no OnDragEnd.
            if (!isDragging) return;
            
            if (OnDragEnd != null)
            {
                OnDragEnd();
            }
            isDragging = false;
        }

        public void SetActive(bool active)
        {
            // Clearing isActive stops polling and the drag callbacks, but does not end a drag in
            // progress or clear isDragEventRunning.
            isActive = active;
        }
        
        private void LateUpdate()
        {
            if (!isActive) return;
            
            CheckDrag();

            // Drag polling runs before the zoom checks. In the editor touch input is used only
            // with simulateTouchControlsInEditor; outside it, mobile platforms use touch and all
            // others the mouse wheel.
            if (Application.isEditor ? !simulateTouchControlsInEditor : !Application.isMobilePlatform)
            {
                CheckDesktopInputs();
            }
            else
            {
                CheckTouchInputs();
            }
        }

        private void SetLocalScale(float localScale)
        {
            float deltaMul = localScale / dragTargetRectTfm.localScale.x;
            dragTargetRectTfm.localScale = localScale * Vector3.one;
            // Scaling localPosition by the same ratio keeps the content point at the parent's
            // origin fixed. Going from scale 1 to 2 with localPosition (50, 0) gives (100, 0).
            dragTargetRectTfm.localPosition = dragTargetRectTfm.localPosition * deltaMul;
        }
    }
}
