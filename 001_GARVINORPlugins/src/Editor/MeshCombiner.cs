/*
 * Empty component whose RequireComponent attributes make Unity add a MeshFilter and MeshRenderer
 * alongside it.
 */
using UnityEngine;

namespace GARVINOR.Plugins.Editor
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class MeshCombiner : MonoBehaviour
    {

    }
}
