/*
 * The constructor sets the static Instance, so the last HiddenCanvas constructed is the one whose
 * marker prefab other code reaches.
 */
namespace GARVINOR.Plugins.UI
{
    using UnityEngine;
    public class HiddenCanvas : AdvancedUIMonoBehaviour
    {
        public static HiddenCanvas Instance;

        [SerializeField] private GameObject markerPfb = null;

        public HiddenCanvas()
        {
            Instance = this;
        }

        public GameObject MarkerPfb
        {
            get { return markerPfb; }
        }
    }
}
