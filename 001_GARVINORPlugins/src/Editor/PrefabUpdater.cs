/*
 * Empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;

namespace GARVINOR.Plugins.Editor
{
    public class PrefabUpdater : MonoBehaviour
    {
    }
}
