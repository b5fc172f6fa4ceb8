/*
 * Runs one battlefield character from setup to removal. Its stats sit in an object array indexed
 * by the Property enum, and the typed getters and setters wrap that array. Each frame, Update runs
 * bound checks, health loss, damage display, power effects, aura radius checks, state debouncing,
 * animation, shadow placement and scaling, in that order. Animation triggers and animation ends
 * move the unit between States. SetupUnit must run before any of this: it resolves the Card,
 * builds physics radii, properties, animation handler, UI pieces, powers and tags, then registers
 * with the battle logic. Other systems hear about spawns, damage, deaths, radius changes and
 * animation events through static callback delegates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Implements IAnimatedObject, so the animation handler can report changes that
	/// OnAnimationChanged filters by reference. It also implements IGearDataSource. Most of those
	/// explicit members read the owning team's MetaPlayer through the battle logic on every call,
	/// so a team switch changes what they report.
	/// </summary>
	public class Unit : MonoBehaviour, IAnimatedObject, IGearDataSource
	{
        /// <summary>
        /// Returns the owner's active gear list. When no hero weapon is stored in the properties,
        /// entries in the weapon slot are filtered out into a new list.
        /// </summary>
        List<GearConfig> IGearDataSource.GetGearConfig()
        {
            Player player = logic.GetPlayerForTeam(team);
            // SetupProperties stores null for ActiveHeroWeapon. Until something stores a Weapon
            // there, the filtered branch runs.
            Weapon activeWeapon = GetProperty<Weapon>(Property.ActiveHeroWeapon);

            if(activeWeapon == null) {
                //Don't show weapon skins for default wep weapons
                return player.MetaPlayer.ActiveGear
                    .Filter(g => g.slot != GearType.Weapon)
                    .ToList();
            }
            else {
                return player.MetaPlayer.ActiveGear;
            }
        }

        /// <summary>
        /// Like the members around it, this looks up the Player for the unit's current team each
        /// time instead of caching it.
        /// </summary>
        List<AvatarPieceConfig> IGearDataSource.GetAvatarCustomization()
        {
            Player player = logic.GetPlayerForTeam(team);
            
            return player.MetaPlayer.AvatarCustomization;
        }

        Color IGearDataSource.GetSkinColor()
        {
            Player player = logic.GetPlayerForTeam(team);
            return player.MetaPlayer.skinColor;
        }

        Gender IGearDataSource.GetGender()
        {
            Player player = logic.GetPlayerForTeam(team);
            return player.MetaPlayer.gender;
        }

        bool IGearDataSource.ShouldPrewarm()
        {
            //Units all do some upfront prewarming
            return true;
        }

        /// <summary>
        /// Per-gear customization comes from the owner's MetaPlayer and is keyed by the gear id
        /// string passed in.
        /// </summary>
        GearCustomizationData IGearDataSource.GetGearCustomization(string gearId)
        {
            Player player = logic.GetPlayerForTeam(team);
            return player.MetaPlayer.GetGearCustomizationData(gearId);
        }

        ItemId IGearDataSource.GetAvatarPieceColor(GearType forType)
        {
            Player player = logic.GetPlayerForTeam(team);
            return player.MetaPlayer.GetAvatarPieceColorCustomization(forType);
        }

        #region Callbacks

        /// <summary>
        /// Handleable properties for units
        /// </summary>
        public enum Property
        {
            /// <summary>
            /// Each member indexes the properties array. Count must stay the last member because it
            /// sizes that array, so new properties go before it.
            /// </summary>
            MaxHealth,
            /// <summary>
            /// SetupProperties stores this as a MemInt2. Writes go through SetPropertyValue, which
            /// also runs UpdateProperty to recompute alive.
            /// </summary>
            HitPoints,
            /// <summary>
            /// Amount subtracted by LoseHealthOverTime each time the whole-second part of
            /// Time.fixedTime changes. Negative values are clamped to zero before use.
            /// </summary>
            HitPointLoss,
            Damage,
            AOERadius,
            ChargedPowerCharge,
            ChargedPowerRegenRate,
            KnockbackImpulse,
            KnockbackAngleDeg,
            HasProjectile,
            AttackRange,
            AgroRangeMultiplyer,
            Projectile,
            ActiveHeroWeapon,
            TimeInBetweenAttacks,
            /// <summary>
            /// Id of the unit that spawned this one. A negative value on a non-boss, non-hero unit
            /// makes SetupUnit hide the body until Activate shows it.
            /// </summary>
            ParentId,
            AttackCounter,
            ThreatFactor,
            ChargedPowerUseCounter,
            /// <summary>
            /// Starts at -1 and takes the attacker id of the first damage that leaves the unit not
            /// alive.
            /// </summary>
            KillerId,
            Count,
        }

        /// <summary>
        /// CurrentState holds the state the logic asked for. CurrentAnimationState is what
        /// animation and GetState see; for Attacking, AttackingWhileHurt, Hurt and Walking it can
        /// lag behind because of debouncing in UpdateState.
        /// </summary>
        public enum State : byte
        {
            Standing,
            Walking,
            Hurt,
            Attacking,
            AttackingWhileHurt,
            Dying,
            Superpower,
            EnteringLevel,
            RunAway,
            RunToNextStage,
            LeaveBehind,
            CastCard,
            CastSpell,
            Spawning,
            Victory,
            StandingStill,
            Flying,
        }

        /// <summary>
        /// Bits are read from the int unitSetupBitmask passed to SetupUnit and tested with bitwise
        /// AND, so several can be combined.
        /// </summary>
        [Flags]
        public enum UnitSetupBitmask
        {
            None        = 0,
            Revived     = 1 << 0,
            Replace     = 1 << 1,
            Mindcontrolled  = 1 << 2,
        };

        /// <summary>
        /// Delegate signatures for the static callback fields below. Those fields are static, so
        /// each one fires for every Unit, and handlers must compare the unit argument themselves,
        /// as UnitLandedHandler does.
        /// </summary>
        public delegate void UnitAnimationCompletedDelegate(Unit unit, string animation);
        public delegate void UnitAnimationEndedDelegate(Unit unit, string animation);
        public delegate void UnitAnimationStartedDelegate(Unit unit, string animation);
        public delegate void UnitAnimationTriggerDelegate(Unit unit, string animation, string trigger);
        public delegate void UnitAttackedDelegate(Unit attacker, Unit target, int damageDone);
        public delegate void UnitCharacterChanged(Unit unit);
        public delegate void UnitDamagedDelegate(Unit target, int damageDone);
        public delegate void UnitDelegate(Unit unit);
        public delegate void UnitInRadius(Unit sourceUnit, Unit targetUnit, float radius);
        public delegate void UnitKillshotDelegate(IEnumerable<Unit> attackers, Unit target);
        public delegate void UnitPowerDelegate(Unit unit, PowerSystem.Power power);
        public delegate void UnitSpawnedDelegate(Unit unit, Unit parent);
        public delegate void UnitTargetReach(Unit sourceUnit, Unit targetUnits);

				/// <summary>
				/// Cleared in SetupUnit. Set on the first GameFixedUpdate in which the unit is
				/// ready to play and its physics body reports ground contact, which is also when
				/// OnUnitLandedCallbacks fires.
				/// </summary>
				public bool unitHasLanded	{ get; private set; }

        /// <summary>
        /// Squared-distance threshold between the current and target scale below which
        /// UpdateCharacterScaling snaps to the target and moves to the next queued entry.
        /// </summary>
        private const float scalingDoneMargin = 0.007f;
        /// <summary>
        /// Activate queues a scale-up of x and y to this factor, then a return to one, so the unit
        /// pops when it appears.
        /// </summary>
        private const float spawnPopScale = 1.2f;
        /// <summary>
        /// Fraction of the remaining scale gap closed on each Update call, so the pop length counts
        /// frames, not seconds.
        /// </summary>
        private const float spawnPopScaleSpeed = 0.17f;

        /// <summary>
        /// Minimum gameTime between accepted facing changes in SetDirection, unless force is
        /// passed.
        /// </summary>
        private readonly float TimeBetweenDirectionChange = 0.2f;

        /// <summary>
        /// Length of the sliding window of requested directions. SetDirection faces the direction
        /// with the most votes inside it.
        /// </summary>
        private readonly int DirectionHistorySize = 10;
        
        /// <summary>
        /// Fields without an empty-lambda initializer are invoked directly on some paths, for
        /// example Activate and CheckUnitsInRadius. A subscriber must be attached before those
        /// paths run.
        /// </summary>
        public static UnitDelegate OnUnitDiedCallbacks;
        public static UnitCharacterChanged OnUnitCharacterChanged;
        public static UnitDelegate OnUnitBeforeDestroyCallbacks = a => { };
        public static UnitAnimationStartedDelegate OnUnitAnimationStartedCallbacks = (a, b) => { };
        public static UnitAnimationTriggerDelegate OnUnitAnimationTriggerCallbacks = (a, b, c) => { };
        public static UnitAnimationEndedDelegate OnUnitAnimationEndedCallbacks = (a, b) => { };
        public static UnitAnimationCompletedDelegate OnUnitAnimationCompletedCallbacks = (a, b) => { };
        public static UnitSpawnedDelegate OnUnitSpawnedCallbacks;
        public static UnitAttackedDelegate OnUnitAttackedCallbacks;
        public static UnitDamagedDelegate OnUnitDamagedCallbacks;
        public static UnitInRadius OnUnitEnteredRadiusCallbacks;
        public static UnitInRadius OnUnitLeftRadiusCallbacks;
        public static UnitTargetReach OnUnitTargetReachedCallbacks;
        public static UnitTargetReach OnUnitTargetOverriddenCallbacks;
        public static UnitKillshotDelegate OnUnitKillshotCallbacks = (a, b) => { };
        public static UnitPowerDelegate OnUnitPowerCallbacks = (a, b) => { };
        public static UnitDelegate OnUnitLandedCallbacks = (a) => { };
        public static UnitDelegate OnUnitSwitchTeamCallbacks = (a) => { };
        #endregion
        
        #region serialized members
        /// <summary>
        /// Static and shared by every unit. When false, SetupHealthBar skips the small HP bar for
        /// bosses and heroes; their battle health bar message is still sent.
        /// </summary>
        public static bool ShowHealthBarOnHero = true;
        
        #endregion
        
        #region non-serialized members

        /// <summary>
        /// gameTime of the last accepted facing change. CleanDirectionHistory resets it to 0, so
        /// the next vote can change facing at once.
        /// </summary>
        private float lastDirectionChangeTime = 0f;

        /// <summary>
        /// Recent requested directions, at most DirectionHistorySize long. Forced calls and state
        /// switches clear it.
        /// </summary>
        private Queue<Direction> directionHistory = new Queue<Direction>();

        /// <summary>
        /// Vote count per direction, indexed by (int)Direction. It is kept in step with
        /// directionHistory on every enqueue and dequeue.
        /// </summary>
        private int[] averageDirection = new int[4];
        
        #region constant values
         
        public static readonly float GlobalRadiusAddition = 0.2f;
        
        public static readonly float TimeBetweenWalkAndStandState = 0.2f;

        #endregion
        
        #region runtime properties

        /// <summary>
        /// Seeded from the millisecond part of the wall clock (0 to 999), so sequences differ
        /// between runs.
        /// </summary>
        public PlayerRandom random = new PlayerRandom(DateTime.Now.Millisecond, -1);
        
        public UnitData data;
        public float spawnHeight = 0f;
        public Vector3 cardCastPosition = new Vector3();

        /// <summary>
        /// One slot per Property. Slots hold boxed structs, MemType wrappers or reference objects;
        /// unset slots stay null, and the typed getters read that as default.
        /// </summary>
        private object[] properties = new object[(int)Property.Count];

        //Key represents unit id, value represents attack value to the unit. Does not necessarily represent damages, but damages are used
        private Dictionary<MemInt, MemInt> incomingAttacks = new Dictionary<MemInt, MemInt>();

        public float dragMultiplier = 7f;

        public float volume = 1f;

        /// <summary>
        /// Set when an animation whose name contains BossEntrance completes or ends. While false,
        /// GetAnimationOverride keeps returning the entrance animation.
        /// </summary>
        private bool bossEntranceComplete = false;

        public Card card;

        public PowerSystem.TargetFilter targetFilter = new PowerSystem.TargetFilter();

        private Team _team;

        /// <summary>
        /// Key into logic.units and into other units' incomingAttacks tables.
        /// </summary>
        public int id;
        /// <summary>
        /// Set by SetupUnit. isReadyToPlay requires it, and OnDestroy skips its cleanup while it is
        /// false.
        /// </summary>
        public bool initialized;

        /// <summary>
        /// Static minimum interval, in Time.fixedTime seconds, before CurrentAnimationState may
        /// adopt the state again. Index order must match the stateIndex values in UpdateState:
        /// Attacking 0, AttackingWhileHurt 1, Hurt 2, Walking 3.
        /// </summary>
        public static float[] stateDeboundingTimeouts = new float[]
        {
            0.2f, // UnitState.Attacking
            0.2f, // UnitState.AttackingWhileHurt
            0.2f, // UnitState.Hurt
            0.2f, // UnitState.Walking
        };

        /// <summary>
        /// Time.fixedTime at which each debounced state was last adopted by the animation state.
        /// Same indexing as stateDeboundingTimeouts.
        /// </summary>
        public float[] stateDebounding = new float[4];

        /// <summary>
        /// Created only in debug builds at the end of SetupUnit, so every use checks for null.
        /// </summary>
        public UnitStateHistory unitStateHistory;

        /// <summary>
        /// Maps each aura radius to the ids of the units currently inside it. It stays null unless
        /// the card has enabled EnteredRadius powers, and hasOnEnterRadiusPower tests exactly that.
        /// </summary>
        private Dictionary<float, HashSet<int>> unitsInRadius;

        // graphics
        public GameObject shadow;
        public GameObject body;
        public GameObject visualRoot;
        public Vector3 visualRootOffset = Vector3.zero;
        public float sourceHeight = 0f;
        public State CurrentState = State.Standing;
        public State CurrentAnimationState = State.Standing;
        /// <summary>
        /// Whole second of Time.fixedTime at which LoseHealthOverTime last applied its loss.
        /// </summary>
        private uint hitPointLossTick = 0;
        /// <summary>
        /// When true, the end of a Death animation does not call handler.HandleDestroy, so the body
        /// stays.
        /// </summary>
        public bool keepCorpse = false;

        /// <summary>
        /// Damage summed by AccumulateDamage since the last CheckHealth. It is shown as one
        /// floating number, then reset to zero.
        /// </summary>
        private int accumulatedDamage;

        /// <summary>
        /// Holds the flag from the latest AccumulateDamage call, not an OR of every call in the
        /// frame.
        /// </summary>
        private bool showBloodEffect = false;

        public HeroHandler heroHandler = null;

        /// <summary>
        /// Attackers set this in TryToAttack. While it is true, Update reruns DoKillshotTest, which
        /// clears it when no attacks remain or after a killshot is reported.
        /// </summary>
        public bool doKillshotChecking = false;

        /// <summary>
        /// Reused buffer: keys are collected here first because incomingAttacks cannot be changed
        /// while its keys are being enumerated.
        /// </summary>
        private List<int> removeKeysKillshotChecking = new List<int>(); // Garbage collection optimization

        /// <summary>
        /// Number of equal parts MaxHealth is split into. Heal cannot raise HitPoints past the top
        /// of the active part; 1 means the whole bar.
        /// </summary>
        private int hitPointSections 						= 1;

        /// <summary>
        /// Handle of the zero speed multiplier that holds the unit still during a pre-attack delay.
        /// The bool next to it prevents adding that multiplier twice.
        /// </summary>
        private SpeedMultiplier attackDelay;
        private bool hasAttackDelaySpeedMultiplayer = false;

				public HealthBar healthbar;

				/// <summary>
				/// Zero-based health-bar section that Heal uses to cap healing.
				/// </summary>
				public int activeHealthBarSection = 0;

        public bool hasChargedPower;
        public bool hasChargedPowerAutomatic;
        /// <summary>
        /// Compared with ChargedPowerUseCounter. It is Int32.MaxValue when the trigger has no
        /// ChargedPowerMaxUseCounter parameter, and 0 when the unit has no charged power.
        /// </summary>
        public int maxChargedPowerUse;
        /// <summary>
        /// Makes the ChargeActivate effect spawn once per charge cycle. ActivateSuperPower clears
        /// it.
        /// </summary>
        private bool isChargeActivateFXfired;

        /// <summary>
        /// Filled in Awake. The position property reads it instead of calling transform each time.
        /// </summary>
        private Transform cachedTransform;

        public PowerSystem.Power chargedPower;
        public PowerSystem.Power spawnPower;
        public PowerSystem.Power deathPower;

        private Coroutine knockbackPowerUpdater;
        /// <summary>
        /// Enemies frozen by the running knockback power. They are unfrozen together when the
        /// coroutine finishes or is stopped.
        /// </summary>
        private HashSet<Unit> knockbackPowerAffectedUnits = new HashSet<Unit>();

        /// <summary>
        /// Filled by GetForwardPoint on its first successful lookup and not refreshed afterwards.
        /// </summary>
        private CameraBound chachedCameraBound;
		    
        #endregion
        
        #region private runtime

        /// <summary>
        /// Pairs of target scale and per-frame lerp fraction. UpdateCharacterScaling consumes them
        /// one at a time from the front.
        /// </summary>
        private Queue<Pair<Vector3, float>> scaleTransitionQueue = new Queue<Pair<Vector3, float>>();

        /// <summary>
        /// gameTime at which an attack animation with a pre-attack delay started, or -1 while no
        /// delay is pending.
        /// </summary>
        private float attackAnimationActivation = -1;

        #endregion

        #endregion
		
		public UnitPathfinding pathfinding;
		public Target target;
		/// <summary>
		/// Current facing. SetupUnit sets it to the default direction; after that it changes
		/// through SetDirection's voting.
		/// </summary>
		public Direction direction = Direction.Right;
        
        public float accelTimeUntilMaxVelocity = 0.1f;

        /// <summary>
        /// When it has a value, chargedPowerRegenRate returns it instead of the
        /// ChargedPowerRegenRate property.
        /// </summary>
        public float? overrideChargedPowerRegenRate;

        /// <summary>
        /// When true, MoveTowardsForNextFixedUpdate skips UnitPathfinding.UpdatePath and sends the
        /// raw destination to the body.
        /// </summary>
        public bool overridePathfinding;
        
        public float fullyChargedTime = -1f;
        
        public bool isHero = false;

        /// <summary>
        /// Stack of active tints. The most recently added one is shown, and RemoveTint falls back
        /// to the previous one.
        /// </summary>
        private List<Color> tints = new List<Color>();
		private Color tint = new Color(1f, 1f, 1f, 1f);
		/// <summary>
		/// Flash colour set by FlashUnitDamage and tweened back to transparent black. The animation
		/// handler reads it through GetHitColor.
		/// </summary>
		private Color hitColor = new Color(0f, 0f, 0f, 0f);
        private float hitFadeDuration = 0.4f;

		/// <summary>
		/// Body opacity, tweened by FadeInOut and read through GetAlpha.
		/// </summary>
		private float alpha = 1f;
		private float alphaFadeDuration = 0.2f;
        private Tween unitHitColorTween = null;
        private Tween unitAlphaTween = null;

        /// <summary>
        /// Vector from this unit to the unit it is colliding with. The two partners hold opposite
        /// vectors, and both return to zero when they separate.
        /// </summary>
        public Vector3 lastCollisionDirection = Vector3.zero;
        
        /// <summary>
        /// Point beyond the right battle-area bound chosen by RunAway. HasRunAway compares only its
        /// x.
        /// </summary>
        public Vector3 runAwayTarget = new Vector3();
        /// <summary>
        /// Destination set by RunToTarget. TryToAttack also moves toward it when the unit is
        /// outside the front and back band, and HasReachedNextStagePosition measures against it.
        /// </summary>
        public Vector3 runToTarget = new Vector3();
		
		/// <summary>
		/// Reset to 0 in SetState and advanced by the logic deltaTime on each Update.
		/// </summary>
		public float timeSinceStateSwitch = 0.0f;

		public ChargedPowerMeter chargedPowerMeter = null;
        
        /// <summary>
        /// Hash codes of tag strings; null until SetupUnit. HasTag tolerates null, but AddTag and
        /// RemoveTag need SetupUnit to have run first.
        /// </summary>
        private HashSet<int> tags;

        /// <summary>
        /// Multiplier set that also drives the animation time scale through GetTimeScale. A value
        /// of zero or less makes TimeToNextAttack return infinity.
        /// </summary>
        public Speed speedMultiplier;
        /// <summary>
        /// Used by GetEffectiveSpeedMultiplier only when the scroll multiplier does not apply and
        /// speedMultiplier has no entries.
        /// </summary>
        public Speed nonAnimationSpeedMultiplier;
        /// <summary>
        /// Set by ScrollLevelMaxSpeed as a target speed divided by MaxVelocity.
        /// CheckIfInsideBattleAreaBounds clears it while the game state is Battle.
        /// </summary>
        public float? scrollLevelSpeedMultiplier = null;
        /// <summary>
        /// Becomes true once the unit's sideline radius fits inside the left and right bounds.
        /// CheckIfInsideBattleAreaBounds resets it outside the Battle state, and onStartBattle
        /// clears it.
        /// </summary>
        public bool isBetweenLeftAndRightCameraBounds = false;

        [SerializeField]
        private bool _isRetreating = false;

        [SerializeField]
        public bool canRetreat = false;

        /// <summary>
        /// Set when entering RunAway. While true, Update skips the bound check, and a finished
        /// GotHit returns the unit to RunAway instead of Standing.
        /// </summary>
        [SerializeField]
        public bool wantsToRunAway;

        /// <summary>
        /// Latched by CheckHeroUnlock; that method only sets it, never clears it. While true, an
        /// idle hero keeps its last facing instead of the default.
        /// </summary>
        public bool unlockHeroWalk = false;

        /// <summary>
        /// Resolved through the BattleField singleton on every access; no reference is kept on the
        /// unit.
        /// </summary>
        public BattleLogic logic
        {
            get { return BattleField.Instance.handler.Logic; }
        }

        /// <summary>
        /// True while the active game state holds units in place. CanWalk then refuses movement.
        /// </summary>
        public bool waiting
        {
            get { return logic.ActiveState.UnitsWaiting();  }
        }

        public float deltaTime
        {
            get { return logic.deltaTime;  }
        }

        public float gameTime
        {
            get { return logic.gameTime; }
        }

        public float sqrMaxSpeed = 0;
        
        /// <summary>
        /// Team given at setup. It keeps that value when team later changes.
        /// </summary>
        public Team originalTeam { get; private set; }

        /// <summary>
        /// The setter copies the team into the physics body as a byte. radius3d and radiusXZ
        /// compare those bytes to choose opposing or same-team radii.
        /// </summary>
        public Team team
        {
            get
            {
                return _team;
            }
            set
            {
                _team = value;
                if (unitBody != null)
                {
                    unitBody.team = (byte)_team;
                }
            }
        }

        /// <summary>
        /// False before setup and while Spawning or Dying. It gates aura checks, landing detection
        /// and the off-screen test.
        /// </summary>
        public bool isReadyToPlay
        {
            get { return initialized && CurrentState != State.Dying && CurrentState != State.Spawning; }
        }
        
	    public bool isVisible
	    {
		    get { return body.activeSelf; }
	    }
        
        /// <summary>
        /// These flags are derived from tags, so powers change them by adding or removing tag
        /// hashes, not by setting fields.
        /// </summary>
        public bool isFlying
        {
            get { return HasTag(StringHash.Flying); }
        }
        
        public bool canBeKilled
        {
            get { return !HasTag(StringHash.Invincible); }
        }
        
        /// <summary>
        /// A HasShield or Invincible tag makes TakeDamageInternal return before any damage is
        /// applied.
        /// </summary>
        public bool canGetDamage
        {
            get { return !HasTag(StringHash.HasShield) && !HasTag(StringHash.Invincible); }
        }

        public bool canBeTargeted
        {
            get { return !HasTag(StringHash.NotValidForTargeting); }
        }
        
        /// <summary>
        /// Goes through the property array, so every write runs UpdateProperty and recomputes
        /// alive.
        /// </summary>
        public int HitPoints
        {
            get { return GetPropertyValue<int>(Property.HitPoints); }
            set { SetPropertyValue<int>(Property.HitPoints, value); }
        }

        public void SetHitPointSections(int value)
        {
            hitPointSections = value;
        }

	    public int parentId
	    {
		    get { return GetPropertyValue<int>(Property.ParentId); }
	    }

        public Unit currentlyCollidingWith;
        public int collisionCount = 0;

        public GameObject chargedPowerReticle;

        public CharacterPhysics unitBody;
        public CapsuleCollider unitCollider;

		public CharacterAnimationHandler animationHandler;
		public ParticleSystemSimulator chargedPowerParticle;
        public IconContainer iconContainer;
        public Portrait portrait;

        public UnitHandler handler;

        /// <summary>
        /// Returns the debounced animation state, not CurrentState. CanWalk and ActivateSuperPower
        /// decide from this view.
        /// </summary>
        public State GetState()
        {
            return CurrentAnimationState;
        }
        
        #region Event handlers
        
        /// <summary>
        /// Each subscription here is paired with a removal in OnDisable, so a disabled unit stops
        /// receiving battle ticks, animation changes, messages, landings and clicks.
        /// </summary>
        private void OnEnable()
        {
            BattleLogic.GameFixedUpdate += GameFixedUpdate;
            CharacterAnimationHandler.OnAnimationChanged += OnAnimationChanged;
            
            Messenger.AddListener("StartBattle", onStartBattle);
            Messenger<bool>.AddListener("FreezeAnimationBossTrigger", StopAnimationOnBossEntranceTigger);

            OnUnitLandedCallbacks += UnitLandedHandler;

            // The click event is static and reaches every unit. OnClickUnit forwards only clicks
            // on this one.
            Gestures<Unit>.ClickCallback += OnClickUnit;
        }

        private void OnDisable()
        {
            BattleLogic.GameFixedUpdate -= GameFixedUpdate;
            CharacterAnimationHandler.OnAnimationChanged -= OnAnimationChanged;
            
            Messenger.RemoveListener("StartBattle", onStartBattle);
            Messenger<bool>.RemoveListener("FreezeAnimationBossTrigger", StopAnimationOnBossEntranceTigger);

            OnUnitLandedCallbacks -= UnitLandedHandler;

            Gestures<Unit>.ClickCallback -= OnClickUnit;
        }

        /// <summary>
        /// Skips cleanup for units that were never set up. The health-bar listener is removed under
        /// the same boss-or-hero and knockback-power condition that added it in SetupUnit.
        /// </summary>
        private void OnDestroy()
        {
            if (!initialized)
            {
                return;
            }

            if (isBossOrHero && (CharacterConfig.hasKnockbackPower))
            {
                Messenger<int, Team>.RemoveListener("OnBattleHealthBarSectionBreak", OnHealthBarSectionBreak);
            }
            
			// Undoes mind control, stops a running knockback power so frozen enemies thaw, and
			// clears tints, before subscribers are told the unit is going away.
			ResetPowerEffects();

			OnUnitBeforeDestroyCallbacks(this);
        }

        /// <summary>
        /// The event is static, so the reference comparison keeps only this unit's changes. An
        /// attack starts when the new animation name contains Attack and the old one did not. Only
        /// then, and only with a positive preAttackDelay, is a zero speed multiplier added. Any
        /// other change, including from one attack animation to another, removes a pending hold at
        /// once.
        /// </summary>
        private void OnAnimationChanged(IAnimatedObject unit, string oldAnimation, string newAnimation)
        {
            if ((object)unit != this || newAnimation == null)
            {
                return;
            }

            bool attackStarted = (oldAnimation == null || !oldAnimation.Contains("Attack"))
                && newAnimation.Contains("Attack")
                && CharacterConfig.preAttackDelay > 0f;

            if (attackStarted)
            {
                // hold the unit still until the pre-attack delay has passed
                attackAnimationActivation = gameTime;
                if (!hasAttackDelaySpeedMultiplayer)
                {
                    attackDelay = speedMultiplier.AddMultiplier(0f);
                    hasAttackDelaySpeedMultiplayer = true;
                }
            }
            else if (hasAttackDelaySpeedMultiplayer)
            {
                attackAnimationActivation = -1f;
                speedMultiplier.RemoveMultiplier(attackDelay);
                hasAttackDelaySpeedMultiplayer = false;
            }
        }

        /// <summary>
        /// Called first in Update. Once preAttackDelay seconds of gameTime have passed, the zero
        /// multiplier is removed. Example: preAttackDelay 0.3 with the attack starting at 10.0
        /// frees the unit on the first Update at gameTime 10.3 or later.
        /// </summary>
        private void UpdateAttackDelay()
        {
            if (attackAnimationActivation > 0f
                && gameTime - attackAnimationActivation >= CharacterConfig.preAttackDelay
                && hasAttackDelaySpeedMultiplayer)
            {
                attackAnimationActivation = -1f;
                speedMultiplier.RemoveMultiplier(attackDelay);
                hasAttackDelaySpeedMultiplayer = false;
            }
        }

        /// <summary>
        /// Runs for every unit's landing because the callback is static, so it first ignores other
        /// units. Outside a boss entrance the pooled poof is placed at the unit and scaled to 2
        /// times the smaller opposing-team radius, so radius 0.5 gives scale 1. The state returns
        /// to Standing unless a Spawn or BossEntrance animation is playing or the unit is
        /// StandingStill.
        /// </summary>
        private void UnitLandedHandler(Unit unit)
        {
            if (unit != this)
            {
                return;
            }

            string currentAnimation = animationHandler.skeletonAnimation.AnimationName;
            bool notSpawning = currentAnimation == null || !currentAnimation.Contains("Spawn");
            bool notBossEntrance = currentAnimation == null || !currentAnimation.Contains("BossEntrance");

            var poof = BattleField.Instance.prefabPool.Spawn("CardPoofOncePowerFX");
            if (notBossEntrance && poof != null)
            {
                poof.transform.position = transform.position;
                poof.transform.localScale = Vector3.one * 2f * minXZRadiusOpponentTeam;
            }

            if (notSpawning && notBossEntrance && CurrentState != State.StandingStill)
            {
                SetState(State.Standing);
            }
        }
        #endregion
        
        /// <summary>
        /// Charge stored as a float property. A value of 1.0 or more counts as full in
        /// isChargedPowerReady.
        /// </summary>
        public float chargedPowerCharge
        {
            get { return GetPropertyValue<float>(Property.ChargedPowerCharge); }
            set { SetPropertyValue<float>(Property.ChargedPowerCharge, value); }
        }

        /// <summary>
        /// Reads the revertable property's current value unless the override is set.
        /// SetupChargedPower stores the property in both of its branches, with rate 0 when there is
        /// no charged power.
        /// </summary>
        public float chargedPowerRegenRate
        {
            get
            {
                if (overrideChargedPowerRegenRate == null)
                {
                    return GetProperty<RevertablePropertyFloat>(Property.ChargedPowerRegenRate).value;
                }
                else
                {
                    return overrideChargedPowerRegenRate.Value;
                }
            }
        }

        /// <summary>
        /// Tag lookup by the hash of the string Boss, so it matches only when CharacterConfig.Tags
        /// contains that exact text.
        /// </summary>
        public bool isBoss
        {
            get { return HasTag("Boss"); }
        }

        public bool isBossOrHero
        {
            get { return isHero || isBoss; }
        }

        public bool alive { get; private set; }

        #region External interface

        /// <summary>
        /// Bounds x and y are the left and right limits at this depth. A grounded unit that
        /// overlaps the area, with a margin of two sideline radii, is on screen; a grounded, ready
        /// unit outside it is off; an airborne unit counts as on screen. Example: bounds (-10, 10),
        /// x 11, radius 0.5 gives 11 - 1 = 10 ≤ 10, so it is still on screen.
        /// </summary>
        public bool isOutOfScreen
        {
            get
            {
                var bounds = BattleField.Instance.battleAreaBounds.GetBattleAreaBounds(transform.position.z);

                float myX = transform.position.x;
                float size = sidelineCollisionRadius * 2;

                if ( ((myX + size) >= bounds.x && (myX - size) <= bounds.y) && grounded )
                {
                    return false;
                }
                else if (isReadyToPlay && grounded)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Widens the band between frontBound and backBound by the sideline radius on each side, at
        /// the unit's current z.
        /// </summary>
        public bool isBetweenFrontAndBackBounds
        {
            get
            {
                var pos = position;
                return pos.z < BattleField.Instance.battleAreaBounds.backBound + sidelineCollisionRadius &&
                        position.z > BattleField.Instance.battleAreaBounds.frontBound - sidelineCollisionRadius;
            }
        }

		/// <summary>
		/// True only for bosses or heroes that have a BossEntrance animation, and only in a scroll
		/// battle with entrances enabled or in the test battle logic. It decides hiding, entrance
		/// sounds, animation overrides and whether SetupUnit pushes the BossEntrance game state.
		/// </summary>
		private bool bossEntrance
		{
			get	{ return isBossOrHero &&
					animationHandler.HasAnimation("BossEntrance") && 
					((logic is ScrollBattleLogic && (logic as ScrollBattleLogic).bossEntranceEnabled) || logic is TestBattleLogic); }
		}

        /// <summary>
        /// The setter recomputes max speed at once, because retreating scales it by
        /// RetreatVelocityFactor.
        /// </summary>
        public bool isRetreating
        {
            get { return _isRetreating; }
            set { _isRetreating = value; UpdateMaxSpeed(); }
        }

        public bool tryingToWalkInFormation
        {
            get; private set;
        }

        /// <summary>
        /// Set true in SetupUnit, then controlled by UpdateFormationStatus. isChargedPowerReady
        /// requires it.
        /// </summary>
        public bool powersCanBeActivated
        {
            get; private set;
        }

        public MutableCharacterConfig MutableCharacterConfig
        {
            get { return card.characterConfig; }
        }

        public CharacterConfig CharacterConfig
        {
            get { return card.config.CharacterConfig; }
        }
        #region Charged Power

        // returns whether unit is able to launch its charged power

        public bool isChargedPowerReady
        {
            // Needs a charged power, a full charge, powers enabled and no freeze.
            // CheckChargedPowerFX and GetColorValue read it every frame.
            get
            { 
                return hasChargedPower && 
                       chargedPowerCharge >= 1.0f && 
                       powersCanBeActivated &&
                       !speedMultiplier.frozen; 
            }
        }

        public bool isTotem { get { return CharacterConfig.CharacterType == CharacterType.Totem; } }
        
        /// <summary>
        /// Refreshed only while the power is ready in CheckChargedPowerFX, so at other times it
        /// keeps its last value.
        /// </summary>
        public bool isChargedPowerValid { get; protected set; }

        #endregion
        
        #region position
        public Vector3 position
        {
            get { return cachedTransform.position; }
        }

        #endregion

        /// <summary>
        /// True exactly when the card had at least one enabled EnteredRadius power at setup.
        /// </summary>
        public bool hasOnEnterRadiusPower
        {
            get { return unitsInRadius != null; } 
        }

        /// <summary>
        /// IsLocal compares with the local team directly, while isFriendly asks the local player
        /// which Side the team is on.
        /// </summary>
        public bool IsLocal
        {
            get { return team == logic.LocalTeam; }
        }

        public bool isFriendly
        {
            get { return logic.LocalPlayer.GetSideForTeam(team) == Side.Friendly; }
        }

        public bool isRemoteProxy
        {
            get { return handler.IsRemoteProxy(); }
        }
        
        /// <summary>
        /// Uses the opposing-team ellipsoid radii when the other body's team differs, else the
        /// same-team radii. The ellipsoid is evaluated along the direction from this unit to the
        /// other.
        /// </summary>
        public float radius3d(Unit towardsUnit)
        {
            var towards = towardsUnit.unitBody.team != unitBody.team ? unitBody.radii : unitBody.sameTeamRadii;
            return PhysicsHandler.EllipsoidRadius(towards, towardsUnit.transform.position - transform.position);
        }

        /// <summary>
        /// Same team-based radius choice as radius3d, but evaluated as an ellipse in the XZ plane.
        /// IsInRadius and the attack range checks add it to their distances.
        /// </summary>
        public float radiusXZ(Unit towardsUnit)
        {
            var towards = towardsUnit.unitBody.team != unitBody.team ? unitBody.radii : unitBody.sameTeamRadii;
            return PhysicsHandler.XZEllipsisRadius(towards, towardsUnit.transform.position - transform.position);
        }

        /// <summary>
        /// Smaller of the x and z semi-axes. It sizes the landing poof and the debug range circle.
        /// </summary>
        public float minXZRadiusOpponentTeam 
        {
            get { return Mathf.Min(unitBody.radii.x, unitBody.radii.z); }
        }

        public float minXZRadiusSameTeam 
        {
            get { return Mathf.Min(unitBody.sameTeamRadii.x, unitBody.sameTeamRadii.z); }
        }

        public float sidelineCollisionRadius
        {
            get { return unitBody.sidelineCollisionRadius; }
        }

	    public bool grounded
	    {
			get { return unitBody.onGround; }
	    }
        
        public bool hasProjectilePower { get; private set; }

        public bool hasAuraPower = false;
        private bool hasMovementSounds = false;

        #endregion

        #region unit property

        /// <summary>
        /// Enum.Parse is case-sensitive and throws for text that is not a Property member name or
        /// number.
        /// </summary>
        private Property PropertyNameToIndex(string name)
        {
            return (Property)(int)Enum.Parse(typeof(Property), name);
        }
        
        /// <summary>
        /// MemType wrappers format their held value; other entries use ToString. An unset slot is
        /// null, so the slot must be set before this is called.
        /// </summary>
        public string GetPropertyRawValue(Property name)
        {
            var property = properties[(int)name];

            if (property is MemType)
            {
                return ((MemType)property).ValueToString();
            }
            else
            {
                return property.ToString();
            }
        }
        
        public string GetPropertyRawValue(string name)
        {
            return GetPropertyRawValue(PropertyNameToIndex(name));
        }
        
        /// <summary>
        /// Reports the wrapped value's type for MemType entries, so callers see the logical type
        /// rather than the wrapper. Like GetPropertyRawValue, it needs the slot to be set.
        /// </summary>
        public Type GetPropertyType(Property name)
        {
            var property = properties[(int)name];
            
            if (property is MemType)
            {
                return ((MemType)property).GetValueType();
            }
            else
            {
                return property.GetType();
            }
        }
        
        public Type GetPropertyType(string name)
        {
            return GetPropertyType(PropertyNameToIndex(name));
        }

        public T GetProperty<T>(string name) where T : class
        {
            return GetProperty<T>(PropertyNameToIndex(name));
        }

        public T GetPropertyValue<T>(string name) where T : struct
        {
            return GetPropertyValue<T>(PropertyNameToIndex(name));
        }

        /// <summary>
        /// Returns the stored object when it is a T. An object of another type logs an error and
        /// returns null, and an empty slot returns null without logging.
        /// </summary>
        public T GetProperty<T>(Property name) where T : class
        {
            var property = properties[(int)name];

            if(property is T)
            {
                return property as T;
            }
            
            if (property != null)
            {
                Debug.LogError("name " + name + " can not convert from " + typeof(T) + " " + property.GetType());
                return null;
            }
            
            return null;
        }

        /// <summary>
        /// Accepts a boxed T or a MemType&lt;T&gt; wrapper and unwraps the latter. Anything else
        /// logs and yields default(T), and an empty slot yields default silently. For example,
        /// ChargedPowerCharge reads as 0 before SetupChargedPower stores it.
        /// </summary>
        public T GetPropertyValue<T>(Unit.Property name) where T : struct
        {
            var property = properties[(int)name];

            if (property is T)
            {
                return (T)property;
            }
            
            if (property is MemType<T>)
            {
                var value = property as MemType<T>;
                return value.Value;
            }

            if (property != null)
            {
                Debug.LogError("name " + name + " can not convert from " + property.GetType() + " to " + typeof(T));
                return default(T);
            }
            
            return default(T);
        }

        public void SetProperty<T>(string name, T value) where T : class
        {
            SetProperty<T>(PropertyNameToIndex(name), value);
        }

        public void SetPropertyValue<T>(string name, T value) where T : struct
        {
            SetPropertyValue<T>(PropertyNameToIndex(name), value);
        }

        /// <summary>
        /// Replaces the slot's reference and runs UpdateProperty. Storing a new MaxHealth object
        /// therefore clamps HitPoints to its value.
        /// </summary>
        public void SetProperty<T>(Property name, T value) where T : class
        {
            properties[(int)name] = value;
            UpdateProperty(name);
        }
        
        /// <summary>
        /// Writes into an existing MemType&lt;T&gt; wrapper so the slot keeps its wrapper object;
        /// otherwise the boxed value replaces the slot. UpdateProperty runs in both cases.
        /// </summary>
        public void SetPropertyValue<T>(Property name, T value) where T : struct
        {         
            var property = properties[(int)name];
            
            // if the current value is of memtype we copy the int value over to the memint
            if (property is MemType<T>)
            {
                var memvalue = property as MemType<T>;
                memvalue.Value = value;
            }
            // if not memory int - replace the object completely
            else
            {
                properties[(int)name] = value;
            }
            
            UpdateProperty(name);
        }

        // updates our internal state according to property
        public void UpdateProperty(string name)
        {
            UpdateProperty(PropertyNameToIndex(name));
        }

        /// <summary>
        /// A MaxHealth change clamps HitPoints into [0, new max] and redraws the bar. The clamp
        /// writes HitPoints, which re-enters here and refreshes alive. Example: the max drops from
        /// 200 to 150 while at 180 HP, so HitPoints becomes 150.
        /// </summary>
        private void UpdateProperty(Property name)
        {
            if (name == Property.MaxHealth)
            {
                var currentMaxHealth = GetProperty<RevertablePropertyInt>(Property.MaxHealth).value;
                HitPoints = Mathf.Clamp(HitPoints, 0, currentMaxHealth);
                UpdateHealthBar();
            }
            else if (name == Property.HitPoints)
            {
                var currentHealth = HitPoints;
                // alive comes only from HitPoints > 0, so any write to HitPoints, including
                // InstantKill, updates it.
                alive = currentHealth > 0;
            }
        }

        #endregion

        /// <summary>
        /// Null means no override. During EnteringLevel the entrance animation plays until
        /// bossEntranceComplete. While Standing or StandingStill in the BossEntrance or Cutscene
        /// game state, the entrance plays until done, then Idle_BossEntrance if the rig has it.
        /// </summary>
        public string GetAnimationOverride()
        {
            if (!bossEntrance)
            {
                return null;
            }

            switch (CurrentState)
            {
                case State.EnteringLevel:
                {
                    return bossEntranceComplete ? null : "BossEntrance";
                }
                case State.Standing:
                case State.StandingStill:
                {
                    var activeState = logic.ActiveState.CurrentState;
                    if (activeState != GameState.State.BossEntrance && activeState != GameState.State.Cutscene)
                    {
                        return null;
                    }

                    if (!bossEntranceComplete)
                    {
                        return "BossEntrance";
                    }

                    return animationHandler.HasAnimation("Idle_BossEntrance") ? "Idle_BossEntrance" : null;
                }
            }

            return null;
        }

        /// <summary>
        /// Order matters here. The attack-delay release and bound checks run before
        /// handler.HandleUpdate. Health loss runs before CheckPowerFX, so a unit that dies this
        /// frame hides its power effects in the same pass. UpdateState settles
        /// CurrentAnimationState just before animationHandler.UpdateAnimation reads it.
        /// </summary>
        public void Update()
        {
            UpdateAttackDelay();
            
            timeSinceStateSwitch += deltaTime;

            var currentState = logic.ActiveState.CurrentState;

            // Skipped while advancing the level or running away, so those units do not latch the
            // inside-bounds flag or fire EnteredBattleField.
            if (currentState != GameState.State.AdvanceLevel && !wantsToRunAway)
            {
                CheckIfInsideBattleAreaBounds();
            }

            if (isBetweenFrontAndBackBounds)
            {
				var currentPosition = transform.position;
                var battleAreaBounds = BattleField.Instance.battleAreaBounds;
                currentPosition.z = Mathf.Clamp(currentPosition.z, battleAreaBounds.backBound, battleAreaBounds.frontBound);
            }
            
            handler.HandleUpdate();

            LoseHealthOverTime();

            CheckHealth();

            CheckPowerFX();

            CheckUnitsInRadius();

            CheckIconContainer();

            UpdateState();
			
	        animationHandler.UpdateAnimation();

	        UpdateShadowPosition();

	        // While the unit is Spawning, its scale queue waits; the pop that Activate queues
	        // plays once the state has changed.
	        if (CurrentState != State.Spawning)
	        {
	        	UpdateCharacterScaling();
	        }

	        if (doKillshotChecking)
	        {
	        	DoKillshotTest();
	        }
        }

        /// <summary>
        /// True in the BossEntrance, Finished, Defeated and Cutscene game states. Health bars are
        /// force-hidden and charged-power effects hidden while it holds.
        /// </summary>
        private bool HideUnitComponents()
        {
            return logic.CurrentState == GameState.State.BossEntrance ||
                logic.CurrentState == GameState.State.Finished ||
                logic.CurrentState == GameState.State.Defeated ||
                logic.CurrentState == GameState.State.Cutscene;
        }
        
        /// <summary>
        /// Cancels the unit's own height so the shadow sits 0.01 above the ground. It then shifts
        /// the shadow in x by the Body bone's offset, mirrored by the sign of the skeleton's x
        /// scale so it follows a flipped rig.
        /// </summary>
        private void UpdateShadowPosition()
        {
            shadow.transform.localPosition = new Vector3(0, -transform.position.y + 0.01f, 0);

            var bone = animationHandler.skeletonAnimation.skeleton.FindBone("Body");

            if (bone != null)
            {
                var shadowPos = shadow.transform.position;
                shadowPos.x += bone.worldX * Mathf.Sign(animationHandler.skeletonAnimation.transform.localScale.x);

                shadow.transform.position = shadowPos;
            }
        }

        /// <summary>
        /// Each frame moves the scale a fixed fraction toward the target at the head of the queue.
        /// The done test uses the scale from before this frame's step. Example, for a body at scale
        /// one moving to 1.2 at 0.17: x and y go 1.034, 1.062 and so on. Once each gap is below
        /// about 0.059 (2 times the gap squared &lt; 0.007), the scale snaps and the next target
        /// starts.
        /// </summary>
        private void UpdateCharacterScaling()
        {
            if (scaleTransitionQueue.Count > 0)
            {
                var currentTarget = scaleTransitionQueue.Peek();

                var currentScale = body.transform.localScale;
                body.transform.localScale = currentScale + (currentTarget.first - currentScale) * currentTarget.second;

                // check if scaling is complete. If so, move to next.
                if (Vector3.SqrMagnitude(currentTarget.first - currentScale) < scalingDoneMargin)
                {
                    // we reached the target, dequeue
                    body.transform.localScale = currentTarget.first;
                    scaleTransitionQueue.Dequeue();
                }
            }
        }

        /// <summary>
        /// For every aura radius and every other ready unit, membership is recomputed, and only
        /// changes fire callbacks: a unit that stays inside triggers one enter event. Units that
        /// stop being ready are skipped, not removed, so they get no leave event here.
        /// HandleDeathInternal sends leave events for all members when this unit dies. The cost is
        /// radii times units on each frame.
        /// </summary>
        private void CheckUnitsInRadius()
        {
            if (target != null)
            {
                // The target check runs for every unit, including ones without auras or not yet
                // ready.
                target.CheckIfTargetReached(this);
            }

            if (unitsInRadius != null && isReadyToPlay)
            {
				foreach(var item in unitsInRadius)
				{
		            foreach (var kvp in logic.units)
		            {
		                var unit = kvp.Value;

						if (unit == this || unit == null) continue;
						if (!unit.isReadyToPlay) continue;

		                // check if they overlap with this units radius
						var unitItems = item.Value;
	                    float radius = item.Key;

		                if (IsInRadius(radius, unit))
		                {
		                    if (!unitItems.Contains(unit.id))
		                    {
		                        unitItems.Add(unit.id);
                                OnUnitEnteredRadiusCallbacks(this, unit, radius);
		                    }
		                }
		                else
		                {
		                    if (unitItems.Contains(unit.id))
		                    {
		                        unitItems.Remove(unit.id);
                                OnUnitLeftRadiusCallbacks(this, unit, radius);
		                    }
		                }
		            }
		        }
		    }
        }

        /// <summary>
        /// Heroes pass both the Flying and the Ground filter. Any other targeting type accepts
        /// every targetable unit.
        /// </summary>
        public bool CanTargetUnit(Unit u)
        {
            if (!u.canBeTargeted)
            {
                return false;
            }

            switch (CharacterConfig.targetingType)
            {
                case TargetingType.Flying:
                {
                    return u.isFlying || u.isHero;
                }
                case TargetingType.Ground:
                {
                    return !u.isFlying || u.isHero;
                }
                default:
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Compares the squared XZ distance between centres with the square of (radius plus the
        /// other unit's XZ radius toward this unit). Example: radius 2 and other radius 0.5 count
        /// as inside when the distance is at most 2.5, that is, squared distance ≤ 6.25.
        /// </summary>
        public bool IsInRadius(float radius, Unit u)
        {
            float dist = sqrXZDistanceTo(u);
            float radiusWithOffset = radius + u.radiusXZ(this);
            float radiusSqr = radiusWithOffset * radiusWithOffset;

            return (dist <= radiusSqr);
        }

        /// <summary>
        /// Must be called explicitly when the unit enters play. It shows or hides the body, plays
        /// spawn or boss sounds, queues the pop scaling, picks the starting state, fires the spawn
        /// callbacks and may run the spawn power.
        /// </summary>
        public void Activate(bool checkSpawnPower = true)
        {
           // now there is no trigger fired for entering level, so unit should be activate manually
			HideBody(bossEntrance);

			// In scroll or test battles, PlayerB units get a random voice-variation switch.
			// Random.Range with int arguments excludes the upper bound, so it returns a valid
			// index for each array entry.
			if (logic is ScrollBattleLogic || logic is TestBattleLogic)
			{
				if (team == Team.PlayerB)
				{
					var index = UnityEngine.Random.Range (0, SoundEvents.EnemyVariations.Length );
					var enemyNumber = SoundEvents.EnemyVariations[index];
					DragonFireSound.SetSwitch("EnemyVariation", enemyNumber, this.gameObject);
				}
			}

			// During a BossEntrance or Cutscene game state only boss-entrance units make a sound.
			// When an override says a character spawned the boss, the sound waits 1.2 seconds.
			if (logic.ActiveState.CurrentState != GameState.State.BossEntrance && logic.ActiveState.CurrentState != GameState.State.Cutscene)
			{
				PlayActivateSounds(bossEntrance);
			}
			else if (bossEntrance)
            {
                if (BossEntranceAndDeath.optionsOverride != null && BossEntranceAndDeath.optionsOverride.spawnedByCharacter)
                {
                    StartCoroutine(DelayActivateSounds(bossEntrance, 1.2f));
                }
				else
				{
					PlayActivateSounds(bossEntrance);
				}
            }

            // Two-step pop: x and y grow to 1.2, then settle back to one, while z stays at 1.
            scaleTransitionQueue.Enqueue(new Pair<Vector3, float>(new Vector3(spawnPopScale, spawnPopScale, 1f), spawnPopScaleSpeed));
            scaleTransitionQueue.Enqueue(new Pair<Vector3, float>(Vector3.one, spawnPopScaleSpeed));

	        // Heroes start kinematic; CheckHeroUnlock later releases them.
	        unitBody.kinematic = isHero;
	        
            // Heroes and totems stand at once unless they are bosses. Every other unit, and
            // bosses, enter through EnteringLevel.
            if ( isHero || isTotem )
            {
                if (!isBoss)
                {
                    SetState(State.Standing);
                }
                else
                {
                    SetState(State.EnteringLevel);
                }
            }
            else
            {
                SetState(State.EnteringLevel);
            }
            
            // Subscribers receive the parent found by the stored ParentId, looked up through the
            // battle logic.
            var parent = logic.GetCharacter(GetPropertyValue<int>(Property.ParentId));
            OnUnitSpawnedCallbacks(this, parent);
            Messenger.Broadcast("OnUnitSpawned");

            // Spawn powers tied to a SpawnPower animation trigger fire later from
            // OnAnimationTrigger. Only spawn powers without that trigger activate here.
            if (checkSpawnPower && spawnPower != null && spawnPower.enabled && !data.ContainsAnimationWithTrigger("SpawnPower"))
            {
                handler.ActivateSpawnPower(false);
            }
        }

        /// <summary>
        /// Makes the same choice as PlayActivateSounds after a delay. WaitForSeconds follows
        /// Unity's scaled time, not the battle's gameTime.
        /// </summary>
        private IEnumerator DelayActivateSounds(bool bossEntrance, float delay)
        {
            yield return new WaitForSeconds(delay);

            if (bossEntrance)
            {
                PlaySound(CharacterConfig.soundInfo.bossAppear);
            }
            else
            {
                PlaySound(CharacterConfig.soundInfo.spawn);
            }
        }

        private void PlayActivateSounds(bool bossEntrance)
        {
            if (bossEntrance)
            {
                PlaySound(CharacterConfig.soundInfo.bossAppear);
            }
            else
            {
                PlaySound(CharacterConfig.soundInfo.spawn);
            }
        }

        /// <summary>
        /// The icon canvas stays enabled while the unit is alive, and also during the hide states.
        /// It is written only when the value differs.
        /// </summary>
        private void CheckIconContainer()
        {
            bool enable = alive || HideUnitComponents();
            
            if (iconContainer.canvas.enabled != enable)
            {
                iconContainer.canvas.enabled = enable;
            }
        }

        /// <summary>
        /// Dead units, and units in hidden phases, hide their charged-power visuals, and a dead
        /// unit's meter is emptied. Otherwise aura and charged-power effects are refreshed.
        /// </summary>
        private void CheckPowerFX()
        {
            if (!alive || HideUnitComponents())
            {
                HideChargedPowerEffect();
                if (!alive && chargedPowerMeter != null)
                {
                    chargedPowerMeter.charge = 0f;
                }
                return;
            }

            if (hasAuraPower)
            {
                CheckAuraPowerFX();
            }
            
            if (hasChargedPower)
            {
                CheckChargedPowerFX();
            }
        }

        /// <summary>
        /// Immediatly disables charged power-related things
        /// </summary>
        public void HideChargedPowerEffect()
        {
            // The particle reference is dropped after deactivation. The reticle is only hidden and
            // is kept, so it can be shown again later.
            if (chargedPowerParticle != null)
            {
                chargedPowerParticle.gameObject.SetActive(false);
                chargedPowerParticle = null;
            }

            if (chargedPowerReticle != null)
            {
                chargedPowerReticle.SetActive(false);
            }

            if (portrait != null)
            {
                portrait.Deactivate();
            }
        }

        /// <summary>
        /// Aura reticles switch on once the unit has landed. This method only switches them on;
        /// HideChargedPowerEffect switches them off.
        /// </summary>
        private void CheckAuraPowerFX()
        {
            if (chargedPowerReticle != null && !chargedPowerReticle.activeSelf && unitHasLanded)
            {
                chargedPowerReticle.SetActive(true);
            }
        }

        /// <summary>
        /// While uses remain, the unit is alive, not in Superpower and has some charge: a pooled
        /// meter is attached under the body, the reticle and portrait follow readiness for friendly
        /// units, validity is refreshed, and the activation effect fires once. Otherwise the meter
        /// goes back to the pool and the portrait is deactivated.
        /// </summary>
        private void CheckChargedPowerFX()
        {
            if (GetPropertyValue<int>(Property.ChargedPowerUseCounter) < maxChargedPowerUse
                && alive && CurrentState != State.Superpower
                && chargedPowerCharge > 0.0f)
            {
                if (chargedPowerMeter == null)
                {
                    var meter = BattleField.Instance.prefabPool.Spawn("ChargedPowerMeter");

                    if (meter != null)
                    {
                        chargedPowerMeter = meter.GetComponent<ChargedPowerMeter>();
                        // set parent
                        chargedPowerMeter.transform.SetParent(body.transform, false);
                        // A 90 degree turn about x lays the meter flat under the body.
                        chargedPowerMeter.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
                    }
                }

                if (chargedPowerReticle != null)
                {
                    var enabled = isFriendly && isChargedPowerReady;
                    if (chargedPowerReticle.activeSelf != enabled)
                    {
                        chargedPowerReticle.SetActive(enabled);
                    }
                }

                if (isChargedPowerReady)
                {
                    // Validity is re-evaluated each frame while ready, so the portrait's valid
                    // flag follows the current battlefield.
                    isChargedPowerValid = chargedPower.Valid(this);
                }

                if (portrait != null)
                {
                    if (isFriendly && isChargedPowerReady)
                    {
                        portrait.Activate();
                        portrait.Valid(isChargedPowerValid);
                    }
                    else
                    {
                        portrait.Deactivate();
                    }
                }

                if (!isChargeActivateFXfired)
                {
                    if (isFriendly && isChargedPowerReady)
                    {
                        var spawned = BattleField.Instance.prefabPool.Spawn("ChargeActivateOncePowerFX");

                        if (!CheatSceneHandler.IsVFXDisabled() || spawned != null)
                        {
                            spawned.transform.SetParent(null, false);
                            spawned.transform.position = transform.position;
                            isChargeActivateFXfired = true;
                        }
                    }
                }
                
                // The meter shows the raw charge value, which counts as full at 1.0.
                chargedPowerMeter.charge = chargedPowerCharge;
            }
            else
            {
                if (chargedPowerMeter != null)
                {
                    BattleField.Instance.prefabPool.Reclaim(chargedPowerMeter.gameObject);
                    chargedPowerMeter = null;
                }

                if (portrait != null)
                {
                    portrait.Deactivate();
                }
            }
        }

        public float sqrXZDistanceTo(Unit other) 
        {
            return sqrXZDistanceTo(other.position);
        }

        /// <summary>
        /// Ignores height and skips the square root, so callers compare the result with squared
        /// radii.
        /// </summary>
        public float sqrXZDistanceTo(Vector3 other) 
        {
            float xDiff = transform.position.x - other.x;
            float zDiff = transform.position.z - other.z;
            return (xDiff * xDiff + zDiff * zDiff); 
        }

        /// <summary>
        /// Bounds x is the left edge and y the right edge. The edge used is the one on the default
        /// facing side. Example: facing Right with dynamic bounds (-8, 12) at x 5 gives 7.
        /// </summary>
        public float GetDistanceToForwardBattleAreaBound() 
        {
            Direction direction = GetDefaultDirection();
            float boundsVal = direction == Direction.Left ? 
                BattleField.Instance.battleAreaBounds.GetDynamicBattleAreaBounds(position.z).x : 
                BattleField.Instance.battleAreaBounds.GetDynamicBattleAreaBounds(position.z).y;

            return Mathf.Abs(position.x - boundsVal); 
        }
		
		/// <summary>
		/// Checks whether the unit can attack the other unit from its current position
		/// </summary>
		public bool HasOtherUnitInAttackRange(Unit other) 
		{ 
			// Measures from the unit's current position by passing it to the overload below.
			return HasOtherUnitInAttackRange(other, position); 
		}

		/// <summary>
		/// Checks whether the unit can attack the other unit from the specified position
		/// </summary>
		public bool HasOtherUnitInAttackRange(Unit other, Vector3 potentialAttackPosition) 
		{
			// The AttackRange property is used only once the unit has been fully inside the side
			// bounds; before that a fixed 1.0 applies. Units without a projectile scale the z gap
			// by attackRangeZDiffFactor. Example: range 2, other radius 0.5, dx 2, dz 1 with
			// factor 1 gives 5 < 6.25, so the target is in range.
			float attackRange;
			
			if (isBetweenLeftAndRightCameraBounds)
			{
				attackRange = GetPropertyValue<float>(Property.AttackRange);
			}
			// a special case when units spawn on the edges of the field
			else
			{
				attackRange = 1.0f;
			}

		    var radius = other.radiusXZ(this);
			float radiusWithAttackRange = attackRange + radius;

			var xDiff = potentialAttackPosition.x - other.transform.position.x;
			var zDiff = potentialAttackPosition.z - other.transform.position.z;

			if (!GetPropertyValue<bool>(Property.HasProjectile)) 
			{
				zDiff *= BattleField.Instance.attackRangeZDiffFactor;
			}
			float sqrDist = xDiff * xDiff + zDiff * zDiff;

			return sqrDist < radiusWithAttackRange * radiusWithAttackRange;
		}
        

        public bool EnoughTimePassedSinceLastAttack()
        {
            return TimeToNextAttack() <= 0;
        }
    
        /// <summary>
        /// The attack interval is divided by the speed multiplier, so slows stretch it, and a
        /// multiplier of zero or less returns infinity. Example: a 1.5 s interval at multiplier 0.5
        /// becomes 3 s, and 1 s after the last attack the result is 2.
        /// </summary>
        public float TimeToNextAttack()
        {
            // when frozen or stunned, multiplier is 0
            if (speedMultiplier.multiplier <= 0f)
            {
                return float.PositiveInfinity;
            }
            
            float timeBetweenAttacks = GetPropertyValue<float>(Property.TimeInBetweenAttacks) / speedMultiplier.multiplier;

	        return timeBetweenAttacks - Mathf.Abs(gameTime - handler.lastAttackTime);
        }

        // when a unit tries to attack, it notifies its target how much damage it will be doing
        public bool TryToAttack(Target target)
        {
            // Returns true only when a regular Attacking state starts. Hero attacks through
            // heroHandler return false even when they are carried out. A unit outside the front
            // and back band is steered toward runToTarget instead of attacking.
            if (!alive || !CharacterConfig.canAttack || !pathfinding.CanAttack())
            {
                return false;
            }

	        if ( EnoughTimePassedSinceLastAttack() && isBetweenFrontAndBackBounds )
	        {
                // Registering the expected damage before the hit lands lets the target predict a
                // killshot. DoKillshotTest runs right after on both paths.
                target.unit.AddIncomingAttackForKillshotTesting(this, GetCurrentDamage());
		        target.unit.doKillshotChecking = true;
		        target.targetLocked = true;

                handler.attacksSinceEnteredAttackState = 0;

		        // make sure its not moving
		        unitBody.Stop();

                if (heroHandler != null)
                {
                    if (heroHandler.DoAttack())
	                {
                        handler.HandleHeroAttackVisual(target.unit.position + new Vector3(0, target.unit.sourceHeight / 2f, 0));

                        target.unit.DoKillshotTest();

                        return false;
	                }
                }
                else
                {
                    SetState(State.Attacking);
                }

                target.unit.DoKillshotTest();

                return true;
	        }
	        else if (!isBetweenFrontAndBackBounds)
	        {
                MoveTowardsForNextFixedUpdate(runToTarget);
	        }

            return false;
        }

        /// <summary>
        /// Keeps one entry per attacker: a new attack replaces that attacker's earlier damage
        /// instead of adding to it.
        /// </summary>
        private void AddIncomingAttackForKillshotTesting(Unit attacker, int damage)
        {
            if (incomingAttacks.ContainsKey(attacker.id))
	        {
            	incomingAttacks.Remove(attacker.id);
	        }

	        incomingAttacks.Add(attacker.id, damage);
		}

        /// <summary>
        /// An entry stays only while its attacker exists and is attacking, or is a hero still
        /// targeting this unit. When nothing remains, killshot checking turns off.
        /// </summary>
        private void RemoveFalseEntriesFromIncomingAttacks()
        {
            // Clean up old non-distance based incoming attack table entries
            removeKeysKillshotChecking.Clear();
            foreach (int i in incomingAttacks.Keys)
            {
                if (BattleField.Instance.handler.Logic.units.ContainsKey(i))
                {
                    Unit attacker = BattleField.Instance.handler.Logic.units[i];
                    if (attacker.CurrentState != State.Attacking && attacker.CurrentState != State.AttackingWhileHurt)
                    {
                        //hero can delay attack if targeting wrong unit
                        if (!attacker.isHero || (attacker.target.unit != this))
                        {
                            removeKeysKillshotChecking.Add(i);
                        }
                    }
                }
                else
                {
                    removeKeysKillshotChecking.Add(i);
                }
            }
            
            // remove old stuff
            for (int i = 0; i < removeKeysKillshotChecking.Count; ++i)
            {
                incomingAttacks.Remove(removeKeysKillshotChecking[i]);
            }
            
            if (incomingAttacks.Count == 0)
            {
                doKillshotChecking = false;
                return;
            }
        }

        /// <summary>
        /// Sums the expected damage of the remaining attackers. When the sum reaches HitPoints, the
        /// killshot callback receives every attacker. Example: 30 HP with attacks of 12 and 20
        /// gives 32 ≥ 30, so a killshot fires and checking stops until a new attack sets the flag.
        /// </summary>
        private void DoKillshotTest()
        {
			RemoveFalseEntriesFromIncomingAttacks();

	        // Check if enough healthpoints to survive the attacks
	        int damageSum = 0;

	        foreach(int d in incomingAttacks.Values)
	        {
		        damageSum += d;
	        }

	        if (damageSum == 0)
	        {
	        	doKillshotChecking = false;
	        }

	        if (HitPoints <= damageSum)
	        {
	        	List<Unit> attackerList = new List<Unit>();
	        	foreach(int i in incomingAttacks.Keys)
	        	{
	        		// Attackers are looked up again by id; the filter above has just kept only ids
	        		// present in logic.units.
	        		attackerList.Add(BattleField.Instance.handler.Logic.GetCharacter(i));
	        	}

                OnUnitKillshotCallbacks(attackerList, this);

		        doKillshotChecking = false;
	        }
        }

        /// <summary>
        /// True within 0.1 units of runToTarget, including height, because the whole vector is
        /// measured.
        /// </summary>
        public bool HasReachedNextStagePosition()
        {
            return (position - runToTarget).sqrMagnitude < 0.01f;
        }

        /// <summary>
        /// collisionCount counts every Unit contact, but only the first becomes
        /// currentlyCollidingWith. Both partners are linked and given opposite directions, so a
        /// unit that is already linked is not paired again.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            var unit = collision.collider.GetComponent<Unit>();
            if (unit != null)
            {
                collisionCount++;
            }

            if (currentlyCollidingWith == null && unit != null)
            {
                lastCollisionDirection = unit.transform.position - this.transform.position;

                currentlyCollidingWith = unit;
                unit.currentlyCollidingWith = this;

                unit.lastCollisionDirection = -lastCollisionDirection;

                return;
            }
        }

        /// <summary>
        /// Caches the UnitData component and the transform that position reads, then forces the
        /// object's physics layer.
        /// </summary>
        private void Awake()
        {
            data = GetComponent<UnitData>();

            cachedTransform = transform;

            if (data == null)
            {
                Debug.LogWarning("Unit: " + gameObject + " did not have a UnitData assigned");
            }

            gameObject.layer = 11;
        }

        /// <summary>
        /// Refreshes both partners' direction vectors on each physics step while the linked partner
        /// is still touching.
        /// </summary>
        private void OnCollisionStay(Collision collision)
        {
            if (currentlyCollidingWith != null && collision.collider.GetComponent<Unit>() == currentlyCollidingWith)
            {
                lastCollisionDirection = currentlyCollidingWith.transform.position - this.transform.position;

                currentlyCollidingWith.lastCollisionDirection = -lastCollisionDirection;
            }
        }

        /// <summary>
        /// Only separation from the linked partner clears the pair on both sides; other contacts
        /// just lower the count.
        /// </summary>
        private void OnCollisionExit(Collision collision)
        {
           	var unit = collision.collider.GetComponent<Unit>();
            if (unit != null)
            {
            	collisionCount--;
            }

            if (currentlyCollidingWith != null && unit == currentlyCollidingWith)
            {
                lastCollisionDirection = Vector3.zero;

                currentlyCollidingWith = null;
                unit.currentlyCollidingWith = null;

                unit.lastCollisionDirection = Vector3.zero;

                return;
            }
        }

        /// <summary>
        /// Refreshes max speed, lets pathfinding replace the destination with a waypoint when
        /// enabled and not overridden, then hands it to the physics body. The body is also told
        /// whether a target unit is set, so target must already exist, as SetupUnit ensures.
        /// </summary>
        public void MoveTowardsForNextFixedUpdate(Vector3 position)
      	{
        	UpdateMaxSpeed();
	        
            var net = logic;

            if (net.pathfindingIsEnabled && !overridePathfinding)
            {
                position = pathfinding.UpdatePath(position);
            }
            unitBody.GoTowardsForFixedUpdate(position, target.unit != null);
      	}
        
        /// <summary>
        /// Compares x with the team's Hero. It is true when there is no hero, or when this unit is
        /// farther back than the hero's near edge. For PlayerA back means smaller x; for other
        /// teams, larger x. Example: a PlayerA hero at x 5 with radius 1 puts units left of x 4
        /// behind.
        /// </summary>
        public bool IsBehindBoss()
        {
	        var heroUnit = logic.GetPlayerForTeam(team).Hero;

	        if (heroUnit == null)
	        {
		        return true;
	        }

	        var heroPos = heroUnit.transform.position;
	        var heroRadius = heroUnit.unitBody.sameTeamRadii.x;

	        if (team == Team.PlayerA)
	        {
                return heroPos.x - heroRadius > this.transform.position.x;
            }
	        else
	        {
                return heroPos.x + heroRadius < this.transform.position.x;
            }
        }

        // animation handler

		public void OnAnimationTrigger(string animationName, string trigger, string customData)
		{	
			// Static trigger callbacks fire first. Then the trigger and the current state decide
			// the effect. Attack deals the hit. SuperPower fires the charged power. SpawnPower and
			// DeathPower fire their powers when the animation data knows the trigger. DeathFalling
			// clears flying so the body drops. Jump while a hero is dying notifies a crate handler
			// if present.
			OnUnitAnimationTriggerCallbacks(this, animationName, trigger);

            if (CurrentState == State.Attacking || CurrentState == State.AttackingWhileHurt)
			{	
				if (trigger == "Attack")
				{
					handler.HandleAttack();
                }
			}

			if (CurrentState == State.Superpower && trigger == "SuperPower")
			{
			    handler.ActivateChargedPower(true);
			}

			if (CurrentState == State.EnteringLevel && trigger == "SpawnPower")
			{
                if (data.ContainsAnimationWithTrigger("SpawnPower"))
                {
                    handler.ActivateSpawnPower(true);
                }
                else
                {
				    Debug.LogWarning("Unit " + card.config.Id + " - re-import animation for spawn powers");
			    }
			}

            if (CurrentState == State.Dying && trigger == "DeathPower") 
            {
                if (data.ContainsAnimationWithTrigger("DeathPower"))
                {
                    handler.ActivateDeathPower(true);
                }
                else
                {
				    Debug.LogWarning("Unit " + card.config.Id + " - re-import animation for death powers");
			    }
            }

            if (CurrentState == State.Dying && trigger == "DeathFalling")
            {
                unitBody.flying = false;
            }

            if (heroHandler != null && CurrentState == State.Dying && trigger == "Jump")
            {
                var crateHandler = GetComponent<PVPHeroCrateHandler>();
                if (crateHandler != null)
                {
                    crateHandler.Dying();
                }
            }
		}

		/// <summary>
		/// A completed BossEntrance marks the entrance done and releases EnteringLevel to Standing.
		/// OnAnimationEnd repeats this check for animations that only end.
		/// </summary>
		public void OnAnimationComplete(string animation)
		{
			OnUnitAnimationCompletedCallbacks(this, animation);

            if (animation.Contains("BossEntrance"))
            {
                bossEntranceComplete = true;

				if (CurrentState == State.EnteringLevel)
				{
					SetState(State.Standing);
				}
            }
		}

		public void OnAnimationStart(string animation)
		{
			OnUnitAnimationStartedCallbacks(this, animation);
		}

		/// <summary>
		/// Branch order matters because names are matched with Contains. Death is tested first,
		/// then Attack or SuperHit, then GotHit, SuperPower, Spawn, Cast_Spell, Idle_BossEntrance,
		/// and BossEntrance last. A name containing both Attack and GotHit goes to the attack
		/// branch.
		/// </summary>
		public void OnAnimationEnd(string animation)
		{
			OnUnitAnimationEndedCallbacks(this, animation);
				
            if (animation.Contains("Death"))
            {
                if (CurrentState == State.Dying && !keepCorpse)
                {
                    handler.HandleDestroy();
                }
            }
	        else if (animation.Contains("Attack") || animation.Contains("SuperHit"))
	        {
				bool gotHit = animation.Contains("GotHit");

			    if (CurrentState == State.AttackingWhileHurt && !gotHit && !isHero)
			    {
				    // hack fix: even there is unit state change on animation complete,
                    // there is still one network sync tick where animation state is not updated
                    // causing this one frame flickering bug
				    return;
			    }

                // When an attack ends, the attack time is stamped and the target is re-acquired. A
                // non-hero that still faces an in-range target, and is not close enough to
                // retreat, chains straight into another attack; otherwise it stands.
                if (CurrentState == State.Attacking || CurrentState == State.AttackingWhileHurt)
				{
                    handler.lastAttackTime = gameTime;
					State stateToEnter = State.Standing;
					float distance = 0f;
			        target.AcquireTarget(out distance, this);
			        if (!isHero && target.unit != null && direction == GetDirectionToTarget(target.unit))
			        {
				        bool inRange = HasOtherUnitInAttackRange(target.unit);

                        if (inRange)
                        {
                            // Edge distance is the centre distance minus the target's radius.
                            // Example: centre 3 and radius 0.5 give 2.5. With AttackRange 4 and
                            // RetreatDistanceFactor 0.5, 2.5 ≥ 2, so even a unit that can retreat
                            // attacks again.
                            float dist = ((float)Mathf.Sqrt(sqrXZDistanceTo(target.unit))) - target.unit.radiusXZ(this);
                            bool retreating = canRetreat && dist < GetPropertyValue<float>(Property.AttackRange) * (float)CharacterConfig.RetreatDistanceFactor;
                            if (!retreating)
                            {
                                if (TryToAttack(target))
                                {
                                    // TryToAttack will change the state
                                    // restart the animation to 'attack' again
                                    animationHandler.RequestAnimationRestart(false);
                                    return;
                                }
                            }
                        }
					}

			        SetState(stateToEnter);
		        }
	        }
	        else if (animation.Contains("GotHit"))
	        {
	        	// Hurt ends in Standing, or in RunAway for units that want to flee. The change is
	        	// forced so the animation state follows in the same frame.
	        	if (CurrentState == State.Hurt)
	        	{
	        		State stateToEnter = State.Standing;
	        		
	        		if (wantsToRunAway)
	        		{
	        			stateToEnter = State.RunAway;
	        		}
	        		
	        		SetState(stateToEnter, true);
				}
			}
			else if (animation.Contains("SuperPower"))
			{
                if (CurrentState == State.Superpower)
                {
                    float distance = 0f;
                    target.AcquireTarget(out distance, this);
                    SetState(State.Standing);
                }
			}
			else if (animation.Contains("Spawn"))
			{
                if (CurrentState == State.EnteringLevel)
                {
				    SetState(State.Standing);
                }
			}
			else if (animation.Contains("Cast_Spell"))
			{
                if (CurrentState == State.CastSpell)
                {
				    SetState(State.Standing);
                }
			}
            else if (animation.Contains("Idle_BossEntrance"))
            {
                // ! at the moment this seems to be somewhat redundant and spawn happens on
                // trigger, but if state machine is ever implemented or spawn animation does 
                // not have a trigger this should work too.

                // if there is no spawn animation or if there is one but spawn power has fired.
                if (!animationHandler.HasAnimation("Spawn") ||
                    (animationHandler.HasAnimation("Spawn") && handler.spawnPowerActivated))
                {
                    SetState(State.Standing);
                }
            }
            else if (animation.Contains("BossEntrance"))
            {
                bossEntranceComplete = true;

                if (CurrentState == State.EnteringLevel)
                {
                    SetState(State.Standing);
                }
            }
		}

        /// <summary>
        /// Reads the current value of the Damage property that SetupProperties built from
        /// MutableCharacterConfig.damage.
        /// </summary>
        public int GetCurrentDamage()
        {
            return GetProperty<RevertablePropertyRandomInt>(Property.Damage).value.value;
        }

        /// <summary>
        /// Scales current damage by AOEDamagePercentage and rounds. Example: 40 damage at 0.25
        /// gives 10.
        /// </summary>
        public int GetCurrentAOEDamage()
        {
	        return Mathf.RoundToInt(
			        GetProperty<RevertablePropertyRandomInt>(Property.Damage).value.value*(float)CharacterConfig.AOEDamagePercentage);
        }

        public float GetCurrentAOERadius()
        {
	        return GetProperty<RevertablePropertyFloat>(Property.AOERadius).value;
        }

        /// <summary>
        /// Scales the current knockback impulse by AOEKnockbackPercentage with no rounding.
        /// </summary>
        public float GetCurrentAOEKnockback()
        {
	        return GetProperty<RevertablePropertyRandomFloat>(Property.KnockbackImpulse).value.value*(float)CharacterConfig.AOEKnockbackPercentage;
        }

        /// <summary>
        /// Sums damage so it shows as one floating number per Update. CheckHealth consumes the sum
        /// and resets it.
        /// </summary>
        public void AccumulateDamage(int amount, bool showBlood)
        {
            accumulatedDamage += amount;
            showBloodEffect = showBlood;
        }

        /// <summary>
        /// Ignored when the unit has a shield, is invincible, or its body is inactive in the
        /// hierarchy. Negative amounts clamp to 0. HitPoints drop only when the handler allows it,
        /// but the damage number, killer id, callback and flash still run. Hero attackers and
        /// hidden damage skip the hurt reaction below.
        /// </summary>
        public void TakeDamageInternal(int attackerId, int amount, bool hideDamage, bool showBlood)
        {
            if (!canGetDamage || !body.activeInHierarchy)
            {
                return;
            }
            
            int amountClamped = Mathf.Clamp(amount, 0, Int32.MaxValue);

            if (handler.CanApplyDamage())
            {
                HitPoints -= amountClamped;
            }

            Unit attacker = logic.GetCharacter(attackerId);
            if (attacker != null && HitPoints <= 0 && attacker.isHero)
            {
                Messenger.Broadcast("OnEnemyKilledWithZap");
            }
            
            //Keep track of how much damage we did this update
            if (!hideDamage) AccumulateDamage(amountClamped, showBlood);
            
            // Records the attacker of the first hit that leaves the unit not alive; later hits
            // keep that id.
            if (!alive && GetPropertyValue<int>(Property.KillerId) < 0)
            {
                SetPropertyValue<int>(Property.KillerId, attackerId);
            }
            
            OnUnitDamagedCallbacks(this, amountClamped);

			//Flash this unit to indicate damage
			FlashUnitDamage();

            if (attacker != null && attacker.isHero)
            {
                return;
            }

	        if (hideDamage)
	        {
		        return;
	        }

            // An attacking unit moves to AttackingWhileHurt without force, so the debouncer
            // decides when the animation follows. The listed states, Walking among them, are not
            // interrupted; only the remaining states become Hurt.
            if (CurrentState == State.Attacking)
            {
                SetState(State.AttackingWhileHurt, false);
            }
            else if (CurrentState != State.AttackingWhileHurt
                && CurrentState != State.Dying
                && CurrentState != State.Superpower
                && CurrentState != State.CastSpell
                && CurrentState != State.CastCard
                && CurrentState != State.RunToNextStage
                && CurrentState != State.EnteringLevel
                && CurrentState != State.LeaveBehind
                && CurrentState != State.Walking)
            {
                SetState(State.Hurt);
            }
        }

        /// <summary>
        /// Kills any running flash, then sets blue for local units or red for others. The colour is
        /// tweened to transparent black over hitFadeDuration; SetUpdate(true) makes DOTween run the
        /// tween on unscaled time.
        /// </summary>
        private void FlashUnitDamage()
        {
            if (unitHitColorTween != null)
                unitHitColorTween.Kill(false);

            Color valuesIn = IsLocal ? new Color(0f, 0f, 0.6f, 0f) : new Color(1f, 0f, 0f, 0f);
            ApplyHitColor(valuesIn);

            unitHitColorTween = DOTween.To(() => GetHitColor(), newHitColor => ApplyHitColor(newHitColor), new Color(0f, 0f, 0f, 0f), hitFadeDuration)
                .SetUpdate(true);
        }

        private void ApplyHitColor(Color col)
        {
            hitColor = col;
            animationHandler.SetUnitHitColor();
        }

        /// <summary>
        /// Damage goes through the handler first. Knockback then applies only for a direction with
        /// squared length above 0.001, to non-totems, and to units not in Superpower.
        /// </summary>
        public void TakeDamageWithKnockbackInternal(int attackerId, int amount, Vector3 direction, float impulse, bool hideDamage, bool showBlood)
        {
            handler.HandleDamage(attackerId, amount, hideDamage, showBlood);

            // some abilities should lead to knockback with zero damage
	        if (direction.sqrMagnitude > 0.001f && CharacterConfig.CharacterType != CharacterType.Totem && CurrentState != State.Superpower)
	        {
		        ApplyKnockback(direction, impulse);
	        }
        }

        /// <summary>
        /// Tilts the horizontal push upward by KnockbackAngleDeg, clamped to 0..90. The direction's
        /// y is ignored. Example: 30 degrees with direction (1,0,0) and impulse 10 gives (8.66, 5,
        /// 0).
        /// </summary>
        public void ApplyKnockback(Vector3 direction, float impulse)
        {
            float angleDeg = Mathf.Clamp(GetPropertyValue<float>(Unit.Property.KnockbackAngleDeg), 0, 90);
            float angleRad = angleDeg * Mathf.Deg2Rad;
            float xzFactor = Mathf.Cos(angleRad);
            Vector3 unitvec = new Vector3(direction.x * xzFactor, Mathf.Sin(angleRad), direction.z * xzFactor);
            Vector3 actualKnockback = (impulse) * unitvec;

            unitBody.ApplyKnockback(actualKnockback);
        }

        public Direction GetDirection()
        {
            return direction;
        }
        
        /// <summary>
        /// Does nothing for the current state. Leaving EnteringLevel fires a spawn power that has
        /// not activated yet, and a walking totem is made to stand. Direction history is cleared so
        /// facing reacts at once. Without force only CurrentState changes and UpdateState debounces
        /// the animation state; with force both change together.
        /// </summary>
        public void SetState(State state, bool force = false)
        {
            if (state == CurrentState)
            {
                return;
            }

	        if (unitStateHistory != null)
	        {
		        unitStateHistory.Update(state, false);
	        }

            if (CurrentState == State.EnteringLevel && spawnPower != null && !handler.spawnPowerActivated)
            {
                handler.ActivateSpawnPower(false);
            }

            if (state == State.Walking && isTotem)
            {
                state = State.Standing;
            }

            CleanDirectionHistory();
            timeSinceStateSwitch = 0;

            CurrentState = state;

            if (force)
            {
                CurrentAnimationState = state;
            }

            // Side effects per state: RunAway sets wantsToRunAway and changes the layer, Attacking
            // resets the handler's attack bookkeeping, Dying starts death handling, and
            // StandingStill faces Down.
            switch (state)
            {
		        case State.RunAway:
		        {
			        wantsToRunAway = true;
			        gameObject.layer = 14; // This is so it won't block camera
					break;
                }

                case State.Attacking:
                {
	                handler.attackTriggered = false;
					handler.attacksSinceEnteredAttackState = 0;
                    break;
                }
		        
                case State.Dying:
                {
	                handler.HandleDeath();
                    break;
                }

		        case State.StandingStill:
		        {
			        SetDirection(Direction.Down);
			        break;
		        }
            }
        }

        /// <summary>
        /// Only Attacking, AttackingWhileHurt, Hurt and Walking are debounced; any other state is
        /// copied straight into CurrentAnimationState. A debounced state is adopted only when its
        /// timeout has passed since that state was last adopted, measured in Time.fixedTime.
        /// Example: Hurt adopted at 5.0 and requested again at 5.1 with a 0.2 timeout waits until
        /// 5.2. Remote proxies skip the wait.
        /// </summary>
        private void UpdateState()
        {
	        if (unitStateHistory != null)
	        {
		        unitStateHistory.Update(CurrentState);
	        }

	        int stateIndex = -1;

	        switch (CurrentState)
	        {
		        case State.Attacking:
		        {
			        stateIndex = 0;
			        break;
		        }
		        
		        case State.AttackingWhileHurt:
		        {
			        stateIndex = 1;
			        break;
		        }
		        
		        case State.Hurt:
		        {
			        stateIndex = 2;
			        break;
		        }
		        
		        case State.Walking:
		        {
			        stateIndex = 3;
			        break;
		        }
		        default:
				{
					CurrentAnimationState = CurrentState;
					return;
				}
	        }

	        if (CurrentAnimationState != CurrentState)
	        {
		        float timeNow = Time.fixedTime;
		        float elapsed = timeNow - stateDebounding[stateIndex];

		        if (elapsed < stateDeboundingTimeouts[stateIndex] && !handler.IsRemoteProxy())
		        {
					if (unitStateHistory != null)
					{
				        Messenger<Unit, UnitStateHistory>.Broadcast("UnitStateChangeDebouncing", this, unitStateHistory);
					}
		        }
		        else
		        {
					CurrentAnimationState = CurrentState;
			        stateDebounding[stateIndex] = timeNow;
		        }
	        }
        }

        public Card GetCard()
        {
            return card;
        }

        /// <summary>
        /// Frozen units are silent except while dying. Once the handler has triggered an attack,
        /// the melee and ranged stop-attack events are dropped.
        /// </summary>
        public void PlaySound(string eventName)
        {
            if (speedMultiplier.frozen && CurrentState != State.Dying)
            {
                return;
            }

            if (handler.attackTriggered)
            {
                if (eventName == CharacterConfig.soundInfo.stopMeleeAttack || 
                    eventName == CharacterConfig.soundInfo.stopRangedAttack)
                {
                    return;
                }
            }

			DragonFireSound.PostEvent(eventName, this.gameObject);
        }

        /// <summary>
        /// The freeze sound and the particle pause happen only when the unit was not already
        /// frozen. RemoveFreeze resumes them only once speedMultiplier no longer reports frozen.
        /// </summary>
        public void AddFreeze()
        {
            if (!speedMultiplier.frozen)
            {
                PlaySound(CharacterConfig.soundInfo.frozen);
                foreach (var pSystem in transform.GetComponentsInChildren<ParticleSystem>())
                {
                    pSystem.Pause(true);
                }
            }

            speedMultiplier.AddFreeze();
        }

        public void RemoveFreeze()
        {
            speedMultiplier.RemoveFreeze();

            if (!speedMultiplier.frozen)
            {
                PlaySound(CharacterConfig.soundInfo.unfrozen);
                foreach (var pSystem in transform.GetComponentsInChildren<ParticleSystem>())
                {
                    pSystem.Play(true);
                }
            }
        }

	    /// <summary>
	    /// One base value is chosen by priority: the scroll-level multiplier when it applies and
	    /// the camera is not focusing, then speedMultiplier, then nonAnimationSpeedMultiplier, else
	    /// 1. The state then scales it: Hurt by 0.1, RunAway by 1.5, otherwise retreating by
	    /// RetreatVelocityFactor. Example: speedMultiplier 0.5 while Hurt gives 0.05. A body that
	    /// cannot move gets 0.
	    /// </summary>
	    private float GetEffectiveSpeedMultiplier()
	    {
		    if (!unitBody.canMove)
		    {
			    return 0f;
		    }

		    float speed = 1f;

		    // The scroll multiplier applies when no target unit is set, when the unit is outside
		    // the side bounds, or while it runs away.
		    bool applyScrollLevelMultiplier = ((target != null && target.unit == null) || !isBetweenLeftAndRightCameraBounds || CurrentState == State.RunAway);

		    if (applyScrollLevelMultiplier && scrollLevelSpeedMultiplier != null && !CameraFocus.currentlyFocusing)
		    {
			    speed *= scrollLevelSpeedMultiplier.Value;
		    }
		    else if (speedMultiplier.HasMultipliers())
		    {
			    speed = speedMultiplier.multiplier;
		    }
		    else if (nonAnimationSpeedMultiplier.HasMultipliers())
		    {
			    speed = nonAnimationSpeedMultiplier.multiplier;
		    }

		    if (CurrentState == State.Hurt)
		    {
			    speed *= 0.1f;
		    }
		    else if (CurrentState == State.RunAway)
		    {
			    speed *= 1.5f;
		    }
		    else if (isRetreating)
		    {
			    speed *= (float)CharacterConfig.RetreatVelocityFactor;
		    }

		    return speed;
	    }

        void OnClickUnit(Unit data)
        {
            if (data == this)
            {
                handler.HandleClick();
            }
        }

        public bool ClickUnit()
        {
            return handler.HandleClick();
        }

        public bool CanClick()
        {
            return handler.CanClick();
        }

        /// <summary>
        /// Uses the cached power for Spawned, Death and ChargedPowerActivated, and otherwise the
        /// first card power with that trigger type.
        /// </summary>
        public bool IsPowerByTriggerTypeValid(PowerSystem.TriggerType type)
        {
            return GetPowerWithTriggerType(type).Valid(this);
        }

        /// <summary>
        /// Skips when the animation state is already Superpower or the power is invalid. With a
        /// SuperPower animation, the state is forced and the power waits for the SuperPower
        /// trigger; the animation restarts in sync with the given timestamp, or with the test
        /// logic's simulated latency. Without that animation the power fires at once and the unit
        /// stands. Callbacks, a friendly activation sound and the broadcast follow in both cases.
        /// </summary>
        public void ActivateSuperPower(double timeStamp = -1)
        {
            if (GetState() == Unit.State.Superpower)
            {
                return;
            }

            if (!chargedPower.Valid(this))
            {
                return;
            }

            if (animationHandler.HasAnimation("SuperPower"))
            {
				SetState(State.Superpower, true);

                if (timeStamp == -1 && logic is TestBattleLogic)
                {
                    timeStamp = (logic as TestBattleLogic).latencySimulationValue;
                }

                if (timeStamp != -1)
                {
                    animationHandler.RequestAnimationRestartSyncTrigger(timeStamp, "SuperPower", logic is TestBattleLogic);
                }

                Debug.Log("Start superpower for " + gameObject);

                isChargeActivateFXfired = false;
			}
			else
			{
				//Failsafe for characters (boss-cards) WITHOUT superpower animation.
				Debug.Log("No trigger for superpower, activate immediately");
				handler.ActivateChargedPower(false);
				SetState(State.Standing);
	        }

            OnUnitPowerCallbacks(this, chargedPower);

            if (isFriendly)
            {
                DragonFireSound.PostEvent("Play_SuperPowerActivation", this.gameObject);
            }

            Messenger.Broadcast("SuperPowerActivated");
        }

        /// <summary>
        /// Applies HitPointLoss whenever the whole-second part of Time.fixedTime changes, so about
        /// once per second. Example: loss 2 going from 1.9 to 2.0 removes 2 HP once. The damaged
        /// callback fires even for a loss of 0.
        /// </summary>
        private void LoseHealthOverTime()
        {
            uint now = (uint)Time.fixedTime;
            if (now != hitPointLossTick)
            {
                int amountClamped = Mathf.Clamp(GetPropertyValue<int>(Property.HitPointLoss), 0, Int32.MaxValue);
                
                HitPoints -= amountClamped;

                OnUnitDamagedCallbacks(this, amountClamped);

                hitPointLossTick = now;
            }
        }

		/// <summary>
        /// Updates the health bar and shows accumulated damage as floating text and blood effects
		/// </summary>
        private void CheckHealth()
		{
		    // Health bar flags refresh only while alive.
		    if (healthbar != null && alive)
		    {
				healthbar.friendly = isFriendly;
				healthbar.forceHidden = HideUnitComponents();
			}

			if (accumulatedDamage > 0)
			{
                // Floating numbers appear only when the DAMAGE_AMOUNTS player pref is positive,
                // and the value shown is negated.
                if (PlayerPrefs.GetInt("DAMAGE_AMOUNTS") > 0)
		        {
			        FloatingText floatingText = ShowFloatingText(-accumulatedDamage);
			        if (floatingText != null)
			        {
						//Scale floating text size according to damage
						float minScaleMultiplier = 0.5f;
						float maxScaleMultiplier = 1.75f;
						int minDamage = 1;
						int maxDamage = 100;
						// Damage from 1 to 100 maps through a square root to a scale of 0.5 to
						// 1.75. Example: 26 damage gives 25/99 = 0.2525, square root 0.5025, and a
						// scale of about 1.13; 100 or more gives 1.75.
						float scaleNormalization = Mathf.Clamp01( ((float)accumulatedDamage - minDamage) / (maxDamage - minDamage) );
						scaleNormalization = Mathf.Sqrt(scaleNormalization);
						float scaleMultiplier = Mathf.Clamp(minScaleMultiplier + (maxScaleMultiplier-minScaleMultiplier)*scaleNormalization, minScaleMultiplier, maxScaleMultiplier);
						floatingText.transform.localScale = scaleMultiplier*0.01007345f*Vector3.one;
			        }
		        }

                if (showBloodEffect)
                {
                    ShowBloodSplatter(accumulatedDamage);
                    showBloodEffect = false;
                }

                accumulatedDamage = 0;
			}
        }

        private static readonly string[] BloodSplatterEffectNames =
        {
            "BloodSplatterSmallPowerFX",
            "BloodSplatterMediumPowerFX",
            "BloodSplatterPowerFX"
        };

        /// <summary>
        /// Under 20 damage the small effect plays, 20 to 59 the medium one, and 60 or more the
        /// large one. It is placed at the body offset plus half the source height, plus
        /// visualRootOffset.
        /// </summary>
        private void ShowBloodSplatter(int damage)
        {
            int index = 0;

            if (damage >= 20)
            {
                index = 1;
            }

            if (damage >= 60)
            {
                index = 2;
            }

            var spawned = BattleField.Instance.prefabPool.Spawn(BloodSplatterEffectNames[index]);
            if (spawned != null)
            {
                spawned.transform.SetParent(null, false);
                Vector3 chestOffset = data != null
                    ? new Vector3(data.data.bodyPositionX, data.data.bodyPositionY + data.data.sourceHeight/2f, 0f)
                    : Vector3.zero;
                spawned.transform.position = transform.position + chestOffset + visualRootOffset;
            }
        }

		/// <summary>
		/// Returns null when the pool gives no object. Otherwise the text is parented to visualRoot
		/// at local z -0.05.
		/// </summary>
		public FloatingText ShowFloatingText(int amount)
		{
            var fPoolObject = BattleField.Instance.prefabPool.Spawn("FloatingText");
            if (fPoolObject != null)
            {
					var ft = fPoolObject.GetComponent<FloatingText>();
					ft.Init(amount);
               
					fPoolObject.transform.SetParent(visualRoot.transform, false);
					fPoolObject.transform.localPosition = new Vector3(0, 0, -0.05f);
					return ft;
				}
			return null;
		}
        
        private Color GetColor()
        {
            float col = GetColorValue();

            return new Color(col, col, col, 1.0f);
        }
        
        /// <summary>
        /// Gets the color value [0...1].
        /// </summary>
        /// <returns>The color value.</returns>
        private float GetColorValue()
        {
            // Blinks while the charged power is ready: gameTime times 4, truncated, alternates
            // even and odd every quarter second. Example: gameTime 1.1 gives 4, even, so 0.5; 1.3
            // gives 5, odd, so 0.
            if (isChargedPowerReady)
            {
                return ((int) (gameTime * 4) % 2 == 0) ? 0.5f : 0.0f;
            }
            else
            {
                return 0.0f;
            }
        }

        public void MoveTo(Vector3 position)
        {
            unitBody.MoveTo(position);
        }

        /// <summary>
        /// powersActive defaults to false, so calling with one argument also disables powers.
        /// </summary>
        public void UpdateFormationStatus(bool isInFormation, bool powersActive = false)
        {
            tryingToWalkInFormation = isInFormation;
            powersCanBeActivated = powersActive;
        }

        /// <summary>
        /// Totems do not walk: a ready totem off screen is left behind, otherwise it stands. Other
        /// units move only in walking-capable states. Facing is updated from velocity, and the
        /// state becomes RunToNextStage or is left to the handler. The move is then requested for
        /// the next fixed update.
        /// </summary>
        public void RunToTarget(Vector3 dest, bool toNextStage = false)
        {
            if(isTotem && isReadyToPlay)
            {
                if(isOutOfScreen)
                {
                    SetState(State.LeaveBehind);
                }
                else
                {
                    SetState(State.Standing);
                }
            }
            else
            {
                if (CanWalk())
                {
                    runToTarget = dest;

                    SetDirection(GetDirectionFromVelocity());

                    if (toNextStage)
                    {
                        SetState(State.RunToNextStage);
                    }
                    else
                    {
                        handler.DetermineWhetherWalkingOrStanding(false);
                    }

                    MoveTowardsForNextFixedUpdate(runToTarget);
                }
            }
        }

        /// <summary>
        /// Decides from the debounced animation state. States not listed, and LeaveBehind, refuse
        /// walking.
        /// </summary>
        private bool CanWalk()
        {
            if (waiting)
            {
                // If playing a reveal, force everything to stand still
                return false;
            }

            State state = GetState();
            switch (state)
            {
                case State.Standing:
                case State.Walking:
                case State.Hurt:
                case State.Attacking:
                case State.AttackingWhileHurt:
                case State.RunAway:
                case State.RunToNextStage:
                    {
                        return true;
                    }

                case State.Dying:
                case State.Superpower:
                case State.EnteringLevel:
                case State.CastCard:
                case State.CastSpell:
                case State.Spawning:
                case State.Victory:
			    case State.StandingStill:
                    {
                        return false;
                    }

				case State.LeaveBehind:
					return false;
            }
            return false;
        }

        /// <summary>
        /// Aims 1000 units along +x whatever the team, so the destination is far to the right.
        /// </summary>
        public void RunForwardInLevel()
        {
            Vector3 to = transform.position;
            to.x += 1000;

            RunToTarget(to);
        }

        /// <summary>
        /// Totems die at once. Other units target a point 10 units plus their sideline radius
        /// beyond the right bound at their current depth, at height 0.
        /// </summary>
        public void RunAway()
        {
            if (isTotem)
            {
                InstantKill();
            }
            else
            {
                var x = BattleField.Instance.battleAreaBounds.GetBattleAreaBounds(transform.position.z);
	            runAwayTarget = new Vector3(x.y + sidelineCollisionRadius + 10, 0.0f, transform.position.z);

	            SetState(State.RunAway);
            }
        }

		/// <summary>
		/// A mind-controlled unit is switched back to its team before the knockback power and tints
		/// are cleared.
		/// </summary>
		public void ResetPowerEffects()
		{
			if (HasTag(StringHash.MindControlled))
			{
				RemoveTag(StringHash.MindControlled);
                handler.SwitchTeam();
			}

            StopExistingKnockbackPower();

			ResetTint();
		}

        public bool HasRunAway()
        {
            return transform.position.x >= runAwayTarget.x;
        }

        /// <summary>
        /// Each call votes for a direction in a sliding window of the last 10. Facing changes only
        /// to a direction with strictly more votes than the current one, and at most once per 0.2 s
        /// of gameTime unless forced; forcing clears the window first. Example: 6 Right and 4 Up
        /// while facing Right stays Right; 4 Right and 6 Up turns Up after the interval.
        /// </summary>
        public void SetDirection(Direction direction, bool force = false)
        {
            Direction removeDir;

            if (force)
            {
                CleanDirectionHistory();
            }
            else if (directionHistory.Count >= DirectionHistorySize)
            {
                removeDir = directionHistory.Dequeue();
                averageDirection[(int)removeDir]--;
            }

            directionHistory.Enqueue(direction);
            averageDirection[(int)direction]++;

            float now = gameTime;

            if (Mathf.Abs(now - lastDirectionChangeTime) > TimeBetweenDirectionChange || force)
            {
                // Ties keep the current facing, because only a strictly larger count replaces it.
                int max = averageDirection[(int)this.direction];

                for (int i = 0; i < averageDirection.Length; i++)
                {
                    if (averageDirection[i] > max)
                    {
                        max = averageDirection[i];
                        this.direction = (Direction)i;
                        lastDirectionChangeTime = gameTime;
                    }
                }
            }
        }

        private void CleanDirectionHistory()
        {
            lastDirectionChangeTime = 0f;
            directionHistory.Clear();

            for (int i = 0; i < averageDirection.Length; i++)
            {
                averageDirection[i] = 0;
            }
        }

        /// <summary>
        /// When nearly still (XZ speed below 0.1), non-heroes and unlocked heroes keep their
        /// facing, and locked heroes fall back to the default direction.
        /// </summary>
        public Direction GetDirectionFromVelocity()
        {
            Vector3 vel = unitBody.effectiveVelocity;
            Vector2 velXZ = new Vector2(vel.x, unitBody.effectiveVelocity.z);

            if (velXZ.sqrMagnitude < 0.01f )
            {						
                return !isHero || unlockHeroWalk ? direction : GetDefaultDirection();
            }
			
            return GetDirectionFromDelta(velXZ);
        }

        public Direction GetDirectionToTarget(Unit target)
        {
            return GetDirectionToPosition(target.transform.position);
        }

        public Direction GetDirectionToPosition(Vector3 position)
        {
            Vector3 delta = position - transform.position;

            return GetDirectionFromDelta(delta);
        }

        public Direction GetDirectionFromDelta(Vector2 delta)
        {
            return GetDirectionFromDelta(new Vector3(delta.x, 0, delta.y));
        }

        /// <summary>
        /// The angle is measured from the x axis using absolute components. Below 60 degrees the
        /// horizontal result is chosen, otherwise the vertical one. Negative x maps to Right and
        /// positive x to Left; negative z maps to Down. Example: delta (2, 0, 1) is 26.6 degrees,
        /// so Left; (1, 0, 3) is 71.6 degrees, so Up.
        /// </summary>
        public Direction GetDirectionFromDelta(Vector3 delta)
        {
            float deltaX = Mathf.Abs(delta.x);
            float deltaZ = Mathf.Abs(delta.z);

            float angle = Mathf.Atan2(deltaZ, deltaX);

            float diagonalThreshold = Mathf.PI / 3; // 60 degrees

            if (angle < diagonalThreshold)
            {
                return (delta.x < 0) ? Direction.Right : Direction.Left;
            }
            else if (angle >= diagonalThreshold)
            {
                return (delta.z < 0) ? Direction.Down : Direction.Up;
            }

            return Direction.Left;
        }

		#region Hero knockback
		
		/// <summary>
		/// Subscribed only for bosses and heroes with a knockback power. Only the unit of the
		/// message's team reacts. Any running knockback power is finished first, so enemies it
		/// froze are released before the new one starts.
		/// </summary>
		private void OnHealthBarSectionBreak(int section, Team team)
        {
			if(this != null && this.team == team && CharacterConfig != null)
			{
				MemInt damage = CharacterConfig.knockbackPowerDamage;
				MemFloat2 freezeTime = CharacterConfig.knockbackPowerFreezeTime;
				MemFloat3 aoeRadius = CharacterConfig.knockbackPowerRadius;
				MemInt kickbackValue = CharacterConfig.knockbackPowerImpulse;

                StopExistingKnockbackPower();
                knockbackPowerUpdater = StartCoroutine(
                    UseKnockbackPower((float)aoeRadius, (int)damage, (int)kickbackValue, (float)freezeTime, handler.TimeSinceHeroDamaged()));
			}
        }

        /// <summary>
        /// Damages, pushes and freezes every enemy within the radius, then waits the freeze time
        /// minus the time already passed since the hero was damaged, and thaws them. Example: a 2 s
        /// freeze with 0.5 s elapsed waits 1.5 s; if more time has passed than the freeze, they
        /// thaw at once. A damage of 0 or less is passed as hidden damage.
        /// </summary>
        public IEnumerator UseKnockbackPower(float radius, int damage, int knockbackAmount, float freezeTime, double timeSinceHeroDamaged)
        {
			// the target lock must be released so the knocked back units can pick new targets
			target.ReleaseTargetLock(false);
            knockbackPowerAffectedUnits.Clear();
            
            // kick back the enemies
            foreach (var u in BattleField.Instance.handler.Logic.units)
            {
                Unit selectedUnit = u.Value;
                
                if (selectedUnit == this || selectedUnit.team == team)
                {
                    continue;
                }
                
                if (IsInRadius(radius, selectedUnit))
                {
                    knockbackPowerAffectedUnits.Add(selectedUnit);

                    var direction = (selectedUnit.position - position).normalized;

					selectedUnit.handler.HandleDamageKickback(id, damage, direction, knockbackAmount, damage <= 0, true);

					selectedUnit.AddFreeze();
					selectedUnit.target.ReleaseTargetLock(true);
                    selectedUnit.handler.SimulateHeroKnockback(timeSinceHeroDamaged);
                }
            }
            
            BattleField.Instance.prefabPool.Spawn("ShockwaveFX", position, Quaternion.identity);

            float waitTime = freezeTime - (float)timeSinceHeroDamaged;

            if(waitTime > 0f)
            {
                yield return new WaitForSeconds(waitTime);
            }
            
            RemoveKnockbackPowerEffect();

            knockbackPowerUpdater = null;
        }

        /// <summary>
        /// Thaws the affected units before stopping the coroutine, because a stopped coroutine
        /// never reaches its own cleanup.
        /// </summary>
        private void StopExistingKnockbackPower()
        {
            if (knockbackPowerUpdater != null)
            {
                RemoveKnockbackPowerEffect();
                
                StopCoroutine(knockbackPowerUpdater);
            }
        }

        private void RemoveKnockbackPowerEffect()
        {
            foreach (var knockbackPowerAffectedUnit in knockbackPowerAffectedUnits)
            {
                 if (knockbackPowerAffectedUnit != null)
                 {
                     knockbackPowerAffectedUnit.RemoveFreeze();
                 }
            }
        }
        #endregion

        /// <summary>
        /// Starts at the camera bound on the default facing side, or at the unit when no bound is
        /// found, then moves 10 units further that way.
        /// </summary>
        public Vector3 GetForwardPoint()
        {
            if (chachedCameraBound == null)
            {
                chachedCameraBound = CameraBound.positions.Find(p => p.type == (GetDefaultDirection() == Direction.Right ? CameraBound.Type.RIGHT : CameraBound.Type.LEFT));
            }

            Vector3 pos = position;

            if (chachedCameraBound != null)
            {
                pos = chachedCameraBound.transform.position;
            }

            pos.x += (GetDefaultDirection() == Direction.Right ? 10 : -10);

            return pos;
        }

        #region convenience functions and properties for powers

        /// <summary>
        /// Zeroing HitPoints sets alive false through UpdateProperty. No canBeKilled or
        /// canGetDamage check is made.
        /// </summary>
        public void InstantKill()
        {
            HitPoints = 0;
        }

        /// <summary>
        /// Healing is capped at the top of the active health-bar section. Example: max 300 in 3
        /// sections with section 1 active gives a cap of 200, so a heal of 80 at 150 HP reaches
        /// 200. The floating text shows the requested amount, not the amount applied.
        /// </summary>
        public void Heal(int amount)
        {
            if (!alive)
                return;

            var maxHealth = GetProperty<RevertablePropertyInt>(Property.MaxHealth).value;
			var healthSection = maxHealth / hitPointSections;
			var currentRegainSectionMax = healthSection * (activeHealthBarSection + 1);

			HitPoints = Mathf.Min(HitPoints + amount, currentRegainSectionMax);

			ShowFloatingText(amount);
        }

        /// <summary>
        /// In an unflipped world PlayerB gets Right and other teams Left; flipping the world swaps
        /// them.
        /// </summary>
        public Direction GetDefaultDirection()
        {
            return (team == Team.PlayerB) == BattleField.WorldFlipped ? Direction.Left : Direction.Right;
        }

        /// <summary>
        /// Offsets visualRoot by the Projectile bone, with x mirrored unless facing Right. Without
        /// that bone it logs a warning and returns the unit's position.
        /// </summary>
        public Vector3 GetProjectileStartWorldPosition()
        {
            var bone = animationHandler.skeletonAnimation.skeleton.FindBone("Projectile");

            if (bone == null)
            {
                Debug.LogWarning(name + " has no 'Projectile' bone!");
                return transform.position;
            }

            Vector3 startPos = visualRoot.transform.position;

            if (direction == Direction.Right)
            {
                startPos.x += bone.worldX;
            }
            else
            {
                startPos.x -= bone.worldX;
            }

            startPos.y += bone.worldY;

            return startPos;
        }
        #endregion

		public void UpdateHealthBar(bool smooth = true)
		{
			if (healthbar != null)
			{
				healthbar.UpdateWidth(smooth);
			}
		}

		/// <summary>
		/// Sets the flag once the sideline radius fits between the left and right bounds at this
		/// depth. The first time, the EnteredBattleField power fires, and a tag prevents repeats.
		/// In the Battle game state the scroll speed multiplier is cleared.
		/// </summary>
		public void CheckIfInsideBattleAreaBounds()
		{
			var bounds = BattleField.Instance.battleAreaBounds;

            bool isInScrollLevel = logic.ActiveState != null && logic.ActiveState.CurrentState == GameState.State.Battle;
            if (!isInScrollLevel)
            {
                isBetweenLeftAndRightCameraBounds = false;
            }

            var pair = bounds.GetBattleAreaBounds(transform.position.z);

			float myX = transform.position.x;

			if ( (myX - sidelineCollisionRadius) >= pair.x && 
			     (myX + sidelineCollisionRadius) <= pair.y)
			{
				isBetweenLeftAndRightCameraBounds = true;

				if (!HasTag(StringHash.EnteredBattleFieldOnce))
				{
					ActivatePowerByType(PowerSystem.TriggerType.EnteredBattleField);
					AddTag(StringHash.EnteredBattleFieldOnce);
				}
			}

		    if (isInScrollLevel)
		    {
                scrollLevelSpeedMultiplier = null;
			}
		}

		/// <summary>
		/// Turns a target speed into a fraction of MaxVelocity. Example: 3 with MaxVelocity 2 gives
		/// 1.5. Max speed is then refreshed.
		/// </summary>
		public void ScrollLevelMaxSpeed(float speed)
		{
			float multiplier = speed / MutableCharacterConfig.MaxVelocity;
			scrollLevelSpeedMultiplier = multiplier;

		    UpdateMaxSpeed();
		}

	    /// <summary>
	    /// The local handler hides the field of the same name. The power is keyed by the card's
	    /// unique id for that power.
	    /// </summary>
	    public void ActivatePowerByType(PowerSystem.TriggerType triggerType, Dictionary<string, object> additionalNamedValues = null)
	    {
		    var handler = BattleField.Instance.handler.Logic.powerHandler;
		    var power = GetPowerWithTriggerType(triggerType);

            if (power != null)
		    {
                handler.Activate(card.GetPowerUniqueId(power), power, this, additionalNamedValues);
                OnUnitPowerCallbacks(this, power);
            }
	    }

        /// <summary>
        /// Wrap access to maxSpeed
        /// </summary>
        public float maxSpeed
        {
            get { return unitBody.maxVelocity; }
        }

        /// <summary>
        /// Example: MaxVelocity 4 with an effective multiplier of 0.5 gives 2. It must be rerun
        /// after state, retreat or multiplier changes; MoveTowardsForNextFixedUpdate and the
        /// isRetreating setter do so.
        /// </summary>
        public void UpdateMaxSpeed()
        {
            unitBody.maxVelocity = MutableCharacterConfig.MaxVelocity * GetEffectiveSpeedMultiplier();
        }

        /// <summary>
        /// A dying hero that is not the local team broadcasts boss death. Every unit still inside
        /// an aura gets a leave event and the sets are emptied. Then fadable children fade out, the
        /// died callbacks fire and the logic records the kill.
        /// </summary>
        public void HandleDeathInternal()
	    {
            if (isHero && !IsLocal)
            {
                Messenger.Broadcast("OnBossDeath");
            }
            
	    	if (hasOnEnterRadiusPower)
	    	{
		    	foreach (var kvp in unitsInRadius)
		    	{
		            var itemList = kvp.Value;

		            foreach (var item in itemList)
		            {
		                var unit = logic.GetCharacter(item);
                        if (unit != null) OnUnitLeftRadiusCallbacks(this, unit, kvp.Key);
		            }

		            itemList.Clear();
		        }
		    }

	    	// Fade out effects
			foreach (var effect in this.gameObject.GetComponentsInChildren<IFadable>())
			{
				effect.FadeOutBeforeDestroying();
			}

            OnUnitDiedCallbacks(this);
            logic.RegisterKilledUnit(this);
	    }

		/// <summary>
		/// Hands the floating text, health bar, icon container, portrait and charged-power meter
		/// back to the pool. The movement loop sound is stopped here only when the unit is not
		/// dying.
		/// </summary>
		public void OnBeforeDestroy()
		{
			var ft = GetComponentInChildren<FloatingText>();

			if (ft != null)
			{
				BattleField.Instance.prefabPool.Reclaim(ft.gameObject);
			}

			if (healthbar != null)
			{
				BattleField.Instance.prefabPool.Reclaim(healthbar.gameObject);
			}

            if (iconContainer != null)
            {
                BattleField.Instance.prefabPool.Reclaim(iconContainer.gameObject);
            }

            if (portrait != null)
			{
				BattleField.Instance.prefabPool.Reclaim(portrait.gameObject);
			}

            if (chargedPowerMeter != null)
            {
                BattleField.Instance.prefabPool.Reclaim(chargedPowerMeter.gameObject);
                chargedPowerMeter = null;
            }

            if (CurrentState != State.Dying)
            {
                if (hasMovementSounds)
                {
                    PlaySound("Stop" + CharacterConfig.soundBankName + "Loop");
                }
            }
		}

		/// <summary>
		/// Portrait and icon container share one offset: collider height plus healthBarYOffset plus
		/// 0.82, which is 0.4 above the HP bar.
		/// </summary>
		private void SetupBattlefieldPortrait()
        {
            var p = BattleField.Instance.prefabPool.Spawn("BattlefieldPortrait2");

            if (p != null)
            {
                p.transform.SetParent(visualRoot.transform, false);

                p.transform.localPosition = new Vector3(0f, unitCollider.height + 0.82f + CharacterConfig.healthBarYOffset, -0.01f);

                portrait = p.GetComponent<Portrait>();
                portrait.unit = this;
            }
        }
		
        private void SetupIconContainer()
        {
            var icon = BattleField.Instance.prefabPool.Spawn("IconContainer");

            if (icon != null)
            {
                icon.transform.SetParent(visualRoot.transform, false);

                icon.transform.localPosition = new Vector3(0f, unitCollider.height + 0.82f + CharacterConfig.healthBarYOffset, -0.01f);

                iconContainer = icon.GetComponent<IconContainer>();
                iconContainer.unit = this;
            }
        }

        /// <summary>
        /// Heroes, and bosses without an entrance animation, ask for the battle health bar. The
        /// small HP bar is spawned unless the unit is a boss or hero and ShowHealthBarOnHero is
        /// off. Its local x scale is flipped when its world x scale comes out negative.
        /// </summary>
        private void SetupHealthBar()
        {
            if (isBossOrHero)
            {
				if (isHero || !animationHandler.HasAnimation("BossEntrance"))
				{
                    Messenger<Unit, bool>.Broadcast("SetupBattleHealthBar", this, isFriendly);
                }
            }

	        if (ShowHealthBarOnHero || !isBossOrHero)
	        {
		        var barGO = BattleField.Instance.prefabPool.Spawn("HPBar");

		        if (barGO != null)
		        {
					barGO.transform.SetParent(visualRoot.transform, false);

					var yOffset = unitCollider.height + 0.42f + CharacterConfig.healthBarYOffset;
					barGO.transform.localPosition = new Vector3(0f, yOffset, -0.01f);

					Vector3 barScale = barGO.transform.localScale;
					if (barGO.transform.lossyScale.x < 0f)
					{
						barScale.x *= -1f;
						barGO.transform.localScale = barScale;
					}

					healthbar = barGO.GetComponent<HealthBar>();
					healthbar.friendly = isFriendly;
                    healthbar.Init(this);
				}
			}
        }

        /// <summary>
        /// Looks the card up in the owner's collection. If it is missing, a card is built from the
        /// static config, with the tech-tree level applied unless it is -1, and the player level
        /// applied for heroes. initialized and unitHasLanded are set before the MetaPlayer check.
        /// </summary>
        public void SetupUnit(int id, int cardId, Vector3 position, Team team, bool hero, int level, UnitHandler unitHandler, int parentId, int unitSetupBitmask)
        {
            initialized = true;
	        unitHasLanded = false;

            Player player = logic.GetPlayerForTeam(team);
            if (player.MetaPlayer != null)
            {
                card = player.MetaPlayer.FindCard(cardId);

                // fallback:
                if (card == null)
                {
                    CardConfig cardConfig = CardConfigs.GetCardById(cardId);

                    if (cardConfig != null)
                    {
                        card = new Card(cardConfig);
                        if (level != -1)
                        {
                            card.techTree.SetBits(level);
                            card.techTree.Apply(0);
                        }
                        if (hero)
                        {
                            card.ApplyPlayerLevelToHero(player.MetaPlayer);
                        }
                    }
                    else
                    {
	                    card = null;
                        Debug.LogError("Unkown card being played! " + cardId + " WTF ?");
                    }
                }

				SetupUnit(id, card, position, team, hero, unitHandler, parentId, unitSetupBitmask);
			}
            else
            {
                Debug.LogError("We lost metaplayer for player " + team + "! WTF?");
            }
        }
            
        // ----------------------- 
        // setup
        // -----------------------

        public void SetupUnit(int id, Card card, Vector3 position, Team team, bool hero, UnitHandler unitHandler, int parentId, int unitSetupBitmask)
        {
            // Order matters below. Powers and aura radii come before tags. Physics radii come
            // before SetupProperties, which checks AttackRange against them. Properties come
            // before the animation handler and UI. The health fix-ups follow RegisterUnit, and
            // handler.AfterSetup follows pathfinding.
            initialized = true;
            powersCanBeActivated = true;
            tryingToWalkInFormation = false;

            var trigger = gameObject.AddComponent<UnitTouchHandler>();
            trigger.Init(this);

            target = new Target();
            this.team = team;
            originalTeam = team;
            this.id = id;

            transform.position = position;
            cardCastPosition = position;
            spawnHeight = position.y;
            this.card = card;
            tags = new HashSet<int>();
            isHero = hero;
            timeSinceStateSwitch = 0f;
            direction = GetDefaultDirection();
            accelTimeUntilMaxVelocity = 0.1f;
            handler = unitHandler;

            int cardId = card.config.Id;

            // ----------------------- 
            // setup
            // -----------------------

            SetupDeathPower(cardId);
            SetupSpawnPower(cardId);

            float maxAuraPowerRadius = 0;

            // Each enabled EnteredRadius power evaluates its Radius expression with the power's
            // modifier values. The largest radius also sizes a totem reticle.
            var auraPowers = card.powers.FindAll(p => p.triggerType == PowerSystem.TriggerType.EnteredRadius &&
                p.enabled);

            if (auraPowers != null && auraPowers.Count > 0)
            {
                unitsInRadius = new Dictionary<float, HashSet<int>>();
                foreach(var power in auraPowers)
                {
                    var expression = power.trigger.GetParameter<Expression>("Radius");
                    PowerSystem.PowerTools.UpdateConstants(expression, power.powerModifersNamedValues);

                    float radius = expression.EvaluateFloat();
                    
                    maxAuraPowerRadius = Mathf.Max(maxAuraPowerRadius, radius);
                    
                    unitsInRadius.Add(radius, new HashSet<int>());
                }

                hasAuraPower = true;
            }

            // The spawn power's selection can also make the unit an aura and widen the reticle
            // radius.
            if (spawnPower != null)
            {
                spawnPower.Valid(this);

                var powerData = logic.powerHandler.GetActivePowerData(card.GetPowerUniqueId(spawnPower));

                if (!hasAuraPower)
                {
                    hasAuraPower = powerData.isAura;
                }

                if (powerData.simulatedSelection.radius > maxAuraPowerRadius)
                {
                    maxAuraPowerRadius = powerData.simulatedSelection.radius;
                }
            }

            // Totem auras get a reticle only when the radius is below 20.
            if (hasAuraPower && isTotem)
            {
                if (maxAuraPowerRadius < 20f)
                {
                    SetupReticle(card.config.Id, maxAuraPowerRadius);
                }
            }

            hasProjectilePower = !(card.powers.Find(p => p.triggerType == PowerSystem.TriggerType.ProjectileHit && p.enabled) == null);

            // ------------------------
            // Hard coded tags
            // ------------------------
            
            // first, special tags
            if (isHero)
            {
                // Tags are stored as string hash codes and compared only within the running
                // process.
                tags.Add(StringHash.Hero.GetHashCode());
            }

            foreach (var tag in CharacterConfig.Tags)
            {
                tags.Add(tag.GetHashCode());
            }

            tags.Add(card.config.theme.GetHashCode());
            // The character type's name is also a tag, for example Totem.
            tags.Add(CharacterConfig.CharacterType.ToString().GetHashCode());

            if (CharacterConfig.hasProjectile)
            {
            	tags.Add(StringHash.HasProjectile);
            }

            speedMultiplier = new Speed();
            nonAnimationSpeedMultiplier = new Speed();

            // The shadow is tinted green for PlayerA and red for any other team.
            shadow.GetComponent<SpriteRenderer>().color = team == Team.PlayerA ? Color.green : Color.red;

            // -------------------------------------
            // Setup unit physics
            // -------------------------------------

            unitBody = GetComponent<CharacterPhysics>();
            unitBody.team = (byte)team;

            if (unitBody == null)
            {
                Debug.LogError("New physics missing - Regenerate character prefab - " + base.gameObject.name);
                unitBody = base.gameObject.AddComponent<CharacterPhysics>();
            }

            unitBody.mass = (float)CharacterConfig.Physical.Weight;
            unitBody.totem = isTotem;

            {
				//Radius still takes the destructible radius scaling into account. So we uneffect that.
				float radius = card.config.GetActualColliderRadius();
				// The vertical semi-axis is twice the radius. The same-team z axis is scaled by
				// sameTeamColliderScaleZ.
				unitBody.radii = new Vector3(radius , radius*2, radius);
				unitBody.sameTeamRadii = new Vector3(radius, radius*2, CharacterConfig.sameTeamColliderScaleZ*radius);
            }

            unitBody.enableUnitCollisions = true;
            unitBody.kinematic = true;
            unitBody.flying = isFlying;

            unitCollider = GetComponent<CapsuleCollider>();
            float prevHeight = unitCollider.height;
            unitCollider.radius = card.config.GetActualColliderRadius();
            unitCollider.height = prevHeight;

            // Capsule height is raised to at least its diameter. Example: radius 0.6 and height
            // 1.0 give 1.2.
            if (unitCollider.radius * 2 > unitCollider.height)
            {
                unitCollider.height = unitCollider.radius * 2;
            }

            //Unitcollider center has the same height as collider height
            unitCollider.center = new Vector3(0, unitCollider.height/2f, 0);
            shadow.transform.localScale = new Vector3(unitCollider.radius * 2, unitCollider.radius * 2, 1);

            // Colliders still on a material named Default get a new material with zero friction
            // and bounce. Minimum combine keeps contacts frictionless whatever the other surface
            // is.
            if (unitCollider.material.name.Contains("Default"))
            {
	            PhysicMaterial material = new PhysicMaterial(base.name + "_physicMaterial");

	            material.dynamicFriction = 0f;
	            material.staticFriction = 0f;
	            material.bounciness = 0f;
	            material.frictionCombine = PhysicMaterialCombine.Minimum; 
                unitCollider.material = material;
            }

			isBetweenLeftAndRightCameraBounds = false;

            SetupProperties(parentId);
            SetInitialState();
            SetupAnimationHandler();
            SetupHealthBar();
            SetupIconContainer();
            SetupChargedPower(cardId);
            UpdateMaxSpeed();

            RegisterUnit();
            
			//Fix values that could have been cheated on install packages
			SetPropertyValue<int>( Property.HitPoints, Math.Max(1, GetPropertyValue<int>(Property.HitPoints)) );
			// MaxHealth is replaced by a new object of at least 1, which clamps HitPoints again
			// through UpdateProperty.
			SetProperty<RevertablePropertyInt>( Property.MaxHealth, new RevertablePropertyInt( Math.Max(1, GetProperty<RevertablePropertyInt>(Property.MaxHealth).value) ) );

			UpdateHealthBar(false);

	        // Revived adds the revive tint. Mindcontrolled adds the tag and tint, so
	        // ResetPowerEffects can switch the unit back.
	        UnitSetupBitmask setupBitmask = (UnitSetupBitmask)unitSetupBitmask;
            if ((setupBitmask & UnitSetupBitmask.Revived) == UnitSetupBitmask.Revived)
            {
				AddTint(PowerSystem.ReviveEffect.reviveColor);
            }
			if ((setupBitmask & UnitSetupBitmask.Mindcontrolled) == UnitSetupBitmask.Mindcontrolled)
			{
				AddTag(StringHash.MindControlled);
				AddTint(PowerSystem.SwitchTeamEffect.switchTeamColor);
			}

            SetupUnitDebug();

			// Ordinary units without a parent, and boss entrances, start hidden until Activate
			// shows them.
			if ((!isBossOrHero && parentId < 0) ||
				bossEntrance)
			{
				HideBody(true);
			}

            if (isBossOrHero)
            {
                if (CharacterConfig.hasKnockbackPower)
                {
				    Messenger<int, Team>.AddListener("OnBattleHealthBarSectionBreak", OnHealthBarSectionBreak);
                }
                // if has Cast_Spell_Phone trigger assume that this hero can use spells
                if (animationHandler.HasAnimation("Cast_Spell_Phone"))
                {
                    heroHandler = gameObject.GetOrAddComponent<HeroHandler>();
                    heroHandler.Init(this);
                }
            }

	        if (isHero)
	        {
		        WieldWeapon();
	        }

            // init pathfinding
            pathfinding = gameObject.GetOrAddComponent<UnitPathfinding>();
            pathfinding.SetupNavigation(this);

            handler.AfterSetup();

            CheckIfInsideBattleAreaBounds();

            // Without a cutscene trigger, the entrance hides the boss's HP bar and pushes the
            // BossEntrance game state.
            if (bossEntrance)
            {
                if (BossEntranceAndDeath.optionsOverride != null && !BossEntranceAndDeath.optionsOverride.triggeredByCutscene)
                {
                    HideHPBar(true);
                    logic.PushState(GameState.State.BossEntrance);
                }
            }

            //Make sure units are off the kill list
            logic.RemoveUnitFromDiedList(this);

            if (Debug.isDebugBuild)
            {
                //Initialize diagnostics/testing tools
                unitStateHistory = new UnitStateHistory(this);
            }

            // Cached once. The movement sound and the stop sound in OnBeforeDestroy read this
            // flag.
            hasMovementSounds = HasTag("HasMovementSounds");
        }

		private void HideHPBar(bool hide)
		{
			if (healthbar != null)
			{
				healthbar.forceHidden = hide;
			}
		}

        /// <summary>
        /// Without fade, body and shadow toggle at once. With fade, the alpha tween runs and the
        /// final visibility is applied when the tween is killed.
        /// </summary>
        public void HideBody(bool hide, bool fade = false)
        {
            if (!fade)
            {
                body.SetActive(!hide);
                shadow.SetActive(!hide);
            }
            else
            {
				FadeInOut(hide);
            }
        }

		/// <summary>
		/// DOTween calls OnKill both on completion and on an early Kill, so an interrupted fade
		/// still applies its final visibility.
		/// </summary>
		private void FadeInOut(bool hide)
		{
			if (unitAlphaTween != null)
			{
				unitAlphaTween.Kill();
			}

            // A fade-out starts fully opaque. A fade-in starts transparent and shows the body
            // first, so the tween is visible.
            if (hide)
                ApplyAlpha(1);
            else
            {
                ApplyAlpha(0);
                HideBody(false);
            }
            
            unitAlphaTween = DOTween.To(() => GetAlpha(), c => { ApplyAlpha(c); }, hide ? 0 : 1, alphaFadeDuration)
                .SetUpdate(true)
                .OnKill(() => HideBody(hide));
        }

        private void ApplyAlpha(float value)
        {
            alpha = value;
            animationHandler.SetUnitAlpha();
        }

        public void WieldWeapon()
        {
            if (!isHero)
            {
                Debug.LogError(this + " is not hero!");
                return;
            }

            handler.WieldWeapon();
        }

        // basic properties is information how the unit is built before activation
        private void SetupProperties(int parentId)
        {
            //NOTE: Unit properties are set here
            
            SetProperty<RevertablePropertyRandomInt>(Property.Damage, new RevertablePropertyRandomInt(MutableCharacterConfig.damage));
            SetProperty<RevertablePropertyRandomFloat>(Property.KnockbackImpulse, new RevertablePropertyRandomFloat(MutableCharacterConfig.knockbackImpulse));
            SetProperty<RevertablePropertyFloat>(Property.AOERadius, new RevertablePropertyFloat(MutableCharacterConfig.AOERadius));
            SetPropertyValue<bool>(Property.HasProjectile, CharacterConfig.hasProjectile);
	      	SetPropertyValue<float>(Property.AttackRange, MutableCharacterConfig.attackRange);
	        SetPropertyValue<float>(Property.AgroRangeMultiplyer, (float)CharacterConfig.agroRangeMultiplier);
	        SetPropertyValue<MemInt2>(Property.HitPoints, (MemInt2)MutableCharacterConfig.health.value);
	        SetPropertyValue<MemInt>(Property.HitPointLoss, (MemInt)MutableCharacterConfig.healthLoss.value);
	        // MaxHealth starts equal to the starting HitPoints just stored.
	        SetProperty<RevertablePropertyInt>(Property.MaxHealth, new RevertablePropertyInt(GetPropertyValue<int>(Property.HitPoints)) );
	        SetPropertyValue<float>(Property.KnockbackAngleDeg, (float)CharacterConfig.knockbackAngleDeg);
	        SetProperty<ProjectileConfig>(Property.Projectile, CharacterConfig.ProjectileConfig);
	        SetPropertyValue<float>(Property.TimeInBetweenAttacks, MutableCharacterConfig.timeInBetweenAttacks);
            SetProperty<Weapon>(Property.ActiveHeroWeapon, null);
	        SetPropertyValue<int>(Property.ParentId, parentId);
	        SetPropertyValue<MemInt>(Property.AttackCounter, 0);
		    SetPropertyValue<int>(Property.ChargedPowerUseCounter, 0);
		    SetProperty<RevertablePropertyFloat>(Property.ThreatFactor, new RevertablePropertyFloat(1));
			SetPropertyValue<int>(Property.KillerId, -1);

			// AttackRange must reach past the larger horizontal collision radius; otherwise it is
			// raised to 1.05 times that radius. Example: radius 0.8 with range 0.5 becomes 0.84.
			float radius = Mathf.Max(unitBody.radii.x, unitBody.radii.z);
			if (GetPropertyValue<float>(Property.AttackRange) < radius)
			{
				Debug.LogWarning("Unit [ " + name + " ] attack range too small. Radius: " + radius + " Attack Range: " + GetPropertyValue<float>(Property.AttackRange));
				SetPropertyValue<float>(Property.AttackRange, radius * 1.05f);
			}
        }
        
        // SETUP: Death power
        private void SetupDeathPower(int cardId)
        {
        	// GetPower returns the first enabled card power with the trigger type, or null.
        	deathPower = GetPower(PowerSystem.TriggerType.Death);
		}

        // SETUP: Spawn power
        private void SetupSpawnPower(int cardId)
        {
        	spawnPower = GetPower(PowerSystem.TriggerType.Spawned);
        }

        // SETUP: Charged power
        private void SetupChargedPower(int cardId)
        {
		    // Charge starts at 0. With a charged power, this sets up the regen rate, the portrait,
		    // a reticle sized from its selection (1 when it selects everything), the automatic
		    // flag and the use limit. Without one, regen and uses are 0.
		    chargedPower = GetPower(PowerSystem.TriggerType.ChargedPowerActivated);

		    chargedPowerCharge = 0.0f;

		    hasChargedPower = chargedPower != null;
		    
		    if (hasChargedPower)
		    {
		    	// default value - can be replaced with a RevertablePropertyFloat for modductions
		        SetProperty<RevertablePropertyFloat>(Property.ChargedPowerRegenRate, new RevertablePropertyFloat(MutableCharacterConfig.ChargedPowerRegenRate));
		    	
                SetupBattlefieldPortrait();

                var selection = BattleField.Instance.handler.Logic.powerHandler.GetSelectionForChargedPower(this);

                hasAuraPower = selection.isAura;

                float radius = selection.selectsEverything ? 1.0f : selection.radius;

		        // reticle
	            SetupReticle(cardId, radius);

			    hasChargedPowerAutomatic = chargedPower.trigger.HasParameter("Automatic") && chargedPower.trigger.GetParameter<bool>("Automatic");
                if (chargedPower.trigger.HasParameter("ChargedPowerMaxUseCounter"))
                {
                    maxChargedPowerUse = chargedPower.trigger.GetParameter<Expression>("ChargedPowerMaxUseCounter").EvaluateInt();
                }
                else
                {
                    maxChargedPowerUse = Int32.MaxValue;
                }
		    }
		    else
		    {
		        SetProperty<RevertablePropertyFloat>(Property.ChargedPowerRegenRate, new RevertablePropertyFloat(0));

			    maxChargedPowerUse = 0;
                hasChargedPowerAutomatic = false;
			}
        }

        /// <summary>
        /// Only units with a reticle name configured get a reticle. The instance goes under
        /// visualRoot, its scale is multiplied by the radius but never by less than 1, and it
        /// starts inactive unless asked otherwise.
        /// </summary>
        private void SetupReticle(int cardId, float radius, bool activateOnStart = false)
        {
            GameObject ret = null;

            if (!string.IsNullOrEmpty(CharacterConfig.ChargedPowerReticle))
            {
                AssetConfig reticleAsset = GameManagers.Instance.AssetConfigs.FindAssetConfig("AttackPowerRet");

                if (reticleAsset == null)
                {
                    Debug.LogError("Missing charged power reticle asset '" + CharacterConfig.ChargedPowerReticle + "'");
                }
                else
                {
                    ret = AssetManagement.Instance.AssetCache.GetAsset<GameObject>(reticleAsset.Bundle, reticleAsset.Name);
                    if (ret == null)
                    {
                        Debug.LogError("ChargedPowerReticle asset " + reticleAsset.Name + " not found for " + cardId);
                    }
                }
            }

            if (ret != null)
            {
                chargedPowerReticle = UnityEngine.Object.Instantiate(ret) as GameObject;

                Transform t = chargedPowerReticle.transform;

            // set parent
                t.SetParent(visualRoot.transform, false);

            // set scale
                radius = Mathf.Max(1, radius);
                t.localScale *= radius;
                chargedPowerReticle.SetActive(activateOnStart);
            }
        }

        // SETUP: Animation Handler
        private void SetupAnimationHandler()
		{
			// Sets up the handler and plays the first animation right away, so the initial state
			// set just before is shown.
			animationHandler = GetComponent<CharacterAnimationHandler>();

			if (animationHandler != null)
			{
				animationHandler.Setup();

				animationHandler.UpdateAnimation();
			}
			else
			{
				Debug.LogError("The character " + card.config.Id + " prefab is missing CharacterAnimationHandler! Should recreate the prefab");
			}

			StartCoroutine(DisableSpawnAnimationForDisabledSpawnPower());
        }

		private void SetupUnitDebug()
		{
			if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
			{
				if (PlayerPrefs.GetInt("AGRO_RANGE_VISUALIZATION", 0) > 0)
				{
					float attackRange = GetPropertyValue<float>(Unit.Property.AttackRange);
					float agroRange = GetPropertyValue<float>(Unit.Property.AttackRange) * GetPropertyValue<float>(Unit.Property.AgroRangeMultiplyer);
					DebugVisualization.AddCircleVisulaization(gameObject, minXZRadiusOpponentTeam, new Color(1f, 1f, 0f, 0.7f));
					if (attackRange != minXZRadiusOpponentTeam)
						DebugVisualization.AddCircleVisulaization(gameObject, attackRange, new Color(1f, 0f, 0f, 0.8f));
					if (agroRange != attackRange)
						DebugVisualization.AddCircleVisulaization(gameObject, agroRange, new Color(0f, 0f, 1f, 0.4f));

					if (isBossOrHero)
					{
						Direction dir = GetDefaultDirection();
						float agroLineX = dir == Direction.Right ? PlayerConfig.AgroHeroThreshold : -PlayerConfig.AgroHeroThreshold;
						DebugVisualization.AddLineVisualization(gameObject, new Vector3(agroLineX, 10.0f), new Vector3(agroLineX, -10.0f), new Color(0f, 0f, 0f));
					}
					else
					{
						var agroline = new Vector3(0f, agroRange);
						Direction dir = GetDefaultDirection();
						DebugVisualization.AddRectangularVisualization(gameObject, agroline, dir == Direction.Right ? 2 : -2, 2f*agroRange, Color.cyan);
					}
				}
			}
		}

        /// <summary>
        /// Waits until data and the animation handler exist, then for the end of the frame. If the
        /// spawn power is missing, disabled or invalid while the animation carries a SpawnPower
        /// trigger, EnteringLevel switches to idle animations and restarts, so no spawn animation
        /// plays for a power that will not fire.
        /// </summary>
        private IEnumerator DisableSpawnAnimationForDisabledSpawnPower()
        {
            //Wait for the assets to have loaded properly
			while(data == null || animationHandler == null)
				yield return null;

            yield return new WaitForEndOfFrame();

            if (spawnPower == null || !spawnPower.enabled || !spawnPower.Valid(this))
            {
				if (data.ContainsAnimationWithTrigger("SpawnPower"))
				{
	                animationHandler.SetOverrideAnimation(State.EnteringLevel, new Dictionary<int, string[]>
	                {
	                    {0, new[] {"Idle_Side_Left"}}, 
	                    {1, new[] {"Idle_Side"}}, 
	                    {2, new[] {"Idle_Side"}},
	                    {3, new[] {"Idle_Side"}}
	                });
	                animationHandler.RequestAnimationRestart(false);
				}
            }
        }

        private void RegisterUnit()
        {
            BattleLogic logic = BattleField.Instance.handler.Logic;
            logic.RegisterUnit(this);
        }

        private PowerSystem.Power GetPower(PowerSystem.TriggerType type)
        {
            PowerSystem.Power power = null;

            if (card.powers != null)
            {
                power = card.powers.Find(power1 => power1.triggerType == type && power1.enabled);
            }

            return power;
        }

        /// <summary>
        /// Unlike GetPower, this includes disabled powers, and it returns null rather than an empty
        /// list when the card has no power list.
        /// </summary>
        public List<PowerSystem.Power> GetAllPowersWithTriggerType(PowerSystem.TriggerType type)
        {
            var powers = new List<PowerSystem.Power>();

            var cardPowers = card.powers;

            if (cardPowers == null)
            {
                return null;
            }

            powers = cardPowers.FindAll(p => p.triggerType == type);

            return powers;
        }

        /// <summary>
        /// The fallback search does not check enabled, so it can return a disabled power.
        /// </summary>
        public PowerSystem.Power GetPowerWithTriggerType(PowerSystem.TriggerType type)
        {
            PowerSystem.Power power = null;

            switch (type)
            {
                case PowerSystem.TriggerType.Spawned:
                {
                    power = spawnPower;
                    break;
                }      
                case PowerSystem.TriggerType.Death:
                {
                    power = deathPower;
                    break;
                }      
                case PowerSystem.TriggerType.ChargedPowerActivated:
                {
                    power = chargedPower;
                    break;
                }      
            }
            
            // fallback:

            if (power == null)
            {
                var cardPowers = card.powers;

                if (cardPowers == null)
                {
                    return null;
                }

                power = cardPowers.Find(p => p.triggerType == type);
            }

            return power;
        }

        /// <summary>
        /// Forced so the animation state matches at once: bosses start in EnteringLevel, heroes in
        /// Standing, and all others in Spawning until Activate.
        /// </summary>
        private void SetInitialState()
        {
            if (isBoss)
            {
                SetState(State.EnteringLevel, true);
            }
            else if (isHero)
            {
                SetState(State.Standing, true);
            }
            else
            {
                SetState(State.Spawning, true);
            }
        }

        private void onStartBattle()
        {
		    isBetweenLeftAndRightCameraBounds = false;
        }

        /// <summary>
        /// An animation speed override of 0 freezes the rig while the boss-entrance trigger holds,
        /// and 1 restores it.
        /// </summary>
        private void StopAnimationOnBossEntranceTigger(bool stop)
        {
            animationHandler.animationMultiplierOverride = (stop) ? 0 : 1;
        }

        /// <summary>
        /// Only projectile users that can move may retreat, and only if a ray away from the target
        /// runs farther than two sideline radii before reaching the boundary.
        /// </summary>
        public bool CanRetreat(Unit targetUnit)
        {
			//Cannot retreat if has no rangeass
			 if(!GetPropertyValue<bool>(Unit.Property.HasProjectile) || !unitBody.canMove)
				return false;

			//Cannot retreat if blocked wherever we would go
            Vector3 dir = -(targetUnit.transform.position - this.transform.position);
			dir.y = 0;
			dir.Normalize();
			if (dir.sqrMagnitude > 0 && unitBody.RayCastToBoundary(dir) <= unitBody.sidelineCollisionRadius*2)  //Units have 0.25 damping so we need a bit of leeway
				return false;

			return true;
		}		

        /// <summary>
        /// Skipped in multiplayer modes. A living hero unlocks walking when running to the next
        /// stage, or when hand and deck are empty and its team has at most one character. The latch
        /// only sets, and kinematic follows it.
        /// </summary>
        public void CheckHeroUnlock()
        {
            if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer
                || LevelLoader.gameSettings.Mode == GameMode.LocalPvp)
            {
                return;
            }

            if (isHero && alive)
            {
                Player player = logic.GetPlayerForTeam(team);

				bool currentlyPlayedCardsNoLeftOrTooFewAvaliableForPlaying = CurrentState == State.RunToNextStage ||
	                player.Hand.cards.Count == 0 && player.Deck.cards.Count == 0 && logic.GetNumberOfCharactersForTeam(team) <= 1;

                unlockHeroWalk = currentlyPlayedCardsNoLeftOrTooFewAvaliableForPlaying || unlockHeroWalk;

                unitBody.kinematic = !unlockHeroWalk;
            }
        }

        #region logic

        /// <summary>
        /// Moving means a squared horizontal speed above 0.07, about 0.26 units per second. The
        /// sound parameter is then 1, else 0.
        /// </summary>
        private void CheckMovementSoundRTCP()
        {
            if (!hasMovementSounds)
            {
                return;
            }

            var vel = unitBody.effectiveVelocity;
            vel.y = 0;
            bool isMoving = vel.sqrMagnitude > 0.07f;

            DragonFireSound.SetRTCP(CharacterConfig.soundInfo.movementRTCP, isMoving ? 1f : 0f, gameObject);
        }

        /// <summary>
        /// Landing is detected once, on the first fixed tick where the unit is ready and grounded.
        /// It fires the landing callbacks and the grounded sound before the handler's fixed update.
        /// </summary>
        private void GameFixedUpdate()
        {
        	if (!unitHasLanded && isReadyToPlay && grounded)
        	{
        		unitHasLanded = true;

                OnUnitLandedCallbacks(this);

				DragonFireSound.PostEvent(CharacterConfig.soundInfo.grounded,
                    gameObject, null, null);
        	}

            handler.HandleFixedUpdate();

            CheckMovementSoundRTCP();

            CheckPositionRTCP();
        }

        /// <summary>
        /// Maps x across the dynamic bounds at the camera position onto 25 to 75, then through the
        /// volume curve. Example: bounds (0, 20) with x 10 give 0.5 times 50 plus 25, which is 50.
        /// Units outside the bounds fall below 25 or above 75.
        /// </summary>
        private void CheckPositionRTCP()
        {
            var currentBounds = BattleField.Instance.battleAreaBounds.GetDynamicBattleAreaBounds(BattleField.Instance.battleCamera.transform.position.x, transform.position.z);
            float percentage = ((transform.position.x - currentBounds.x) / (currentBounds.y - currentBounds.x)) * 50 + 25;
            this.volume = SingletonScriptableObject<SoundSettings>.Instance.unitVolumeOnField.Evaluate(percentage);
			DragonFireSound.SetRTCP(CharacterConfig.soundInfo.volumeRTCP, this.volume, gameObject);
		}

        #endregion

        /// <summary>
        /// String tags are compared by hash code, matching how SetupUnit stores them.
        /// </summary>
        public bool HasTag(string tag)
        {
            return HasTag(tag.GetHashCode());
        }

        public bool HasTag(int tag)
        {
            return tags != null ? tags.Contains(tag) : false;
        }

        /// <summary>
        /// Returns false when the tag hash is already present.
        /// </summary>
        public bool AddTag(int tag)
        {
            return tags.Add(tag);
        }

        public bool AddTag(string tag)
        {
            return AddTag(tag.GetHashCode());
        }

        public bool RemoveTag(int tag)
        {
            return tags.Remove(tag);
        }

        public bool RemoveTag(string tag)
        {
            return RemoveTag(tag.GetHashCode());
        }

        /// <summary>
        /// The newest tint is shown. RemoveTint drops the first matching entry and shows the last
        /// one left, or white when none remain.
        /// </summary>
        public void AddTint(Color col)
        {
            tints.Add(col);
			tint = col;
            animationHandler.SetTintColor();
        }

        public void RemoveTint(Color c)
        {
            for (int i = 0; i < tints.Count; i++)
            {
                if (tints[i] == c)
                {
                    tints.RemoveAt(i);
                    break;
                }
            }
			tint = tints.Count != 0 ? tints.LastOrDefault() : new Color(1f, 1f, 1f, 1f);
            animationHandler.SetTintColor();
        }

		private void ResetTint()
		{
			// Only pushes the white tint to the animation handler when tints were actually active.
			if (tints.Count > 0)
			{
				tints.Clear();
				tint = new Color(1f, 1f, 1f, 1f);
				animationHandler.SetTintColor();
			}
		}

        public Color GetTint()
        {
            return tint;
        }

        public Color GetHitColor()
		{
			return hitColor;
		}

	    public float GetAlpha()
        {
            return alpha;
        }

        /// <summary>
        /// Alive units animate at the speed multiplier, so a zero multiplier stops their animation.
        /// </summary>
        public float GetTimeScale()
        {
            // if dead - don't freeze the animations
            return alive ? speedMultiplier.multiplier : 1.0f;
        }
	}
}
