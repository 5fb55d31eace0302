/*
 * Runs a fixed-step simulation. Each frame, Update turns scaled Unity time into milliseconds and
 * advances CurrentTurn once for each turnDuration elapsed since StartGame, at most maxTurnPerFrame
 * times. For every turn it runs the actions due that turn, then PreTurn, Turn and PostTurn on
 * every registered entity. Entities register themselves into lookup tables by ID, type and player,
 * and UpdateView creates, updates and recycles their viewers from those tables after the turn
 * loop. Actions can be loaded from a Save in Awake and written back to it, and a System.Random
 * seeded with initSeed supplies repeatable random values once the game has started.
 */
using GARVINOR.Plugins.Game;
using GARVINOR.Plugins.Math;
using GARVINOR.Plugins.Collection;
using GARVINOR.Plugins.Pooling;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace GARVINOR.Plugins.DeterministGame
{

    /// <summary>
    /// Base systemic game class that handles entities lifecycle.
    /// Entities live in the logical world that is updated every turn.
    /// Entity rendering is managed by the EntityViewer attached and is updated every frame.
    /// </summary>
    public abstract class DeterministGame : GARVINOR.Plugins.Game.Game
    {
        /// <summary>
        /// Inspector pair that maps an entity class name, optionally followed by "P" and a player
        /// ID, to the prefab used for its viewer.
        /// </summary>
        [Serializable]
        private struct EntityViewerPfb
        {
            public string entityType;
            public UnityEngine.GameObject prefab;
        }

        #region SlowConfig

        #region Time

        /// <summary>
        /// Duration of a game turn.
        /// </summary>
        [SerializeField]
        private long turnDuration = 0;

        /// <summary>
        /// Seed used for Pseudo RNG initialization.
        /// </summary>
        [SerializeField]
        private int initSeed = 0;


        #region Time Control

        /// <summary>
        /// Engine's slow motion time scale.
        /// </summary>
        [SerializeField]
        private float slowMotionSpeed = 0.2f;

        /// <summary>
        /// Engine's fast forward time scale.
        /// </summary>
        [SerializeField]
        private float fastForwardSpeed = 5f;

        #endregion
        #endregion

        #region Actions And Save resume

        /// <summary>
        /// Last save configuration in scene.
        /// </summary>
        [SerializeField]
        private Save save = null;

        /// <summary>
        /// Separator used to split two different action in serial.
        /// </summary>
        private readonly char actionSerialSeparator = '\n';

        /// <summary>
        /// When set, Start calls StartGame; otherwise a call to StartGame or Resume is needed
        /// before any turn runs.
        /// </summary>
        [SerializeField]
        private bool autoStartGame;

        #endregion

        #region ViewInterp

        /// <summary>
        /// Caps how many turns one Update may run. Any value of 1 or less still allows exactly one
        /// turn per frame, because the check follows the first turn.
        /// </summary>
        [SerializeField]
        private int maxTurnPerFrame;

        [SerializeField]
        private EntityViewerPfb[] entityViewerPfbs;

        /// <summary>
        /// Built lazily from entityViewerPfbs on the first viewer creation.
        /// </summary>
        private Dictionary<string, UnityEngine.GameObject> entityViewerPfbsByType;

        [SerializeField]
        private UnityEngine.Transform entityViewersParentTfm;
        #endregion

        #endregion

        #region Entities

        /// <summary>
        /// Maps the IDs handed out by RegisterEntity to their entities; UpdateView uses it to tell
        /// which viewers lost their entity.
        /// </summary>
        protected Dictionary<int, Entity> entitiesByID = new Dictionary<int, Entity>();

        protected Dictionary<Type, List<Entity>> entitiesByType = new Dictionary<Type, List<Entity>>();

        /// <summary>
        /// Player ID, then concrete entity type, then the entities of that pair. Entries are
        /// created on demand by AssertEntityMappingDefined.
        /// </summary>
        protected Dictionary<int, Dictionary<Type, List<Entity>>> entitiesByPlayerAndType
            = new Dictionary<int, Dictionary<Type, List<Entity>>>();


        /// <summary>
        /// The next ID to hand out. It starts at 1 and resets only in ClearAllEntities.
        /// </summary>
        protected int nextEntityID = 1;


        /// <summary>
        /// Starts empty, so entities can register before the first ClearAllEntities.
        /// </summary>
        protected List<Entity> entities = new List<Entity>();

        /// <summary>
        /// Reusable snapshot that each turn phase iterates, so entities can register or unregister
        /// while the phase runs.
        /// </summary>
        protected List<Entity> entitiesCopy;

        /// <summary>
        /// Counts distinct positive player IDs seen by AssertEntityMappingDefined.
        /// </summary>
        protected int playerCount;

        #endregion

        #region Behaviours

        /// <summary>
        /// Set by the constructor, so it points at the most recently constructed game.
        /// </summary>
        public static DeterministGame Instance { get; private set; }

        #endregion

        /// <summary>
        /// Return was game has started.
        /// </summary>
        private bool isStarted;

        /// <summary>
        /// Scaled game time in milliseconds when StartGame ran, the zero point for turn timing.
        /// </summary>
        private long startTime;

        /// <summary>
        /// Turn length in the same millisecond units as GetCurrentTime.
        /// </summary>
        public long TurnDuration { get { return turnDuration; } }

        /// <summary>
        /// Return current game turn.
        /// </summary>
        public int CurrentTurn { get; protected set; }
        public UnityEngine.Transform EntityViewersParentTfm { get { return entityViewersParentTfm; } }

        /// <summary>
        /// Returns pseudo random number generator.
        /// </summary>
        private System.Random randomizer;

        /// <summary>
        /// Returns if the game was not paused during last frame.
        /// Also used to fire 'start game' event.
        /// </summary>
        public bool IsRunning { get; protected set; }

        /// <summary>
        /// Stores actions sorted by turn number.
        /// </summary>
        private List<Action> actions = new List<Action>();

        /// <summary>
        /// The list and the dictionary hold the same viewers, one keyed by entity ID; UpdateView
        /// keeps them in step.
        /// </summary>
        private List<EntityViewer> entityViewers = new List<EntityViewer>();
        private Dictionary<int, EntityViewer> entityViewersByID = new Dictionary<int, EntityViewer>();



        /// <summary>
        /// The base Game constructor has already set Game.Instance, and this also sets the typed
        /// Instance.
        /// </summary>
        public DeterministGame()
        {
            Instance = this;
        }



        #region Engine Wrapper

        protected virtual void Awake()
        {
            if (save != null)
            {
                // The save holds one action per line, each written as type name, ';', turn.
                // RemoveEmptyEntries drops the empty entry left by the trailing separator that
                // SaveActions writes.
                string savedActionsSerial = save.Serial;
                string[] savedActionSerialArray = savedActionsSerial.Split(new char[] { actionSerialSeparator }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string savedAction in savedActionSerialArray)
                {
                    string[] activtionParamsArray = savedAction.Split(new char[] { Action.ParamsSerialSeparator }, StringSplitOptions.RemoveEmptyEntries);

                    // Type.GetType with a namespace-qualified name finds only types in the calling
                    // assembly or mscorlib.
                    Type actionType = Type.GetType(activtionParamsArray[0]);
                    int actionTurn = int.Parse(activtionParamsArray[1]);

                    AddSavedAction(actionType, actionTurn);
                }
            }
        }

        /// <summary>
        /// Start runs after Awake, so saved actions are already loaded when an automatic start
        /// happens.
        /// </summary>
        protected virtual void Start()
        {
            if ( autoStartGame)
            {
                StartGame();
            }
        }

        #endregion

        #region Game Control

        public virtual void StartGame()
        {
            // A second call while running keeps the current clock, turn and random sequence.
            if (isStarted)
                return;

            startTime = GetCurrentTime();
            CurrentTurn = 0;
            // Reseeding with initSeed on every start gives every game the same sequence of random
            // values.
            randomizer = new System.Random(initSeed);

            IsRunning = true;
            isStarted = true;
        }

        public virtual void Pause()
        {
            // Time.time stops at timeScale 0, so no new turns are due; IsRunning stays true and
            // the views keep updating.
            Time.timeScale = 0;
        }

        public virtual void SlowMotion()
        {
            // Resume first, so slow motion also starts a game that has not started yet.
            Resume();
            Time.timeScale = slowMotionSpeed;
        }

        public virtual void FastForward()
        {
            Resume();
            Time.timeScale = fastForwardSpeed;
        }

        /// <summary>
        /// Starts the game if needed, then restores normal speed after Pause, SlowMotion or
        /// FastForward.
        /// </summary>
        public virtual void Resume()
        {
            if (!isStarted)
            {
                StartGame();
            }

            Time.timeScale = 1;
        }

        public virtual void StopGame()
        {
            if (!isStarted)
                return;

            // Clearing IsRunning makes Update return early; entities and viewers are left as they
            // are.
            IsRunning = false;
            isStarted = false;

            Time.timeScale = 1;
        }
        #endregion

        #region Time

        public long GetCurrentTurnTime()
        {
            // An int times a long is computed as a long, so large turn counts do not overflow int.
            return CurrentTurn * turnDuration;
        }
        /// <summary>
        /// Time.time is scaled by Time.timeScale, so pausing, slow motion and fast forward change
        /// how fast turns come due.
        /// </summary>
        public long GetCurrentTime()
        {
            // treating unity time as non deterministic time
            return MathExtensions.RoundAFZToLong(Time.time * 1000f);
        }
        #endregion
        #region Entity Management

        /// <summary>
        /// Creates any missing player and type lists, so later indexing into the three maps cannot
        /// miss.
        /// </summary>
        public void AssertEntityMappingDefined(int playerID, Type entityType)
        {
            if (!entitiesByPlayerAndType.ContainsKey(playerID))
            {
                entitiesByPlayerAndType.Add(playerID, new Dictionary<Type, List<Entity>>());
                // Only positive IDs are counted as players, so GetEnemyEntities never visits
                // player 0 or negative IDs.
                if (playerID > 0)
                    playerCount++;
            }
            if (!entitiesByPlayerAndType[playerID].ContainsKey(entityType))
            {
                entitiesByPlayerAndType[playerID].Add(entityType, new List<Entity>());
            }
            if (!entitiesByType.ContainsKey(entityType))
            {
                entitiesByType.Add(entityType, new List<Entity>());
            }
        }


        public virtual void ClearAllEntities()
        {
            // The tables and the ID counter reset together, so IDs start again at 1 after a clear.
            CollectionTools.Init(ref entities);
            entitiesByPlayerAndType.Clear();
            entitiesByType.Clear();
            entitiesByID.Clear();
            playerCount = 0;
            nextEntityID = 1;

            for (int i = 0; i < entityViewers.Count; i++)
            {
                // Viewers go straight back to the pool, without the destroyDelay that
                // RemoveFromGame applies.
                GameObjectPoolManager.Instance.Recycle(entityViewers[i].gameObject);
            }

            entityViewers.Clear();
            entityViewersByID.Clear();
        }


        /// <summary>
        /// Throws KeyNotFoundException for an unknown or unregistered ID, unlike GetEntityViewer,
        /// which returns null.
        /// </summary>
        public Entity GetEntity(int entityID)
        {
            return entitiesByID[entityID];
        }

        /// <summary>
        /// Returns the live list of exactly type T, not its subclasses, so changes to it change the
        /// registry.
        /// </summary>
        public List<Entity> GetEntities<T>() where T : Entity
        {
            Type entityType = typeof(T);
            // Player 0 is passed only so the type list exists. This adds a player 0 entry but does
            // not change playerCount.
            AssertEntityMappingDefined(0, entityType);

            return entitiesByType[entityType];
        }

        public List<Entity> GetPlayerEntities<T>(int playerID) where T : Entity
        {
            Type entityType = typeof(T);
            AssertEntityMappingDefined(playerID, entityType);

            return entitiesByPlayerAndType[playerID][entityType];
        }

        /// <summary>
        /// Reuses the caller's list when one is given, to avoid allocating on every call.
        /// </summary>
        public void GetEnemyEntities<T>(int playerID, ref List<Entity> entities) where T : Entity
        {
            if (entities != null)
                entities.Clear();
            else
                entities = new List<Entity>();

            if (playerCount > 0)
            {
                // Visits IDs 1 through playerCount, so it covers all players only when their IDs
                // run consecutively from 1. For example, with players 1, 2 and 3 and playerID 2,
                // it collects from 1 and 3.
                for (int curPlayerID = 1; curPlayerID <= playerCount; curPlayerID++)
                {
                    if (curPlayerID == playerID)
                        continue;

                    entities.AddRange(GetPlayerEntities<T>(curPlayerID));
                }
            }
        }
        /// <summary>
        /// Called from the Entity constructor, before the entity has its ID, so the mapping uses
        /// only PlayerID and the runtime type.
        /// </summary>
        public int RegisterEntity(Entity entity)
        {
            entities.Add(entity);

            int playerID = entity.PlayerID;
            Type entityType = entity.GetType();
            AssertEntityMappingDefined(playerID, entityType);

            entitiesByPlayerAndType[playerID][entityType].Add(entity);
            entitiesByType[entityType].Add(entity);

            // Each registration takes the next number, so three registrations after a clear get
            // IDs 1, 2 and 3; removed IDs are not handed out again.
            int entityID = nextEntityID;
            entitiesByID.Add(entityID, entity);
            nextEntityID++;

            return entityID;
        }
        /// <summary>
        /// The viewer is not touched here; the next UpdateView sees the ID gone from entitiesByID
        /// and removes it with a delay.
        /// </summary>
        public virtual void UnregisterEntity(Entity entity)
        {
            entities.Remove(entity);
            entitiesByID.Remove(entity.ID);

            int playerID = entity.PlayerID;
            Type entityType = entity.GetType();
            entitiesByPlayerAndType[playerID][entityType].Remove(entity);
            entitiesByType[entityType].Remove(entity);
        }


        public EntityViewer GetEntityViewer(int entityID)
        {
            EntityViewer viewer = null;
            entityViewersByID.TryGetValue(entityID, out viewer);
            return viewer;
        }
        #endregion

        protected virtual void Update()
        {
            if (!IsRunning)
                return;

            // TURN LOOP
            long time = GetCurrentTime();
            int turnCount = 0;
            // A turn is due once the elapsed time reaches the end of the next turn. For example,
            // with turnDuration 100, 350 ms elapsed and CurrentTurn 0, turns 1 to 3 run and turn 4
            // waits until 400 ms. With turnDuration 0 the condition always holds, so only
            // maxTurnPerFrame stops the loop.
            while (IsRunning && time - startTime >= GetCurrentTurnTime() + turnDuration)
            {
                CurrentTurn += 1;
                turnCount++;

                // Actions run before any entity phase, so their effects are seen in that turn's
                // PreTurn.
                ExecuteActions();
                PreTurn();
                Turn();
                PostTurn();

                // When the cap is hit, the remaining due turns run in later frames, because the
                // clock check still finds them due.
                if (turnCount >= maxTurnPerFrame)
                {
                    Debug.LogWarning("Max turn per frame reached!");
                    break;
                }
            }

            // VIEW INTERPOLATION
            UpdateView();
        }
      

        #region Turn Management

        /// <summary>
        /// Actions are never removed from the list, so executed ones are skipped through IsExecuted
        /// on every turn.
        /// </summary>
        protected virtual void ExecuteActions()
        {
            for (int i = 0; i < actions.Count; i++)
            {
                Action action = actions[i];

                if (!action.IsExecuted)
                {
                    if (action.Turn == CurrentTurn)
                    {
                        action.Execute();
                    }
                    else if (action.Turn < CurrentTurn)
                    {
                        // An action whose turn is already past is only logged and never executed.
                        Debug.LogError("Unexecuted action turn missed! (" + action.Turn + " < " + CurrentTurn + ")");
                    }
                }
            }
        }


        protected virtual void PreTurn()
        {
            // A fresh snapshot is taken in each phase, so an entity registered during Turn still
            // gets PostTurn in the same turn.
            CollectionTools.Init(ref entitiesCopy, entities);

            for (int i = 0; i < entitiesCopy.Count; i++)
            {
                Entity entity = entitiesCopy[i];
                entity.PreTurn();
            }
        }

        protected virtual void Turn()
        {
            CollectionTools.Init(ref entitiesCopy, entities);

            for (int i = 0; i < entitiesCopy.Count; i++)
            {
                Entity entity = entitiesCopy[i];
                entity.Turn();
            }
        }

        protected virtual void PostTurn()
        {
            CollectionTools.Init(ref entitiesCopy, entities);

            for (int i = 0; i < entitiesCopy.Count; i++)
            {
                Entity entity = entitiesCopy[i];
                entity.PostTurn();
            }
        }

        #endregion

        #region View Interpolation

        /// <summary>
        /// Runs every frame after the turn loop, so viewers follow the latest entity state even
        /// when no turn ran.
        /// </summary>
        protected virtual void UpdateView()
        {
            // creating viewer for each entity
            for (int i = 0; i < entities.Count; i++)
            {
                Entity entity = entities[i];
                if (!entityViewersByID.ContainsKey(entity.ID))
                {
                    EntityViewer viewer = InstantiateEntityViewer(entity);
                    entityViewersByID.Add(entity.ID, viewer);
                    entityViewers.Add(viewer);
                }
                // Every viewer, including one just created, is updated each frame.
                entityViewersByID[entity.ID].UpdateViewer();
            }
            // removing viewer without entity
            for (int i = 0; i < entityViewers.Count; i++)
            {
                EntityViewer viewer = entityViewers[i];
                // A viewer is dropped once its entity ID is no longer registered. The local viewer
                // variable still holds it after RemoveAt, and i-- keeps the next viewer, shifted
                // into slot i, from being skipped.
                if (!entitiesByID.ContainsKey(viewer.Entity.ID))
                {
                    viewer.RemoveFromGame();
                    entityViewers.RemoveAt(i);
                    entityViewersByID.Remove(viewer.Entity.ID);
                    i--;
                }
            }
        }

        protected virtual EntityViewer InstantiateEntityViewer(Entity entity)
        {
            if (entityViewerPfbsByType == null)
            {
                entityViewerPfbsByType = new Dictionary<string, UnityEngine.GameObject>();
                for (int s = 0; s < entityViewerPfbs.Length; s++)
                {
                    EntityViewerPfb entityViewerPfb = entityViewerPfbs[s];
                    // A duplicate entityType in the inspector array throws on Add.
                    entityViewerPfbsByType.Add(entityViewerPfb.entityType, entityViewerPfb.prefab);
                }
            }

            string entityType = entity.GetType().Name;

            UnityEngine.GameObject viewerPfb = null;

            // A player-specific prefab is preferred. For example, a Soldier entity of player 2
            // first looks up "SoldierP2" and falls back to "Soldier"; a missing fallback throws
            // KeyNotFoundException.
            string playerSpecificViewerType = entityType + "P" + entity.PlayerID;
            if (entityViewerPfbsByType.ContainsKey(playerSpecificViewerType))
            {
                viewerPfb = entityViewerPfbsByType[playerSpecificViewerType];
            }
            else
            {
                viewerPfb = entityViewerPfbsByType[entityType];
            }

            // The viewer is placed at the parent position plus the entity position, converted with
            // the same 1000 argument the viewer uses, and SetParent then keeps that world
            // position.
            UnityEngine.GameObject viewerGO = GameObjectPoolManager.Instance.Instantiate(viewerPfb, entityViewersParentTfm.position + entity.Position.ToVector3(1000), Quaternion.identity, null);
            UnityEngine.Transform viewerTfm = viewerGO.GetComponent<UnityEngine.Transform>();
            viewerTfm.SetParent(entityViewersParentTfm);
            EntityViewer viewer = viewerGO.GetComponent<EntityViewer>();

            viewer.Init(entity);

            return viewer;
        }

        #endregion

        /// <summary>
        /// Adds a new action at current turn +1.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        private void AddNewAction<T>() where T : Action
        {
            // Schedules the action for the next turn, so ExecuteActions runs it when CurrentTurn
            // next increments.
            T action = Activator.CreateInstance<T>();
            action.Init(CurrentTurn + 1);
            actions.Add(action);
        }



        #region Save

        private void AddSavedAction(Type actionType, int turn)
        {
            // The type needs a public parameterless constructor, and the as-cast gives null for a
            // type that is not an Action.
            Action action = Activator.CreateInstance(actionType) as Action;

            action.Init(turn);
            actions.Add(action);
        }

        private void SaveActions()
        {
            StringBuilder serializationBuilder = new StringBuilder();
            foreach (Action action in actions)
            {
                serializationBuilder.Append(action.Serialize());
                // Every action ends with the separator, including the last one, and Awake ignores
                // the empty entry this leaves.
                serializationBuilder.Append(actionSerialSeparator);
            }

            save.SaveActions(serializationBuilder.ToString());
        }
        private void ClearSavedActions()
        {
            save.ClearSavedActions();
        }


        #endregion

        #region RNG Helper

        public long GetRandomValue(long min, long max)
        {
            // The upper bound is made inclusive. For the long version, the 8 random bytes modulo
            // the range size, made positive with Abs, fall in 0 to range - 1, so min 0 and max 9
            // give 0 to 9.
            max += 1;
            byte[] bytes = new byte[8];
            randomizer.NextBytes(bytes);
            long i = BitConverter.ToInt64(bytes, 0);
            return System.Math.Abs(i % (max - min)) + min;
        }

        public int GetRandomValue(int min, int max)
        {
            max += 1;
            // Random.Next excludes its upper bound, so GetRandomValue(1, 6) calls Next(1, 7) and
            // returns 1 to 6. The randomizer exists only after StartGame.
            return randomizer.Next(min, max);
        }


        /// <summary>
        /// Randomize according to faceCount.
        /// </summary>
        /// <param name="maxValue">Maximum value considered a success.</param>
        /// <param name="faceCount">Maximum random value, inclusive.</param>
        /// <returns></returns>
        public bool RollDice(int maxValue, int faceCount)
        {
            // Succeeds when the roll is at most maxValue, so RollDice(3, 6) succeeds on 1, 2 or 3.
            return GetRandomValue(1, faceCount) <= maxValue;
        }

        #endregion
    }
}
