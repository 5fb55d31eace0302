/*
 * Extension methods that set the static flag or the active state on a GameObject and every
 * descendant, recursing once per level of the hierarchy.
 */
using UnityEngine;
using GARVINOR.Plugins.Transform;

namespace GARVINOR.Plugins.GameObject
{
    /// <summary>
    /// HElper static class about gameObjects.
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Static a game object and its descendants without batching.
        /// </summary>
        /// <param name="go">game object reference to set static</param>
        /// <param name="isStatic">set to game object isStatic</param>
        public static void SetStaticRecursively( this UnityEngine.GameObject go, bool isStatic )
        {
            // The root is set before its children, and recursion reaches every level, so the whole
            // subtree ends with the same value.
            go.isStatic = isStatic;

            UnityEngine.Transform[] childrenTfms = go.transform.GetChildren();
            for ( int i = 0, count = childrenTfms.Length; i < count; ++i )
            {
                SetStaticRecursively( childrenTfms[i].gameObject, isStatic );
            }

        }

        /// <summary>
        /// Activate a game object and its descendants without batching.
        /// </summary>
        /// <param name="go">game object reference to set active</param>
        /// <param name="isActive">set to game object active</param>
        public static void SetActiveRecursively_( this UnityEngine.GameObject go, bool isActive )
        {
            // SetActive on the root alone would leave each child's own active flag as it was; this
            // call sets every flag in the subtree.
            go.SetActive( isActive );

            UnityEngine.Transform[] childrenTfms = go.transform.GetChildren();
            for ( int i = 0, count = childrenTfms.Length; i < count; ++i )
            {
                SetActiveRecursively_( childrenTfms[i].gameObject, isActive);
            }
        }

    }

}
