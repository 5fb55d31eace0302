/*
 * Removes its GameObject after a delay each time the object is enabled, either by returning it to
 * GameObjectPoolManager or by destroying it, as the recycle flag chooses.
 */
using UnityEngine;
using GARVINOR.Plugins.Pooling;

namespace GARVINOR.Plugins.GameObject
{
    /// <summary>
    /// Destruct gameObject after delay.
    /// </summary>
    public class SelfDestruct : MonoBehaviour
    {
        #region Generic Config

        /// <summary>
        /// Destruct delay.
        /// </summary>
        [SerializeField]
        private float delay;

        #endregion

        #region Editor Settings

        /// <summary>
        /// Setting destructObject to true in inspector will
        /// self-destruct on next update automatically.
        /// </summary>
        [SerializeField]
        private bool destructOnStart = true;

        /// <summary>
        /// Setting this flag affects object deletion in such way
        /// that object will return into pool at the end of life
        /// instead of physical deletion which results in garbage collection.
        /// </summary>
        [SerializeField]
        private bool recycle = true;

        #endregion

        /// <summary>
        /// OnEnable runs on every enable, including reuse from the pool, so each spawn restarts the
        /// countdown.
        /// </summary>
        private void OnEnable()
        {
            if (destructOnStart)
            {
                if (delay > 0)
                {
                    // Invoke finds the method by its string name, so renaming Destruct breaks the
                    // delayed call.
                    Invoke("Destruct", delay);
                }
                else
                {
                    // A delay of zero or less removes the object in the same OnEnable call.
                    Destruct();
                }
            }
        }

        /// <summary>
        /// Public, so other code can trigger removal at any time, with or without destructOnStart.
        /// </summary>
        public void Destruct()
        {
            if (recycle)
            {
                // Recycling hands the object back to the pool instead of destroying it, so its
                // next enable runs OnEnable and restarts the timer.
                GameObjectPoolManager.Instance.Recycle(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
