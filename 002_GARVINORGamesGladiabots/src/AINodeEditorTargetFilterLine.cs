/*
 * Empty component type with no behaviour beyond MonoBehaviour.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeEditorTargetFilterLine : MonoBehaviour
    {
    }
}
