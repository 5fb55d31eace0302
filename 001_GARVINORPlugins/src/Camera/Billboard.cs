/*
 * Turns this object toward a camera every LateUpdate and on enable, using Camera.main when no
 * camera is assigned and doing nothing if neither exists. For an orthographic camera, every object
 * takes the same orientation, set by the camera's rotation. For a perspective camera, each object
 * turns toward the camera's position.
 */
namespace GARVINOR.Plugins.Camera
{
    using HeavyDutyInspector;
    using GARVINOR.Plugins.Transform;
    using UnityEngine;

    public class Billboard : AdvancedMonoBehaviour
    {
        [SerializeField] private Camera targetCamera;
        private UnityEngine.Transform cameraTfm;
        [Button("Face camera", "FaceCamera", true)]
        public bool _FaceCameraButton; // dummy


        private void LateUpdate()
        {
            FaceCamera();            
        }

        private void OnEnable() // re-face camera when you disable and re-enable this script
        {
            FaceCamera();
        }

        [ContextMenu("FaceCamera")]
        private void FaceCamera()
        {
            if (targetCamera == null)
            {
                targetCamera = Camera.main;
            }
            if (targetCamera == null)
            {
                return;
            }

            if (cameraTfm == null)
            {
                cameraTfm = targetCamera.GetComponent<UnityEngine.Transform>();
            }

            if (targetCamera.orthographic)
            {
                // Pointing forward along the camera's back axis, with the camera's up as up, keeps
                // the object parallel to the view plane wherever it sits on screen.
                Tfm.LookAt(Tfm.position + cameraTfm.rotation * Vector3.back
                    , cameraTfm.rotation * Vector3.up);
            }
            else
            {
                // World up is used here, so the object yaws and pitches toward the camera but
                // never rolls with it.
                Tfm.LookAt(cameraTfm.position, Vector3.up);
            }
        }
    }
}
