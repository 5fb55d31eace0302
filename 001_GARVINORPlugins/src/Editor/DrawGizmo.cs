/*
 * Holds a color, a mesh and a local offset, rotation and scale for showing that mesh as a gizmo;
 * SetMesh lets other code replace the mesh after the component exists.
 */
using UnityEngine;

namespace GARVINOR.Plugins.Editor
{
    /// <summary>
    /// Draw a specified mesh as gizmo.
    /// Allow gizmo to be displayed when transforming with given local offset, rotation and scale.
    /// </summary>
    public class DrawGizmo : MonoBehaviour
    {
        /// <summary>
        /// Gizmo color.
        /// </summary>
        [SerializeField] private Color color;

        /// <summary>
        /// Gizmo mesh.
        /// </summary>
        [SerializeField] private Mesh mesh;

        /// <summary>
        /// Local position offset.
        /// </summary>
        [SerializeField] private Vector3 offset = Vector3.zero;

        /// <summary>
        /// Local rotation.
        /// </summary>
        [SerializeField] private Vector3 rotation = Vector3.zero;

        /// <summary>
        /// Local scale.
        /// </summary>
        [SerializeField] private Vector3 scale = Vector3.one;

        /// <summary>
        /// Cached self transform
        /// </summary>
        private UnityEngine.Transform tfm;

        /// <summary>
        /// Assigns the gizmos mesh.
        /// </summary>
        /// <param name="mesh"></param>
        public void SetMesh(Mesh mesh)
        {
            // Only the mesh reference changes, and the color and local offset, rotation and scale
            // keep their inspector values.
            this.mesh = mesh;
        }
    }
}
