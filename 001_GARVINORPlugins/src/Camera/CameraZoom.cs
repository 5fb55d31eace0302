/*
 * Moves this object along its local z with the mouse wheel, keeping local z between minZ and maxZ.
 */
namespace GARVINOR.Plugins.Camera
{
    using GARVINOR.Plugins.Transform;
    using UnityEngine;

    public class CameraZoom : AdvancedMonoBehaviour
    {
        [SerializeField] private float zSpeed;
        [SerializeField] private float minZ;
        [SerializeField] private float maxZ;

        private void Update()
        {
            float newZ = Tfm.localPosition.z;
            float wheelDelta = Input.GetAxis("Mouse ScrollWheel");
            newZ += zSpeed * wheelDelta;
            newZ = Mathf.Min(maxZ, newZ);
            newZ = Mathf.Max(minZ, newZ);
            // Only the clamped change is added. With z -10, wheel 0.1 and zSpeed 20, z would
            // become -8, but with maxZ -9 it becomes -9.
            Tfm.localPosition += (newZ - Tfm.localPosition.z) * Vector3.forward;
        }
    }
}
