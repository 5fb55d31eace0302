/*
 * Scene component holding the serialized action list that DeterministGame reads in Awake and
 * replaces through SaveActions; ClearSavedActions leaves an empty string, which Awake parses as no
 * actions.
 */
using UnityEngine;

namespace GARVINOR.Plugins.DeterministGame
{
    /// <summary>
    /// Holds saved actions for Deterministic Game resume.
    /// </summary>
    public class Save : MonoBehaviour
    {
        [SerializeField]
        private string serial = null;

        public string Serial { get { return serial; } }


        public void SaveActions(string serial)
        {
            this.serial = serial;
        }

        public void ClearSavedActions()
        {
            this.serial = string.Empty;
        }
    }
}
