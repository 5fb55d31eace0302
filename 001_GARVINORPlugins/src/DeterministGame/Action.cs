/*
 * Base for scheduled player actions. Init stores the turn the action fires on, DeterministGame
 * calls Execute once when CurrentTurn reaches that turn, and Serialize writes the action as a type
 * name and turn, which Awake in DeterministGame parses back.
 */
using System;
using System.Text;
using UnityEngine;

namespace GARVINOR.Plugins.DeterministGame
{

    /// <summary>
    /// Base action class that stores an entity behaviour and a game turn time.
    /// </summary>
    public class Action
    {
        /// <summary>
        /// Separator used to split action params in serial.
        /// </summary>
        public static readonly char ParamsSerialSeparator = ';';

        #region Properties

        /// <summary>
        /// Turn is set only by Init; ExecuteActions runs the action when CurrentTurn equals this
        /// value.
        /// </summary>
        public int Turn { get; private set; }
        /// <summary>
        /// The flag becomes true in the base Execute and never resets, so overrides must call the
        /// base or the action runs again on a later check.
        /// </summary>
        public bool IsExecuted { get; private set; }

        #endregion

        /// <summary>
        /// Inits base action params.
        /// </summary>
        /// <param name="turn">Game turn</param>
        public virtual void Init( int turn )
        {
            Debug.Log( GetType() + " > Init!" );

            Turn = turn;
        }


      
        public virtual void Execute()
        {
            Debug.Log( GetType() + " > Execute!" );

            IsExecuted = true;
        }

        /// <summary>
        /// Produces the full type name, then ';', then the turn, for example "Ns.Move;12".
        /// DeterministGame reads back only these first two fields when restoring a save.
        /// </summary>
        public virtual string Serialize()
        {
            StringBuilder serializationBuilder = new StringBuilder();
            serializationBuilder.Append( GetType().ToString() );
            serializationBuilder.Append( ParamsSerialSeparator );
            serializationBuilder.Append( Turn );

            return serializationBuilder.ToString();
        }
    }
}
