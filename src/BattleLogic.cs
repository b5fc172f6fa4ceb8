/*
 * Runs one battle: it holds the registered players and units, drives a table of GameState objects
 * through a switch-and-stack state machine, and advances a game clock. In multiplayer that clock
 * comes from network time instead of frame time. Each Update ticks the active state, lets it
 * decide whether players and powers tick, then moves the clock; accumulated time is drained in
 * fixed steps that invoke the static GameFixedUpdate hook. Units are created and destroyed through
 * the battle handler, while RegisterUnit and UnregisterUnit keep the id table and raise the unit
 * events. Start must run before any state switch, as it builds the state table and stack.
 */
using DG.Tweening;
using PrivoTro.DragonFire.PowerSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace PrivoTro.DragonFire
{
    public class BattleLogic : MonoBehaviour
    {

        public delegate void UnitAdd(Unit unit);

        public delegate void UnitDestroy(Unit unit);

        public delegate void UnitKilled(Unit unit);

        public delegate void GameFixedUpdateDelegate();

        public const int ManaAccelerationBattleTime = 2 * 60;

        /// <summary>
        /// Static and initialised to an empty lambda, so FixedUpdateInternal can invoke it without
        /// a null check; because it is static, subscribers stay attached across BattleLogic
        /// instances.
        /// </summary>
        public static GameFixedUpdateDelegate GameFixedUpdate = () => { };

        [HideInInspector]
        public GameState.State CurrentState;

        public PowerHandler powerHandler;

        [HideInInspector]
        public TargetAcquirer targetAcquirer;

        [HideInInspector]
        public PowerVisualizer powerVisualizer;

        /// <summary>
        /// Keyed by the int value of GameState.State and filled by PopulateStates in Start; several
        /// keys may map to separate GameStateBattle instances.
        /// </summary>
        Dictionary<int, GameState> States;

        /// <summary>
        /// States saved by PushState and restored by PopState; the top is the state the next
        /// PopState returns to.
        /// </summary>
        Stack<GameState.State> stateStack;

        /// <summary>
        /// Null until pathfindingIsEnabled first probes the NavMesh, then cached for the lifetime
        /// of this object.
        /// </summary>
        bool? _pathfindingIsEnabled;

        /// <summary>
        /// Newest first, because DestroyUnit inserts each entry at index 0.
        /// </summary>
        public List<RecentlyDied> lastDiedUnits;

        public event UnitAdd OnUnitCreation;

        public event UnitDestroy OnUnitDestruction;

        public event UnitKilled OnUnitKilled;


        public Level Level { get; protected set; }

        public GameState ActiveState
        {
            get
            {
                // State.None has value 0 and no entry in States, so it reads as having no active
                // state.
                if (CurrentState == 0)
                {
                    return null;
                }

                return States[(int) CurrentState];
            }
        }

        public System.Random Rand { get; private set; }

        public Player LocalPlayer
        {
            get { return GetPlayerForTeam(LocalTeam); }
        }

        public Player OpponentPlayer
        {
            get { return LocalPlayer.GetPlayerForSide(Side.Enemy); }
        }

        public Dictionary<int, Player> players = new Dictionary<int, Player>();

        public Dictionary<int, Unit> units = new Dictionary<int, Unit>();

        public Team LocalTeam { get; private set; }

        public bool bossOnBattleField
        {
            get { return _bossOnBattleField; }
            protected set
            { 
                _bossOnBattleField = value;
            }
        }
        /// <summary>
        /// Starts true; only this class or a subclass can change it.
        /// </summary>
        private bool _bossOnBattleField = true;

        public bool pathfindingIsEnabled
        {
            get
            {
                if (_pathfindingIsEnabled == null)
                {
                    // Probes only once, by asking for a path from Vector3.one to itself over all
                    // areas (mask -1); any status other than PathInvalid is taken to mean a usable
                    // NavMesh.
                    var path = new NavMeshPath();
                    NavMesh.CalculatePath(Vector3.one, Vector3.one, -1, path);
                    _pathfindingIsEnabled = path.status != NavMeshPathStatus.PathInvalid;
                }

                return _pathfindingIsEnabled.Value;
            }
        }

        protected BattleHandler battleHandler
        {
            get
            {
                return BattleField.Instance.handler;                
            }
        }

        private bool pvp
        {
            get
            {
                return LevelLoader.gameSettings.Mode == GameMode.MultiPlayer;
            }
        }

        private MemDouble _pvpStartTime;

        public double pvpStartTime
        {
            get { return (double)_pvpStartTime; }
            private set
            {
                _pvpStartTime = value;
            }
        }
        private float? _gameTime;

        public float gameTime
        {
            get
            {
                return _gameTime ?? 0;
            }
            private set
            {
                // In multiplayer the assigned value is ignored: the first assignment fixes
                // pvpStartTime, and every assignment recomputes game time as network time elapsed
                // since then, so clients share one clock.
                if (pvp)
                {
                    if (_gameTime == null)
                    {
                        // The battle handler must implement IProvidesPvpMatchStartTime, or this
                        // cast throws InvalidCastException.
                        var handler = (IProvidesPvpMatchStartTime)BattleField.Instance.handler;

                        // -1 means the handler has no match start time; the clock then starts from
                        // the current network time instead of the match start plus
                        // PvPGameStateStarting.matchStartTimeDelay.
                        if (handler.getMatchStartTime != -1)
                        {
                            pvpStartTime = NetworkTime.AddTo(handler.getMatchStartTime, PvPGameStateStarting.matchStartTimeDelay);
                        }
                        else
                        {
                            pvpStartTime = NetworkTime.time;
                        }
                    }

                    _gameTime = (float)NetworkTime.GetTimePassedSince(pvpStartTime);
                }
                else
                {
                    _gameTime = value;
                }

            }
        }

        private MemFloat _previousGameTime;

        public float previousGameTime
        {
            get { return _previousGameTime; }
            private set { _previousGameTime = value; }
        }

        public float deltaTime
        {
            get
            {
                if (_gameTime != null)
                {
                    // Time the clock moved since previousGameTime, floored at 0 so a backward
                    // network correction never gives a negative step: 10.00 to 10.02 gives 0.02,
                    // and 10.02 to 10.01 gives 0.
                    return Mathf.Max(_gameTime.Value - (float)_previousGameTime, 0);
                }
                else
                {
                    // Before StartGame assigns the clock, every step is 0.
                    return 0f;
                }
            }
        }

        public void SetLocalTeam(Team team)
        {
            LocalTeam = team;
        }

        protected virtual void Awake()
        {
            powerHandler = new PowerHandler();
            targetAcquirer = gameObject.GetComponent<TargetAcquirer>();
            powerVisualizer = gameObject.GetComponent<PowerVisualizer>();
        }

        protected virtual void OnDestroy()
        {
            powerHandler.OnDestroy();
        }

        protected virtual void Start()
        {
            // Seeded from the current milliseconds cast to int, so each battle gets a different
            // sequence; CardList.Shuffle draws from this generator.
            Rand = new System.Random((int) CurrentMillis.Millis);
            States = PopulateStates();
            stateStack = new Stack<GameState.State>();
            lastDiedUnits = new List<RecentlyDied>();
            
            Rand = new System.Random((int)CurrentMillis.Millis);
            
            // SetupLevel runs after the tables exist, since WebLevel receives this object; the
            // first switch then goes from None to Starting, so no StateEnd is called.
            Level = SetupLevel();

            SwitchState(GameState.State.Starting);
        }

        /// <summary>
        /// Overridable state table. BossEntrance and Cutscene get their own GameStateBattle
        /// instances, whose CurrentState reports Battle; MovingBattle and Defeated have no entry.
        /// </summary>
        protected virtual Dictionary<int, GameState> PopulateStates()
        {
            var States = new Dictionary<int, GameState>();

            States.Add((int) GameState.State.Starting, new GameStateStarting(this));
            States.Add((int) GameState.State.Battle, new GameStateBattle(this));
            States.Add((int) GameState.State.AdvanceLevel, new GameStateAdvanceLevel(this));
            States.Add((int) GameState.State.Paused, new GameStatePaused(this));
            States.Add((int) GameState.State.Finished, new GameStateFinished(this));
            States.Add((int) GameState.State.BossEntrance, new GameStateBattle(this));
            States.Add((int) GameState.State.Cutscene, new GameStateBattle(this));

            return States;
        }

        public void SwitchState(GameState.State newState)
        {
            // newState must be a key added by PopulateStates, or this lookup throws
            // KeyNotFoundException. Instances are compared, not enum values, so switching from
            // Battle to BossEntrance still runs StateEnd and StateStart.
            if (ActiveState == States[(int) newState])
            {
                Debug.Log("Already in state " + newState);
                return;
            }

            Debug.Log("Switching from " + ActiveState + " to " + newState);

            if (ActiveState != null)
            {
                ActiveState.StateEnd();
            }

            // CurrentState changes between the two calls, so ActiveState is the old object for
            // StateEnd and the new one for StateStart.
            CurrentState = newState;

            if (ActiveState != null)
            {
                ActiveState.StateStart();
            }

            

            // Broadcast after StateStart, so listeners see a state that has already started.
            Messenger<GameState.State>.Broadcast("GameStateChanged", newState);
        }

        /// <summary>
        /// Replaces the state at the top of the stack, which is the one the next PopState
        /// returns.
        /// </summary>
        public void SwitchPushedState(GameState.State newPushedState)
        {
            if (stateStack.Count < 1)
            {
                Debug.LogWarning("Cannot switch pushed state, no states in stack");
                return;
            }

            stateStack.Pop();
            stateStack.Push(newPushedState);
        }

        public void PushState(GameState.State newState)
        {
            // Saves the current state so the matching PopState returns to it; nested pushes unwind
            // last in, first out.
            stateStack.Push(CurrentState);
            SwitchState(newState);
        }

        public void PopState()
        {
            if (stateStack.Count == 0)
            {
                Debug.LogError("Tried to pop state from empty stack!");
                return;
            }

            GameState.State returnState = stateStack.Pop();
            SwitchState(returnState);
        }

        protected virtual Level SetupLevel()
        {
            try
            {
                return new WebLevel(this, LevelLoader.gameSettings.Level);
            }
            catch (Exception e)
            {
                // When the level cannot be built, the error is logged, MapScene is loaded and
                // Level stays null, which Update checks before reading the scroll offset.
                Debug.Log("Failed to start game because of " + e);
                LevelLoader.LoadScene("MapScene");
            }
            return null;
        }

        public void RegisterPlayer(Player player)
        {
            Debug.Log("Registered team " + player.Team + " player " + player);
            // One player per team: registering another player for the same team replaces the
            // first.
            players[(int) player.Team] = player;

            Messenger<Player>.Broadcast("RegisteredPlayer", player);
        }
        
        public void StartGame()
        {            
            Messenger<int>.Broadcast("StartGame", Level.Id, MessengerMode.REQUIRE_LISTENER);

            // Assigning 0 starts the clock, after which deltaTime can be non-zero; in multiplayer
            // this first assignment fixes pvpStartTime.
            gameTime = 0;
        }

        public Player GetPlayerForTeam(Team team)
        {
            if (!players.ContainsKey((int)team))
            {
                Debug.LogWarning("Player for team " + team + " not registered");
                return null;
            }

            return players[(int)team];
        }

        public Unit GetCharacter(int id)
        {
            Unit character;
            // Unlike GetAnyCharacter, returns null for units that are registered but not ready to
            // play or not targetable.
            if (units.TryGetValue(id, out character) && character.isReadyToPlay && character.canBeTargeted)
            {
                return character;
            }

            return null;
        }

        public Unit GetAnyCharacter(int id)
        {
            Unit unit;
            if (units.TryGetValue(id, out unit))
            {
                return unit;
            }

            return null;
        }

        public IEnumerable<Unit> GetCharactersForTeam(Team team)
        {
            // Includes dead units, unlike GetNumberOfCharactersForTeam, which counts only alive
            // ones; the result is a new list, so units can change while callers use it.
            var characters = new List<Unit>();

            foreach (var unit in units)
            {
                var character = unit.Value;
                if (character.team == team)
                {
                    characters.Add(character);
                }
            }

            return characters;
        }
        
        public int GetNumberOfCharactersForTeam(Team team)
        {
            return units.Values.Count(unit => unit.team == team && unit.alive);
        }

        public virtual void AddUnit(Card card, Vector3 position, Team team, bool hero = false, int level = -1, int parentId = -1, int unitSetupBitmask = 0)
        {
            // Creation is handed to the battle handler; a null card or null card config only logs
            // an error.
            if (card != null && card.config != null)
            {
                battleHandler.CreateUnit(card, team, position, hero, level, parentId, unitSetupBitmask);
            }
            else
            {
                Debug.LogError("Missing card");
            }
        }        

        public void RegisterUnit(Unit unit)
        {
            // Overwrites any unit already stored under the same id. For a hero the team's player
            // must already be registered, since GetPlayerForTeam returns null otherwise.
            units[unit.id] = unit;

            if (unit.isHero)
            {
                GetPlayerForTeam(unit.team).RegisterHero(unit);
            }

            if (OnUnitCreation != null)
            {
                OnUnitCreation(unit);
            }
        }

        public void AddProjectile(Unit shooter, Unit target, Vector3 startPosition, Vector3 targetPosition, ProjectileConfig config, int shooterDamage, AOEAttackType AOEType, int AOEDamage, float AOERadius)
        {
            battleHandler.CreateProjectile(shooter, target, startPosition, targetPosition, config, shooterDamage, AOEType, AOEDamage, AOERadius);
        }

        public virtual void DestroyUnit(Unit unit)
        {
            // Unregisters first, so OnUnitDestruction fires before the handler destroys the unit.
            UnregisterUnit(unit);

            int unitCardId = unit.card.config.Id;

            // A death is recorded only when the local player's meta data has a card with this id,
            // whichever team the unit was on; the entry goes to the front.
            if (LocalPlayer.MetaPlayer.FindCard(unitCardId) != null)
            {
                lastDiedUnits.Insert(0, new RecentlyDied(unitCardId, unit.team, unit.position, unit.CharacterConfig.Tags));
            }

            battleHandler.DestroyUnit(unit);
        }

        public void RemoveUnitFromDiedList(Unit unit)
        {
            // Walks backwards so RemoveAt does not shift entries not yet visited; every entry with
            // this card id is removed, not only the newest.
            for (int index = lastDiedUnits.Count-1; index >=0 ; index--)
            {
                if (lastDiedUnits[index].cardId == unit.card.config.Id)
                {
                    lastDiedUnits.RemoveAt(index);
                }
            }
        }

        public void ReviveDeadUnit(RecentlyDied deadUnit)
        {
            // Removes only the first entry equal to deadUnit.
            lastDiedUnits.Remove(deadUnit);
        }

        public void DestroyProjectile(Projectile projectile)
        {
            battleHandler.DestroyProjectile(projectile);
        }

        public void UnregisterUnit(Unit unit)
        {
            units.Remove(unit.id);

            if (OnUnitDestruction != null)
            {
                OnUnitDestruction(unit);
            }
        }

        public void RegisterKilledUnit(Unit unit)
        {
            if (OnUnitKilled != null)
            {
                OnUnitKilled(unit);
            }
        }

        protected virtual void Update()
        {
            if (ActiveState != null)
            {
                // The state ticks first and may switch state, so the checks below read the
                // possibly new ActiveState; players and powers get the same delta as the state.
                ActiveState.Tick(deltaTime);

                if (ActiveState.TickGame)
                {
                    TickGame(deltaTime);
                }

                // Saved before the clock advances, so next frame's deltaTime is exactly this
                // frame's advance. In multiplayer the += only triggers the setter, which
                // recomputes from network time.
                previousGameTime = gameTime;

                if (ActiveState.TickGameTime)
                {
                    gameTime += Time.deltaTime;
                }
            }

            // Runs even without an active state; in multiplayer it accumulates game-clock time
            // rather than frame time, so fixed steps follow the shared clock.
            UpdateReferenceTime();

            if (Level != null)
            {
                BattleField.Instance.battleAreaBounds.scrollOffset = Level.ScrollOffset;
            }
        }

        private void FixedUpdate()
        {
            // Drains the accumulator in whole fixedDeltaTime steps and carries the remainder: 0.05
            // with a 0.02 step runs two steps and keeps 0.01. A long frame can run several steps
            // in one call.
            while (referenceTime >= Time.fixedDeltaTime)
            {
                FixedUpdateInternal();
                referenceTime -= Time.fixedDeltaTime;
            }
        }
        
        protected virtual void FixedUpdateInternal()
        {
            GameFixedUpdate();
        }

        private void TickGame(float delta)
        {
            // Every registered player ticks before the power handler does.
            foreach (var player in players.Values)
            {
                player.Tick(delta);
            }

            powerHandler.Tick(delta);
        }

        public virtual void SetResults(BattleResults results)
        {           
            // Stores the results together with the current frame rate, truncated to int.
            battleHandler.battleData.SetEndBattleData(results, (int)BattleField.Instance.fpsCounter.fps);
        }

        public Unit FindUnit(int cardId, Team team, bool onlyVisible = false)
        {
            // First match in dictionary order; with onlyVisible set, units that are not visible
            // are skipped.
            return units.Values.FirstOrDefault(unit => unit.card.config.Id == cardId && unit.team == team && (!onlyVisible || (onlyVisible && unit.isVisible)));
        }

        /// <summary>
        /// Seconds owed to fixed steps; UpdateReferenceTime fills it and FixedUpdate drains it.
        /// </summary>
        float referenceTime;

        void UpdateReferenceTime()
        {
            if (pvp)
                referenceTime += deltaTime;
            else
                referenceTime += Time.deltaTime;
        }

        public void ResetFixedUpdateTimer()
        {
            // Drops pending fixed steps and lines previousGameTime up with the clock, so the next
            // deltaTime counts only time after this call.
            referenceTime = 0;
            previousGameTime = gameTime;
        }
    }
}
