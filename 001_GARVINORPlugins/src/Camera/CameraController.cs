/*
 * Drives a map camera rig from mouse or touch input in LateUpdate. A left drag or finger drag pans
 * the support transform so the grabbed ground point stays under the pointer. A right drag or
 * two-finger twist rotates it, a vertical right drag or two-finger swipe tilts it, and the wheel
 * or a pinch zooms through the orthographic size or the camera's local z. Each gesture waits until
 * movement passes a pixel or degree threshold, then records its start values and applies changes
 * relative to them. The UIManager check stops gestures from starting over UI.
 */
namespace GARVINOR.Plugins.Camera
{
    using UnityEngine;
    using GARVINOR.Plugins.Vector;
    using GARVINOR.Plugins.UI;
    using GARVINOR.Plugins.Math;
    using HeavyDutyInspector;

    public class CameraController : MonoBehaviour
    {
        //Constants-------------------------------
        [SerializeField] [HideConditional("canRotate", true)] private float rightClickRotateMinScreenPosDelta = 10;
        /// <summary>
        /// Degrees of yaw per pixel of horizontal mouse travel once a right-drag rotation has
        /// started.
        /// </summary>
        [SerializeField] [HideConditional("canRotate", true)] private float rightClickRotateSpeed;
        [SerializeField] [HideConditional("canTilt", true)] private float rightClickTiltMinScreenPosDelta = 10;
        /// <summary>
        /// Degrees of tilt per pixel of vertical mouse travel.
        /// </summary>
        [SerializeField] [HideConditional("canTilt", true)] private float rightClickTiltSpeed;
        [SerializeField] [HideConditional("canZoom", true)] private string mouseWheelAxisName = "Mouse ScrollWheel";
        /// <summary>
        /// Added per unit of wheel axis to the orthographic size or the camera's local z, so its
        /// sign decides which wheel direction zooms in.
        /// </summary>
        [SerializeField] [HideConditional("canZoom", true)] private float mouseWheelZoomSpeed;
        /// <summary>
        /// Pixels the distance between two fingers must change before a pinch counts as a zoom.
        /// </summary>
        [SerializeField] [HideConditional("canZoom", true)] private float pinchZoomMinScreenDistDelta = 10;
        /// <summary>
        /// Degrees the line between two fingers must turn before a twist counts as a rotation.
        /// </summary>
        [SerializeField] [HideConditional("canRotate", true)] private float doubleTouchRotateMinAngleDelta = 10;
        [SerializeField] [HideConditional("canTilt", true)] private float doubleTouchTiltMinScreenDistDelta = 10;
        /// <summary>
        /// Pixels the pointer must travel from its press position before a drag begins, so a short
        /// click stays a click.
        /// </summary>
        [SerializeField] private float dragMinScreenPosDelta = 10;
        //Plugin-specific constants--------------
        [SerializeField] private Camera cam;
        /// <summary>
        /// Pivot that panning moves. Its euler y holds the yaw and its x the tilt, and the camera's
        /// local z under it is the perspective zoom distance.
        /// </summary>
        [SerializeField] private UnityEngine.Transform camSupportTfm;
        /// <summary>
        /// Only this collider is raycast to find the world point under the pointer, so other
        /// colliders never block the ray. A pointer that is not over it gets no world position.
        /// </summary>
        [SerializeField] private Collider raycastCollider;
        [SerializeField] private bool canDrag;
        [SerializeField] private bool canZoom;
        [SerializeField] [HideConditional("canZoom", true)] private float minCamOrthoSize;
        [SerializeField] [HideConditional("canZoom", true)] private float maxCamOrthoSize;
        [SerializeField] [HideConditional("canZoom", true)] private float perspectiveCamZoomSpeed;
        /// <summary>
        /// Bounds on the camera's local z under camSupportTfm, not on a straight-line distance.
        /// </summary>
        [SerializeField] [HideConditional("canZoom", true)] private float minCamDist;
        [SerializeField] [HideConditional("canZoom", true)] private float maxCamDist;
        [SerializeField] private bool canRotate;
        [SerializeField] private bool canTilt;
        [SerializeField] [HideConditional("canTilt", true)] private float tiltSpeed = 1;
        /// <summary>
        /// Bounds for the support's x angle, applied after the angle goes through
        /// Minus180Plus180Angle.
        /// </summary>
        [SerializeField] [HideConditional("canTilt", true)] private float minTilt;
        [SerializeField] [HideConditional("canTilt", true)] private float maxTilt;
        [SerializeField] private bool disableControlsWhenOverUIElement = true;
        [SerializeField] private bool debug;
        //Variables--------------------------
        private UnityEngine.Transform camTfm;
        /// <summary>
        /// Screen position from the last processed frame, used to skip drag, rotate and tilt work
        /// when the pointer has not moved. The touch path updates it only while dragging.
        /// </summary>
        private Vector3 previousMouseScreenPos;
        /// <summary>
        /// World point grabbed when the drag started. Panning moves the support by how far the
        /// point under the pointer has drifted from it.
        /// </summary>
        private Vector3 dragStartMouseWorldPos;
        private float rotateStartScreenAngle;
        private Vector3 rotateStartCamSupportRotation;
        private float zoomStartScreenDist;
        private float zoomStartCamOrthoSize;
        private float zoomStartCamDist;
        private Vector3 tiltStartCamSupportRotation;
        private Vector2 tiltStartAvgScreenPos;
        /// <summary>
        /// Set by CancelLeftClick and cleared at the end of the next LateUpdate pass.
        /// </summary>
        private bool ignoreLeftClickThisFrame;
        private bool leftClick;
        private bool rightClick;
        private Vector3 leftClickStartScreenPos;
        private Vector3 rightClickStartScreenPos;
        private Vector3 rightClickRotateStartMouseScreenPos;
        private Vector3 rightClickTiltStartMouseScreenPos;
        private Vector3 singleTouchStartScreenPos;
        /// <summary>
        /// False while a two-finger gesture runs and until the next single-finger release, which is
        /// then swallowed instead of raising OnMouseUpWithoutDrag.
        /// </summary>
        private bool doubleTouchReleased = true; // just released when starting this new frame
        private bool previousDoubleTouch; //on previous frame
        private float doubleTouchStartScreenDist;
        private float doubleTouchStartScreenAngle;
        private Vector2 doubleTouchStartAvgScreenPos;
        /// <summary>
        /// Touch count from the last frame, compared to re-anchor a drag when a finger lands or
        /// lifts.
        /// </summary>
        private int previousTouchCount;

        public delegate void OnMouseUpWithoutDragHandler();
        /// <summary>
        /// Raised when the left button or a finger is released with no drag having started.
        /// </summary>
        public event OnMouseUpWithoutDragHandler OnMouseUpWithoutDrag;
        
        public static CameraController Instance { get; private set; }

        /// <summary>
        /// Copied from IsDragging before this frame's input is read, so on the frame a drag is
        /// released this still reports true while IsDragging has gone false.
        /// </summary>
        public bool WasDraggingOnPreviousFrame { get; private set; }
        public bool IsDragging { get; private set; }
        public bool IsRotating { get; private set; }
        public bool IsZooming { get; private set; }
        public bool IsTilting { get; private set; }

        public CameraController()
        {
            Instance = this;
        }

        private void Awake()
        {
            camTfm = cam.transform;
        }

        /// <summary>
        /// Prefers the first touch whenever touches exist, even on desktop; the touch's Vector2 is
        /// widened to a Vector3 with z 0.
        /// </summary>
        private Vector3 GetMainInputScreenPosition()
        {
            if (Input.touchCount >= 1)
            {
                return Input.GetTouch(0).position.ToXYVector3(); // when the mouse is outside of the game screen bounds, input.mousePosition doesnt behave properly so we use GetTouch instead
            }
            else
            {
                return Input.mousePosition;
            }
        }

        /// <summary>
        /// When the ray misses raycastCollider, worldPos stays at zero and an error is logged;
        /// callers then skip that step.
        /// </summary>
        public bool GetMouseWorldPosition(out Vector3 worldPos)
        {
            worldPos = Vector3.zero;
            Vector3 inputScreenPos = GetMainInputScreenPosition();
            Ray ray = cam.ScreenPointToRay(inputScreenPos);
            RaycastHit hit;
            bool raycastSuccess = raycastCollider.Raycast(ray, out hit, float.MaxValue);
            if (raycastSuccess)
            {
                worldPos = hit.point;
                return true;
            }
            else
            {
                Debug.LogError("Unable to get mouse world position!");
                return false;
            }
        }

        private void LateUpdate()
        {
            WasDraggingOnPreviousFrame = IsDragging;            
            // Only one input path runs per frame: mobile builds read touches, and every other
            // platform reads the mouse.
            if (Application.isMobilePlatform)
            {
                CheckTouchInputs();
            }
            else // Consider every other platform desktop
            {
                CheckDesktopInputs();                
            }
            if (ignoreLeftClickThisFrame)
            {
                ignoreLeftClickThisFrame = false;
            }
        }

        private void CheckDesktopInputs()
        {
            // Checked once per frame. Over UI, presses and gesture starts are ignored, but
            // releases still go through so running gestures can end.
            bool mouseExactlyOverUIElementThisFrame = disableControlsWhenOverUIElement && UIManager.Instance.IsPointerOverUIElement();
            Vector3 inputScreenPosition =  GetMainInputScreenPosition();

            //Left/right-clicks
            if (Input.GetMouseButtonDown(0) && !mouseExactlyOverUIElementThisFrame)
            {
                leftClick = true;
                leftClickStartScreenPos = inputScreenPosition;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // A release is handled even over UI, so a drag that ends on a button still stops.
                leftClick = false;
                if (!IsDragging && !ignoreLeftClickThisFrame)
                {
                    // A press and release with no drag in between raises the event; a drag, or a
                    // UI action that called CancelLeftClick this frame, suppresses it.
                    TriggerOnMouseUpWithoutDrag();                    
                }
                IsDragging = false;
            }
            if (Input.GetMouseButtonDown(1) && !mouseExactlyOverUIElementThisFrame)
            {
                rightClick = true;
                rightClickStartScreenPos = inputScreenPosition; 
            }
            else if (Input.GetMouseButtonUp(1))
            {
                // Releasing the right button ends rotation and tilt together.
                rightClick = false;
                IsRotating = false;
                IsTilting = false;
            }

            // A drag only starts or updates while no right-drag gesture is active, and rotate and
            // tilt below only run while no drag is active, so the two never mix.
            if (!IsTilting && !IsRotating && canDrag && leftClick) //priority to drag over rotate and tilt (so you don't activate cam rotation/tilt while dragging)
            {
                if (!IsDragging)
                {
                    Vector3 worldPos;
                    // With dragMinScreenPosDelta 10, moving 6 px from the press leaves it a click.
                    // At 10 px the ground point under the pointer is recorded and dragging starts.
                    if (Vector3Tools.CompareDistance(leftClickStartScreenPos, inputScreenPosition, dragMinScreenPosDelta) >= 0
                        && !mouseExactlyOverUIElementThisFrame
                        && GetMouseWorldPosition(out worldPos))
                    {
                        if (debug) { Debug.Log("Drag start"); }
                        dragStartMouseWorldPos = worldPos;
                        IsDragging = true;
                    }
                }
                else
                {
                    Vector3 worldPos;
                    if (inputScreenPosition != previousMouseScreenPos)
                    {
                        if (GetMouseWorldPosition(out worldPos))
                        {
                            // Say the grabbed point is (5,0,5) and the pointer is now over
                            // (6,0,5). Moving the support by (-1,0,0) puts (5,0,5) back under the
                            // pointer, so each frame corrects only the drift since the last move.
                            Vector3 moveAmount = worldPos - dragStartMouseWorldPos;
                            camSupportTfm.position -= moveAmount;
                        }                    
                    }
                }
            }

            if (!IsDragging)
            {
                if (canRotate && rightClick)
                {
                    if (!IsRotating) // grabbed tilting
                    {
                        // Rotation starts when horizontal travel from the press reaches the
                        // threshold. Its baseline is the position at that moment, so the view does
                        // not jump by the threshold distance.
                        if (Mathf.Abs(inputScreenPosition.x - rightClickStartScreenPos.x) >= rightClickRotateMinScreenPosDelta // rotate
                            && !mouseExactlyOverUIElementThisFrame)
                        {
                            if (debug) { Debug.Log("Rotate start"); }
                            rightClickRotateStartMouseScreenPos = inputScreenPosition;
                            rotateStartCamSupportRotation = camSupportTfm.eulerAngles;
                            IsRotating = true;
                        }
                    }
                    else
                    {
                        if (inputScreenPosition != previousMouseScreenPos) // if inputScreenPosition is the same as on previous frame, we have nothing to do here
                        {
                            float newY = rotateStartCamSupportRotation.y;
                            // Yaw is measured from the angle at the start, not added per frame.
                            // With speed 0.5, a pointer 40 px right of the start point gives +20
                            // degrees.
                            newY += (inputScreenPosition.x - rightClickRotateStartMouseScreenPos.x) * rightClickRotateSpeed;
                            camSupportTfm.eulerAngles = new Vector3(camSupportTfm.eulerAngles.x, newY, camSupportTfm.eulerAngles.z);
                        }
                    }
                }

                // Rotation and tilt are checked separately, so a diagonal right drag can run both
                // at once.
                if (canTilt && rightClick)
                {
                    if (!IsTilting) // grabbed rotating
                    {
                        if (Mathf.Abs(inputScreenPosition.y - rightClickStartScreenPos.y) >= rightClickTiltMinScreenPosDelta // tilt
                            && !mouseExactlyOverUIElementThisFrame)
                        {
                            if (debug) { Debug.Log("Tilt start"); }
                            rightClickTiltStartMouseScreenPos = inputScreenPosition;
                            tiltStartCamSupportRotation = camSupportTfm.eulerAngles;
                            IsTilting = true;
                        }
                    }
                    else
                    {
                        if (inputScreenPosition != previousMouseScreenPos) // if inputScreenPosition is the same as on previous frame, we have nothing to do here
                        {
                            float newX = tiltStartCamSupportRotation.x;
                            newX += (inputScreenPosition.y - rightClickTiltStartMouseScreenPos.y) * rightClickTiltSpeed;
                            // eulerAngles.x comes back in 0..360, so a slightly negative tilt
                            // reads near 360; it passes through Minus180Plus180Angle before being
                            // clamped to minTilt..maxTilt.
                            newX = newX.Minus180Plus180Angle();
                            newX = Mathf.Clamp(newX, minTilt, maxTilt);
                            camSupportTfm.eulerAngles = new Vector3(newX, camSupportTfm.eulerAngles.y, camSupportTfm.eulerAngles.z);
                        }
                    }
                }
            }
            // Stored after all the comparisons above, so they see the previous frame's position.
            previousMouseScreenPos = inputScreenPosition;

            if (canZoom && !mouseExactlyOverUIElementThisFrame)
            {
                float wheelDelta = Input.GetAxis(mouseWheelAxisName);
                // Wheel zoom applies at once, with no threshold. With size 5, wheel 0.1 and speed
                // 10, the size becomes 6, then is clamped to minCamOrthoSize..maxCamOrthoSize.
                if (wheelDelta != 0)
                {
                    if (cam.orthographic)
                    {
                        cam.orthographicSize = Mathf.Clamp(cam.orthographicSize + (wheelDelta * mouseWheelZoomSpeed), minCamOrthoSize, maxCamOrthoSize);
                    }
                    else
                    {
                        // Perspective zoom moves the camera only along its local z under the
                        // support, within minCamDist..maxCamDist.
                        float newZ = Mathf.Clamp(camTfm.localPosition.z + (wheelDelta * mouseWheelZoomSpeed), minCamDist, maxCamDist);
                        camTfm.localPosition = new Vector3(camTfm.localPosition.x, camTfm.localPosition.y, newZ);
                    }
                }
            }
        }

        private void CheckTouchInputs()
        {
            bool touchExactlyOverUIElementThisFrame = disableControlsWhenOverUIElement && UIManager.Instance.IsPointerOverUIElement();
            // A pointer over UI makes the frame count as no double touch. That clears
            // previousDoubleTouch, so the next two-finger frame takes fresh baselines.
            bool doubleTouch = Input.touchCount == 2 && !touchExactlyOverUIElementThisFrame;
            Vector3 inputScreenPosition = GetMainInputScreenPosition();

            if (doubleTouch)
            {
                doubleTouchReleased = false;

                // On the first two-finger frame, the distance, angle and midpoint are recorded as
                // the reference for all thresholds and the gesture flags are cleared; no gesture
                // is applied this frame.
                if (!previousDoubleTouch) // just started
                {
                    doubleTouchStartScreenDist = GetDoubleTouchScreenDistance();
                    doubleTouchStartScreenAngle = GetDoubleTouchScreenAngle();
                    doubleTouchStartAvgScreenPos = GetDoubleTouchAverageScreenPosition();
                    previousDoubleTouch = true;
                    IsZooming = false;
                    IsRotating = false;
                    IsTilting = false;
                }
                else
                {
                    // Once tilting has started, pinch and twist are no longer read for this
                    // gesture.
                    if (!IsTilting)
                    {
                        //zooming
                        if (canZoom)
                        {
                            float currentScreenDist = GetDoubleTouchScreenDistance();
                            if (!IsZooming)
                            {
                                if (Mathf.Abs(currentScreenDist - doubleTouchStartScreenDist) >= pinchZoomMinScreenDistDelta && !touchExactlyOverUIElementThisFrame)
                                {
                                    IsZooming = true;
                                    // The baseline is reset at the moment the threshold is
                                    // crossed, so zooming starts from the current size with no
                                    // jump.
                                    zoomStartScreenDist = currentScreenDist;
                                    if (cam.orthographic)
                                    {
                                        zoomStartCamOrthoSize = cam.orthographicSize;
                                    }
                                    else
                                    {
                                        zoomStartCamDist = camTfm.localPosition.z;
                                    }
                                }
                            }
                            else
                            {
                                if (cam.orthographic)
                                {
                                    // The orthographic size scales inversely with finger spread.
                                    // Starting at size 10 with fingers 200 px apart, fingers at
                                    // 400 px give 10 / 2 = 5, then the result is clamped.
                                    cam.orthographicSize = Mathf.Clamp(zoomStartCamOrthoSize / (currentScreenDist / zoomStartScreenDist), minCamOrthoSize, maxCamOrthoSize);
                                }
                                else
                                {
                                    // Perspective pinch zoom is linear in pixels. With speed 0.05,
                                    // fingers moved 100 px further apart shift local z by +5
                                    // before the clamp.
                                    float newZ = Mathf.Clamp(zoomStartCamDist + perspectiveCamZoomSpeed * (currentScreenDist - zoomStartScreenDist), minCamDist, maxCamDist);
                                    camTfm.localPosition = new Vector3(camTfm.localPosition.x, camTfm.localPosition.y, newZ);
                                }
                            }
                        }

                        //rotating
                        if (canRotate)
                        {
                            float currentScreenAngle = GetDoubleTouchScreenAngle();
                            if (!IsRotating)
                            {
                                // Zoom and rotation can both start in one gesture; each has its
                                // own threshold.
                                if (Mathf.Abs(currentScreenAngle - doubleTouchStartScreenAngle) >= doubleTouchRotateMinAngleDelta && !touchExactlyOverUIElementThisFrame)
                                {
                                    IsRotating = true;
                                    rotateStartScreenAngle = currentScreenAngle;
                                    rotateStartCamSupportRotation = camSupportTfm.eulerAngles;
                                }
                            }
                            else
                            {
                                float newY = rotateStartCamSupportRotation.y;
                                // Yaw changes one degree for each degree the finger line turns
                                // from where rotation started.
                                newY += (currentScreenAngle - rotateStartScreenAngle);
                                camSupportTfm.eulerAngles = new Vector3(camSupportTfm.eulerAngles.x, newY, camSupportTfm.eulerAngles.z);
                            }
                        }
                    }

                    //tilting
                    if (canTilt)
                    {
                        if (!IsZooming && !IsRotating) // gesture is 2-finger vertical movement same angle, so we wait until deltaY >= minDeltaY_YES && deltaAngle < maxDeltaAngle_NO to avoid in-accuracies conflicts
                        {
                            Vector2 currentScreenAvgPos = GetDoubleTouchAverageScreenPosition();
                            if (!IsTilting)
                            {
                                // Tilt starts when the fingers' midpoint moves vertically past the
                                // threshold, and only if neither zoom nor rotation has started
                                // first.
                                if (Mathf.Abs(currentScreenAvgPos.y - doubleTouchStartAvgScreenPos.y) >= doubleTouchTiltMinScreenDistDelta && !touchExactlyOverUIElementThisFrame)
                                {
                                    IsTilting = true;
                                    tiltStartAvgScreenPos = GetDoubleTouchAverageScreenPosition();
                                    tiltStartCamSupportRotation = camSupportTfm.eulerAngles;
                                }
                            }
                            else
                            {
                                float newX = tiltStartCamSupportRotation.x;
                                // With tiltSpeed 0.2 and the midpoint 50 px above its start, the
                                // tilt changes by +10 degrees before wrapping and clamping.
                                newX += tiltSpeed * (currentScreenAvgPos.y - tiltStartAvgScreenPos.y);
                                newX = newX.Minus180Plus180Angle();
                                newX = Mathf.Clamp(newX, minTilt, maxTilt);
                                camSupportTfm.eulerAngles = new Vector3(newX, camSupportTfm.eulerAngles.y, camSupportTfm.eulerAngles.z);
                            }
                        }
                    }
                }
            }
            else if (previousDoubleTouch) // just ended
            {
                // Clearing this makes the next two-finger frame record fresh baselines.
                previousDoubleTouch = false;
            }

            //dragStuff
            if (Input.touchCount < 1) // one touch has just ended
            {
                // Lifting every finger ends a drag; this path raises no click event.
                IsDragging = false;
            }
            if (Input.touchCount == 1) // only one touch            
            {
                // A single finger ends any zoom, so lifting one pinch finger stops zooming.
                IsZooming = false;

                // Touch presses and releases are read through Unity's mouse-button emulation of
                // touches.
                if (Input.GetMouseButtonDown(0) && !touchExactlyOverUIElementThisFrame)
                {
                    leftClick = true;
                    singleTouchStartScreenPos = inputScreenPosition;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    leftClick = false; // that frame when one finger is up and the other is still down
                    //DEBUG for UI triggering on MouseUpWithoutDrag after exiting double-touch orthoZoom by releasing zoom fingers on UI buttons
                    if (!doubleTouchReleased) // mousebuttonup must be after doubletouch ended
                    {
                        // The first single-finger release after a two-finger gesture only resets
                        // this flag and raises no event, so ending a pinch with a finger over a
                        // button is not treated as a tap.
                        doubleTouchReleased = true;
                    }
                    else if (!IsDragging && !ignoreLeftClickThisFrame)
                    {
                        TriggerOnMouseUpWithoutDrag();
                    }
                }
            }

            // Dragging also runs while two fingers are down, following the main input position.
            if (canDrag && Input.touchCount >= 1)
            {
                if (!IsDragging)
                {
                    Vector3 worldPos;
                    // The threshold is measured from singleTouchStartScreenPos, which is set on a
                    // press or when the finger count changes.
                    if (Vector3Tools.CompareDistance(singleTouchStartScreenPos, inputScreenPosition, dragMinScreenPosDelta) >= 0
                        && !touchExactlyOverUIElementThisFrame
                        && GetMouseWorldPosition(out worldPos))
                    {
                        dragStartMouseWorldPos = worldPos;
                        IsDragging = true;
                    }
                }
                else
                {
                    Vector3 worldPos;

                    // When a finger lands or lifts, the main input position can change suddenly,
                    // so the start position and the grabbed world point are re-taken from the
                    // current pointer before moving.
                    if (Input.touchCount != previousTouchCount)
                    {
                        singleTouchStartScreenPos = inputScreenPosition;
                        if (GetMouseWorldPosition(out worldPos))
                        {
                            dragStartMouseWorldPos = worldPos;
                        }
                    }

                    if (inputScreenPosition != previousMouseScreenPos)
                    {
                        if (GetMouseWorldPosition(out worldPos))
                        {
                            Vector3 moveAmount = worldPos - dragStartMouseWorldPos;
                            camSupportTfm.position -= moveAmount;
                        }                        
                    }
                    previousMouseScreenPos = inputScreenPosition;
                }
            }

            // Read on the next frame to detect a change in finger count.
            previousTouchCount = Input.touchCount;
        }

        private Vector2 GetTouchScreenPosition(int touchIndex)
        {
            Vector2 screenPos = Vector2.zero;
            screenPos = Input.GetTouch(touchIndex).position;
            return screenPos;
        }

        private float GetDoubleTouchScreenDistance()
        {
            Vector2 touch1 = GetTouchScreenPosition(0);
            Vector2 touch2 = GetTouchScreenPosition(1);
            float dist = Vector2.Distance(touch1, touch2);
            return dist;
        }

        private Vector2 GetDoubleTouchAverageScreenPosition()
        {
            Vector2 touch1 = GetTouchScreenPosition(0);
            Vector2 touch2 = GetTouchScreenPosition(1);
            Vector2 averagePos = (touch1 + touch2) / 2;
            return averagePos;
        }

        /// <summary>
        /// Returns the angle of the line from the first touch to the second against screen right,
        /// in -180..180. For example, (0,0) to (0,10) gives 90, (0,0) to (0,-10) gives -90, and
        /// identical points give 0.
        /// </summary>
        private float GetDoubleTouchScreenAngle()
        {
            Vector2 touch1 = GetTouchScreenPosition(0);
            Vector2 touch2 = GetTouchScreenPosition(1);
            float angle = 0;
            if (touch2 != touch1) // atan undefined
            {
                angle = Vector2.Angle(Vector2.right, touch2 - touch1);
                // Vector2.Angle is unsigned, so the sign comes from which touch is lower.
                if (touch2.y < touch1.y)
                {
                    angle *= -1;
                }
            }            
            return angle;
        }

        private void TriggerOnMouseUpWithoutDrag()
        {
            // The null check is needed because invoking an event with no subscribers would throw.
            if (OnMouseUpWithoutDrag != null)
            {
                OnMouseUpWithoutDrag();
            }
        }

        public void CancelLeftClick() // called when an action is executed through UI, makes sure not to also execute new corresponding actions back in the world
        {
            // Clearing leftClick stops this press from starting or continuing a drag.
            leftClick = false;
            ignoreLeftClickThisFrame = true;
        }

        private void OnDisable()
        {
            // Clears every gesture flag so re-enabling does not resume a drag, zoom or rotation;
            // start positions are captured again when a gesture next begins.
            leftClick = false;
            rightClick = false;
            ignoreLeftClickThisFrame = false;
            WasDraggingOnPreviousFrame = false;
            IsDragging = false;
            IsRotating = false;
            IsZooming = false;
            IsTilting = false;
        }
    }
}
