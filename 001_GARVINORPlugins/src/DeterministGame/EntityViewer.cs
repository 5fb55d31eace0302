/*
 * Base MonoBehaviour that shows one entity. Init binds it to the entity, then DeterministGame
 * calls UpdateViewer every frame to ease the transform toward the entity's position and forward
 * direction. RemoveFromGame hands it back to the pool after destroyDelay.
 */
using GARVINOR.Plugins.Pooling;
using GARVINOR.Plugins.Transform;
using UnityEngine;

namespace GARVINOR.Plugins.DeterministGame
{
    /// <summary>
    /// Base abstract class to handle entity rendering.
    /// Handle entity interpolation.
    /// Must be placed on main model game object
    /// </summary>
    public abstract class EntityViewer : AdvancedMonoBehaviour
    {

        #region Properties

        public Entity Entity { get; private set; }

        #endregion

        #region Members

        [SerializeField]
        protected UnityEngine.Transform modelTfm;

        protected Vector3 targetPosition;

        protected Vector3 targetForward;

        [SerializeField]
        protected float positionInterpolationSpeed;

        [SerializeField]
        protected float rotationSpeed;

        [SerializeField]
        protected float destroyDelay;

        #endregion

        public virtual void Init( Entity entity )
        {
            this.Entity = entity;

            // The GameObject takes the entity's name, for example "Soldier_P2#7", which helps when
            // reading the hierarchy.
            name = this.Entity.Name;

        }

        public virtual void UpdateViewer()
        {
            UpdateTransformFromEntity();
        }

        protected virtual void UpdateTransformFromEntity()
        {
            targetPosition = this.Entity.Position.ToVector3(1000);
            // Lerp moves a share of the remaining gap each frame. With speed 10 and a 0.016 s
            // frame, the viewer covers 16% of the distance, and Vector3.Lerp clamps a share above
            // 1 to a full jump.
            this.Tfm.localPosition = Vector3.Lerp( this.Tfm.localPosition, targetPosition, positionInterpolationSpeed * Time.deltaTime);

            Vector3 newTargetForward = Entity.GetForwardDirection().ToVector3(1000);
            // A zero direction keeps the previous targetForward, so the look rotation is not built
            // from a zero vector.
            if (newTargetForward.sqrMagnitude > 0)
            {
                targetForward = newTargetForward;
            }
            Quaternion targetRotation = new Quaternion();
            targetRotation.SetLookRotation(targetForward);
            modelTfm.rotation = Quaternion.Slerp(modelTfm.rotation, targetRotation, rotationSpeed * Time.deltaTime);

            // Draws the current-to-target line in the Scene view only.
            Debug.DrawLine(Tfm.position, Tfm.parent.TransformPoint(targetPosition), Color.red);
        }

        public virtual void RemoveFromGame()
        {
            // A final update applies the entity's last state before the viewer waits destroyDelay
            // and returns to the pool.
            UpdateTransformFromEntity();
            GameObjectPoolManager.Instance.DelayRecycle( this.gameObject, destroyDelay );
        }

    }
}
