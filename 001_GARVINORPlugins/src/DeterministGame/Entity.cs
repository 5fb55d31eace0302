/*
 * Base class for the deterministic game's logic objects. Constructing one registers it with
 * DeterministGame.Instance, which assigns its ID; after that the game calls the PreTurn, Turn and
 * PostTurn hooks each turn, and EntityViewer reads Position and GetForwardDirection to show it.
 */
using System;
using UnityEngine;
using GARVINOR.Plugins.Vector;

namespace GARVINOR.Plugins.DeterministGame
{
    /// <summary>
    /// Base entity class that holds game logic and behaviours.
    /// </summary>
    public abstract class Entity : IDisposable
    {
        
        /// <summary>
        /// Register entity in game and set ID and player.
        /// </summary>
        /// <param name="playerID"></param>
        /// <param name="position"></param>
        public Entity(int playerID, Vector3L position)
        {
            // PlayerID and Position are set before Register, because registration files the entity
            // under PlayerID. A subclass constructor body runs only after registration has
            // happened.
            PlayerID = playerID;
            Position = position;
            Register();
        }

        #region Properties

        public int ID { get; private set; }
        public string Name { get; protected set; }
        public int PlayerID { get; protected set; }

        #endregion

        #region Members

        public Vector3L Position;

        #endregion

        #region Management

        public void Register()
        {
            ID = DeterministGame.Instance.RegisterEntity(this);
            // The name combines class, player and ID, for example "Soldier_P2#7", and viewers copy
            // it as their GameObject name.
            Name = string.Format("{0}_P{1}#{2}", this.GetType().Name, PlayerID, ID);
        }

        public void Unregister()
        {
            // Removes the entity from the game tables; its viewer is removed on the next
            // UpdateView.
            DeterministGame.Instance.UnregisterEntity(this);
        }

        #endregion

        #region Game Behaviour

        public virtual void PreTurn()
        { }

        public virtual void Turn()
        { }

        public virtual void PostTurn()
        { }

        #endregion

        /// <summary>
        /// Viewers keep their last facing when this returns a zero vector.
        /// </summary>
        public virtual Vector3L GetForwardDirection()
        {
            return Vector3L.forward;
        }


        #region Disposable

        /// <summary>
        /// Overrides free their resources here; disposing is false when the finalizer makes the
        /// call.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        { }

        public void Dispose()
        {
            Dispose( true );
            // After an explicit Dispose the finalizer is skipped, so cleanup does not run twice.
            System.GC.SuppressFinalize( this );
        }

        ~Entity()
        {
            Dispose( false );
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }
    }
}
