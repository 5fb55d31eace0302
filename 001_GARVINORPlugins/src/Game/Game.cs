/*
 * Abstract MonoBehaviour base whose constructor stores the most recently constructed instance in
 * the static Instance property.
 */
using UnityEngine;

namespace GARVINOR.Plugins.Game
{
    /// <summary>
    /// Base abstract class for Game objects.
    /// </summary>
    public abstract class Game : MonoBehaviour
    {
        public static Game Instance { get; private set; }

        public Game()
        {
            Instance = this;
        }
    }
}
