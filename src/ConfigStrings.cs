/*
 * Collects the string keys the program uses to look up values by name, as compile-time constants
 * in one static class with four nested static classes for narrower areas. C# inlines const strings
 * into every caller at compile time, so changing a value means recompiling each assembly that
 * references it. Several fields share the same text, so a lookup through any of them reads the
 * same key. Several others hold text that differs from their identifier, so searching the data for
 * an identifier name can miss the key it stands for.
 */
namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Identifier casing is mixed, UPPER_CASE beside PascalCase, and means nothing. Only the string
	/// value is the key text, so two fields with different identifiers but equal values name the
	/// same key. For example, ID and Id both compile to the literal "Id", and a caller using either
	/// produces identical code.
	/// </summary>
	public static class ConfigStrings
	{
        public const string ColorA = "ColorA";
        public const string ColorB = "ColorB";
        public const string GearCustomization = "GearCustomization";
        public const string SoftCurrencyReward = "SoftCurrencyReward";
        /// <summary>
        /// PositionOffset has the same text as PowerSystem.PositionOffset, so both name one key.
        /// </summary>
        public const string PositionOffset = "PositionOffset";

        /// <summary>
        /// ExperienceReward is a different key from EXP_REWARD ("ExpReward") and EXP ("Exp") below,
        /// even though the identifiers look related. A value stored under one text is not found
        /// through the others.
        /// </summary>
        public const string ExperienceReward = "ExperienceReward";
        /// <summary>
        /// ID and Id both hold "Id" and can be used interchangeably wherever a key is expected.
        /// </summary>
        public const string ID = "Id";
        public const string Id = "Id";
        /// <summary>
        /// NAME and PowerSystem.Name share the text "Name".
        /// </summary>
        public const string NAME = "Name";
        /// <summary>
        /// TYPE and Type are a second pair of aliases, both holding "Type". PowerSystem.NodeType,
        /// WeaponSystem.SpecialPowerType and StoriesSystem.actionType also hold "Type".
        /// </summary>
        public const string TYPE = "Type";
        public const string Type = "Type";
        public const string ACTIVATION_TYPE = "ActivationType";
        public const string ASSETS = "Assets";
        /// <summary>
        /// ASSET_ID and PowerSystem.AssetId both hold "AssetId".
        /// </summary>
        public const string ASSET_ID = "AssetId";
        public const string LaneReticleId = "LaneReticleId";
        public const string ASSET_TYPE = "AssetType";
        public const string BUNDLE = "Bundle";
        public const string PARENT_ASSET = "ParentAsset";
        public const string NameKey = "NameKey";
        /// <summary>
        /// The value spells Oasis in mixed case, unlike the identifier. Any code comparing keys by
        /// exact text must match the value's casing, and the same applies to OASISDescOverride on
        /// the next line.
        /// </summary>
        public const string OASISNameOverride = "OasisNameOverride";
        public const string OASISDescOverride = "OasisDescOverride";
        public const string DESCRIPTION_KEY = "DescriptionKey";
        public const string VISIBLE = "Visible";
        public const string CARDS = "Cards";
        /// <summary>
        /// CARD_ID holds "CardId", the same text as PowerSystem.CardId and
        /// WeaponSystem.WeaponPowerCardId.
        /// </summary>
        public const string CARD_ID = "CardId";
        /// <summary>
        /// LEVELS holds "Levels", the same text as PVPLevels, so the two differ only in where a
        /// caller reads them.
        /// </summary>
        public const string LEVELS = "Levels";
        public const string Environment = "Environment";
        public const string Ambience = "Ambience";
        public const string Stages = "Stages";
        public const string POSITION = "Position";
        public const string SCROLL_SPEED = "ScrollSpeed";
        public const string BOSS = "Boss";
        public const string BOSS_DECK = "BossDeck";
        public const string CARD_UI = "CardUI";
        public const string Theme = "Theme";
        public const string IMAGE = "Image";
        public const string FRAME = "Frame";
        public const string MANA_COST = "ManaCost";
        public const string HEALTH = "Health";
        public const string HEALTHLOSS = "HealthLoss";
        public const string DAMAGE = "Damage";
        public const string SILENT = "Silent";
        public const string TIME_TO_EXPIRE = "TimeToExpire";
        /// <summary>
        /// POWERS holds "Powers" and stands beside CHARACTER_POWERS ("CharacterPowers"). It is not
        /// the same key as the outer Powers field further down.
        /// </summary>
        public const string POWERS = "Powers";
        public const string CHARACTER_POWERS = "CharacterPowers";
        /// <summary>
        /// AMOUNT and Amount both hold "Amount", as do four fields in PowerSystem.
        /// </summary>
        public const string AMOUNT = "Amount";
        public const string EFFECTS = "Effects";
        public const string PERMANENT = "Permanent";
        public const string APPLY_EFFECTS_DELAY = "ApplyEffectsDelay";
        public const string INGAME = "Ingame";
        /// <summary>
        /// The identifier speaks of a Z scale, but the key text is
        /// SameTeamCollisionRadiusMultiplier. Search the data for the value, not the identifier.
        /// </summary>
        public const string SAME_TEAM_COLLIDER_SCALE_Z = "SameTeamCollisionRadiusMultiplier";
        public const string ItemId = "ItemId";
        /// <summary>
        /// Scale shares its text with PowerSystem.Scale.
        /// </summary>
        public const string Scale = "Scale";
        /// <summary>
        /// IngameAssets and UIAssets are keys separate from ASSETS.
        /// </summary>
        public const string INGAME_ASSETS = "IngameAssets";
        public const string UI_ASSETS = "UIAssets";
        public const string RETICLE = "Reticle";
        public const string MANA = "Mana";
        public const string HAND = "Hand";
        public const string HAND_SIZE = "HandSize";
        public const string DECK = "Deck";
        public const string DECK_SIZE = "DeckSize";
        /// <summary>
        /// STARTING_MANA, MAX_MANA and STARTING_MAX_MANA are three distinct keys, not variants of
        /// one.
        /// </summary>
        public const string STARTING_MANA = "StartingMana";
        public const string MAX_MANA = "MaxMana";
        public const string STARTING_MAX_MANA = "StartingMaxMana";
        public const string MAX_MANA_INCREASE_SPEED = "MaxManaIncreaseSpeed";
        /// <summary>
        /// The key text reverses the identifier's word order: MANA_REGEN reads "RegenMana" and
        /// MAX_MANA_REGEN reads "MaxRegenMana".
        /// </summary>
        public const string MANA_REGEN = "RegenMana";
        public const string MAX_MANA_REGEN = "MaxRegenMana";
        public const string MANA_REGEN_INCREASE = "ManaRegenIncrease";
        public const string ManaAccelerationAfterTimeOut = "ManaAccelerationAfterTimeOut";
        public const string SoftCurrency = "SoftCurrency";
        public const string HardCurrency = "HardCurrency";
        public const string CHARACTERS = "Characters";
        public const string CHARACTER_TYPE = "CharacterType";
        public const string CHARACTER_ID = "CharacterId";
        /// <summary>
        /// VELOCITY and PowerSystem.Velocity share "Velocity".
        /// </summary>
        public const string VELOCITY = "Velocity";
        public const string ThrowingAngleDeg = "ThrowingAngleDeg";
        public const string KNOCKBACK_IMPULSE = "KnockbackImpulse";
        public const string KNOCKBACK_ANGLE_DEG = "KnockbackAngleDeg";
        public const string RADIUS = "Radius";
        /// <summary>
        /// SIDE and PowerSystem.Side share "Side".
        /// </summary>
        public const string SIDE = "Side";
        public const string ALLOW_SELF = "AllowSelf";
        /// <summary>
        /// Both target-filter keys are shorter than their identifiers: "OnlyAffects" and
        /// "DoesNotAffect".
        /// </summary>
        public const string ONLY_AFFECT_TYPES = "OnlyAffects";
        public const string DOES_NOT_AFFECT_TYPES = "DoesNotAffect";
        public const string WEIGHT = "Weight";
        public const string BOUNCE_FACTOR = "BounceFactor";
        public const string RESTING_FRICTION = "RestingFriction";
        public const string FRICTION_COEFFICIENT = "FrictionCoefficient";
        public const string PHYSICS_PROPERTIES = "PhysicsProperties";
        public const string PROJECTILE = "Projectile";
        public const string PROJECTILES = "Projectiles";
        public const string DURATION = "Duration";
        /// <summary>
        /// TIME holds "Time", the same text as PowerSystem.EveryXSecondsLoopRepeatTime.
        /// </summary>
        public const string TIME = "Time";
		public const string EVENT = "Event";
        public const string LOOP = "Loop";
        public const string TRIGGERS = "Triggers";
        public const string AttackRange = "AttackRange";
        public const string AgroRangeMultiplier = "AgroRangeMultiplier";
        public const string AgroHeroThreshold = "AgroHeroThreshold";
        public const string FlyingUnitAltitude = "FlyingUnitAltitude";
        public const string UnitColliderInRangeScale = "UnitColliderInRangeScale";
        /// <summary>
        /// CanAttack here and AnimationName two lines down each share their text with the
        /// same-named PowerSystem fields.
        /// </summary>
        public const string CanAttack = "CanAttack";
        public const string TimeInBetweenAttacks = "TimeInBetweenAttacks";
        public const string AnimationName = "AnimationName";
        public const string RETREAT_DISTANCE_FACTOR = "RetreatDistanceFactor";
        public const string RETREAT_VELOCITY_FACTOR = "RetreatVelocityFactor";
        public const string WALKING_ANIMATION_THRESHOLD_FACTOR = "WalkingAnimationThresholdFactor";
        public const string MAX_VELOCITY = "MaxVelocity";
        public const string MAX_ACCELERATION = "MaxAcceleration";
        public const string HEIGHT = "Height";
        public const string SHOT_HEIGHT_FACTOR = "ShotHeightFactor";
        public const string TARGET_HEIGHT_FACTOR = "TargetHeightFactor";
        public const string ANIMATIONS = "Animations";
        public const string ANIMATION = "Animation";
        public const string TARGETING = "Targeting";
        public const string Requirements = "Requirements";
        public const string UnlockRequirements = "UnlockRequirements";
        public const string MinEpisodeCompleted = "MinEpisodeCompleted";
        public const string MinPlayerLevel = "MinPlayerLevel";
        public const string MinPVPRank = "MinPVPRank";
        public const string ChargedPowerRegen = "ChargedPowerRegen";
        public const string CHARGED_POWER_RETICLE = "ChargedPowerReticle";
        public const string LEVEL_MULTIPLIER = "LevelMultiplier";
        /// <summary>
        /// The key text drops the Y and reads "HealthBarOffset".
        /// </summary>
        public const string HealthBarYOffset = "HealthBarOffset";
        /// <summary>
        /// EXP_REWARD ("ExpReward") and EXP ("Exp") are keys of their own, distinct from
        /// ExperienceReward and Experience.
        /// </summary>
        public const string EXP_REWARD = "ExpReward";
        public const string EXP = "Exp";
        /// <summary>
        /// SPEED_MULTIPLIER and PowerSystem.SpeedMultiplier both hold "SpeedMultiplier".
        /// </summary>
        public const string SPEED_MULTIPLIER = "SpeedMultiplier";

        public const string TECH_TREE = "TechTree";
        /// <summary>
        /// TECH_TREE2 is a separate key text, "TechTree2", so data under TECH_TREE is not read
        /// through it.
        /// </summary>
        public const string TECH_TREE2 = "TechTree2";
        public const string SLOTS = "Slots";
        public const string EVOLVE = "Evolve";
        /// <summary>
        /// Powers holds the short text "Pows". It is not an alias of POWERS, which holds "Powers",
        /// even though the identifiers differ only in casing.
        /// </summary>
        public const string Powers = "Pows";
        public const string TECH_TREE_LINES = "TechTreeLines";
        public const string LINES = "Lines";
        public const string LEVEL_REQS = "LevelReqs";
        public const string BONUS = "Bonus";
        /// <summary>
        /// VALUE and PowerSystem.Value share "Value".
        /// </summary>
        public const string VALUE = "Value";
        public const string CARD_PRICE = "CardPrice";
        /// <summary>
        /// ON_SPOT has the same text as PowerSystem.SpawnOnSpot.
        /// </summary>
        public const string ON_SPOT = "OnSpot";
		/// <summary>
		/// TAGS and PowerSystem.Tags share "Tags".
		/// </summary>
		public const string TAGS = "Tags";
        public const string CONDITION = "Condition";
        public const string CURRENCY = "Currency";
        public const string PRICE = "Price";
        public const string ITEMS = "Items";
        public const string ITEM = "Item";
        public const string ACTIVE_GEAR = "ActiveGear";
        public const string ActiveAvatarPieces = "ActiveAvatarPieces";
        public const string ActiveAvatarCustomization = "ActiveAvatarCustomization";
        public const string SLOT = "Slot";
        public const string MODE = "Mode";
        /// <summary>
        /// LEVEL holds "Level", the same text as PowerSystem.SpawnLevel.
        /// </summary>
        public const string LEVEL = "Level";
        public const string PLAYER_A = "PlayerA";
        public const string PLAYER_B = "PlayerB";
		public const string GROUNDED = "Grounded";
        public const string SETTINGS = "Settings";
        public const string RECENT_TYPE = "RecentType";
        public const string CastArea = "CastArea";
        public const string CanCastOnLava = "CanCastOnLava";

		public const string Gear = "Gear";
		public const string Colors = "Colors";
		/// <summary>
		/// RarityLevel and Rarity are two distinct keys.
		/// </summary>
		public const string RarityLevel = "RarityLevel";
		public const string Rarity = "Rarity";

		// base level
		public const string Experience = "Experience";
		public const string PlayerExperience = "PlayerExperience";
		public const string PlaceStickerExperience = "PlaceStickerExperience";
		public const string StarLevelExperience = "StarLevelExperience";
		
		// base level reqs
		public const string LevelRequirements = "LevelRequirements";
		public const string PlayerLevelRequirements = "PlayerLevelRequirements";
		public const string Stats = "Stats";
		public const string StarLevels = "StarLevels";
		public const string TechTreeLevelRequirements = "TechTreeLevelRequirements";

		// balance tweak
		public const string CardCharacterUpgradeValue = "CardCharacterUpgradeValue";
		public const string CoinCost = "CoinCost";
		public const string DuplicatesNeeded = "DuplicatesNeeded";
		public const string MaximumCardLevel = "MaximumCardLevel";
		public const string PartCount = "PartCount";
		/// <summary>
		/// The identifier says Amount, but the key text is "StickerCount".
		/// </summary>
		public const string StickerAmount = "StickerCount";
		public const string LevelingStickers = "LevelingStickers";
		public const string AdditionalStickers = "AdditionalStickers";
		public const string BaseStickers = "BaseStickers";
		public const string AddedStickers = "AddedStickers";
		public const string BaseEasyDifficulty = "BaseEasyDifficulty";
		public const string AddedEasyDifficulty = "AddedEasyDifficulty";
		public const string BaseHardDifficulty = "BaseHardDifficulty";
		public const string AddedHardDifficulty = "AddedHardDifficulty";
		public const string StickerPrices = "StickerPrices";
		public const string Rewards = "Rewards";
		public const string RewardList = "RewardList";
		public const string StarLevel = "StarLevel";
		public const string ItemType = "ItemType";
		public const string Amount = "Amount";
		public const string TechTreeBits = "TechTreeBits";
		public const string Finalized = "Finalized";
		public const string PartAmount = "PartAmount";
		public const string SortOrder = "SortOrder";
        public const string Color = "Color";


        public const string PVPSettings = "PVPSettings";
        public const string Matchmaking = "Matchmaking";
        public const string EnableRankedMatchMaking = "EnableRankedMatchMaking";
        public const string OpenOrJoinPercentage = "OpenOrJoinPercentage";
        public const string WaitInRoomTime = "WaitInRoomTime";
        public const string WaitForRoomCreated = "WaitForRoomCreated";
        public const string ReconnectAttemptsPerRank = "ReconnectAttemptsPerRank";
        public const string MinTimeBetweenConnectionAtemps = "MinTimeBetweenConnectionAtemps";
        public const string MaxRankDeviation = "MaxRankDeviation";
        public const string MaxContinousCreateRoomRequests = "MaxContinousCreateRoomRequests";
        public const string MaxTimeForRoomJoin = "MaxTimeForRoomJoin";
        /// <summary>
        /// MatchmakingPool reads "VersionPool" in the data, a text unrelated to its identifier.
        /// </summary>
        public const string MatchmakingPool = "VersionPool";
        public const string PVP = "PVP";
        /// <summary>
        /// PVPLevels holds "Levels", identical to LEVELS, so its PVP prefix exists only in code.
        /// </summary>
        public const string PVPLevels = "Levels";
        /// <summary>
        /// From MatchTime through DriftThreshold, the values omit the PVP prefix. For example,
        /// PVPDriftThreshold is keyed "DriftThreshold", and PVPMaxMatchTimeWithSuddenDeath is
        /// shortened further to "MatchTimeSuddenDeath".
        /// </summary>
        public const string PVPMatchTime = "MatchTime";
        public const string PVPMaxMatchTimeWithSuddenDeath = "MatchTimeSuddenDeath";
        public const string PVPBattleFinishedTimeOut = "BattleFinishedTimeOut";
        public const string PVPPlayerMaxHistorySize = "PlayerMaxHistorySize";
        public const string PVPPlayerTimeHistoryMargin = "PlayerTimeHistoryMargin";
        public const string PVPUnitMaxHistorySize = "UnitMaxHistorySize";
        public const string PVPUnitTimeHistoryMargin = "UnitTimeHistoryMargin";
        public const string PVPUnitPositionHistoryMargin = "UnitPositionHistoryMargin";
        public const string PVPUnitPositionInterpolationMultip = "UnitPositionInterpolationMultip";
        public const string PVPAttackVerificationMargin = "AttackVerificationMargin";
        public const string PVPAttackVerificationOutDatedTime = "AttackVerificationOutDatedTime";
        public const string PVPAttackVerificationNetworkProblemTime = "AttackVerificationNetworkProblemTime";
        public const string PVPPoorConnectionThreshold = "PoorConnectionThreshold";
        public const string PVPPoorConnectionThresholdOffsetMultiplier = "PoorConnectionThresholdOffsetMultiplier";
        public const string PVPConnectionLostTimeThreshold = "ConnectionLostTimeThreshold";
        public const string PVPOwnershipTransferMargin = "OwnershipTransferMargin";
        public const string PVPDriftInspection = "DriftInspection";
        public const string PVPDriftThreshold = "DriftThreshold";
        public const string HardCurrencyLevels = "HardCurrencyLevels";
        public const string CoinLevels = "CoinLevels";
        /// <summary>
        /// The key text is "GlobalChargingRateMultiplayer" and has no ForFirstUse part. The data
        /// must use that exact text.
        /// </summary>
        public const string GlobalChargingRateMultiplierForFirstUse = "GlobalChargingRateMultiplayer";
        /// <summary>
        /// Device lists are keyed without the Devices prefix, as "AndroidUnoptimal" and
        /// "iOSUnoptimal".
        /// </summary>
        public const string DevicesAndroidUnoptimal = "AndroidUnoptimal";
        public const string DevicesiOSUnoptimal = "iOSUnoptimal";
        public const string MobUnits = "MobUnits";
        public const string Enemy = "Enemy";
        public const string KnockbackPowerDamage = "KnockbackPowerDamage";
        public const string KnockbackPowerFreezeTime = "KnockbackPowerFreezeTime";
        public const string KnockbackPowerImpulse = "KnockbackPowerImpulse";
        public const string KnockbackPowerRadius = "KnockbackPowerRadius";
        public const string OverrideSoundBankName = "OverrideSoundBankName";
        public const string AOEAttackType = "AOEAttackType";
        public const string AOEDamagePercentage = "AOEDamagePercentage";
        public const string AOERadius = "AOERadius";
        public const string AOEKnockbackPercentage = "AOEKnockbackPercentage";
        public const string AvatarParts = "AvatarParts";
        public const string Gender = "Gender";
        public const string SkinColor = "SkinColor";
        public const string DifficultyEasy = "DifficultyEasy";
        public const string DifficultyHard = "DifficultyHard";
        public const string TeamSettings = "TeamSettings";
        /// <summary>
        /// Team settings keys drop the Team prefix, for example "MinNameLength". TeamLogoAsset is
        /// keyed "AssetName".
        /// </summary>
        public const string TeamMinNameLength = "MinNameLength";
        public const string TeamMaxNameLength = "MaxNameLength";
        public const string TeamMinDescriptionLength = "MinDescriptionLength";
        public const string TeamMaxDescriptionLength = "MaxDescriptionLength";
        public const string TeamMinTeamSize = "MinTeamSize";
        public const string TeamMaxTeamSize = "MaxTeamSize";
        public const string TeamMaxMemberLevel = "MaxMemberLevel";
        public const string TeamMaxTrophyAmount = "MaxTrophyAmount";
        public const string TeamDefaultLogo = "DefaultLogo";
        public const string TeamAvailableTeamLogos = "AvailableTeamLogos";
        public const string TeamLogoId = "LogoId";
        public const string TeamLogoAsset = "AssetName";
        public const string Flying = "Flying";
        public const string TargetingType = "TargetingType";
        public const string PreAttackDelay = "PreAttackDelay";
        public const string IgnoreDublicates = "IgnoreDublicates";
        public const string EpisodeIndex = "EpisodeIndex";
        /// <summary>
        /// Offers keys are lower-case, unlike the PascalCase keys elsewhere. The two-word ones use
        /// snake_case: expirationTime is "expiration_time" and trackingId is "tracking_id".
        /// </summary>
        public static class Offers
        {
            public const string layout = "layout";
            public const string title = "title";
            public const string description = "description";
            public const string order = "order";
            public const string expirationTime = "expiration_time";
            public const string trackingId = "tracking_id";
        }
        /// <summary>
        /// PowerSystem reuses many outer key texts under its own scope, so PowerSystem.Radius and
        /// RADIUS coexist while both hold "Radius"; a lookup through either reads the same entry.
        /// Several fields inside this class also share one value with each other.
        /// </summary>
        public static class PowerSystem
        {
            public const string CardId = "CardId";
            /// <summary>
            /// TriggerType is defined from Trigger, which is declared on the next line. C# lets a
            /// const refer to a later const in the same class as long as there is no cycle, so both
            /// hold "Trigger".
            /// </summary>
            public const string TriggerType = Trigger;
            public const string Trigger = "Trigger";
            public const string Property = "Property";
            public const string Nodes = "Nodes";
            public const string EndTriggers = "EndTriggers";
            public const string NodeType = "Type";
            /// <summary>
            /// NodeParameters, EndTriggerParameters and TriggerParameters all hold "Params". They
            /// are one key text, told apart only by which object the caller reads.
            /// </summary>
            public const string NodeParameters = "Params";
            public const string EndTriggerParameters = "Params";
            public const string TriggerParameters = "Params";
            public const string SpawnOnSpot = "OnSpot";
            /// <summary>
            /// SpawnAmount, NearestUnitsAmount, RandomPositionsAmount and Amount all hold "Amount".
            /// </summary>
            public const string SpawnAmount = "Amount";
            public const string SpawnLevel = "Level";
            public const string Radius = "Radius";
            public const string MinimumTimeBetweenActivations = "MinimumTimeBetweenActivations";
            public const string WeaponId = "WeaponId";
            public const string ChangeTo = "ChangeTo";
            /// <summary>
            /// The key text is just "Time". Its simple counterpart below is "SimpleTime".
            /// </summary>
            public const string EveryXSecondsLoopRepeatTime = "Time";
            public const string SpeedMultiplier = "SpeedMultiplier";
            public const string AffectsAnimations = "AffectsAnimations";
            public const string Tags = "Tags";
            public const string Invert = "Invert";
            /// <summary>
            /// InverseFormula is keyed "Inverse", which is distinct from Invert and
            /// InvertToDefault.
            /// </summary>
            public const string InverseFormula = "Inverse";
            public const string InvertToDefault = "InvertToDefault";
            public const string NearestUnitsAmount = "Amount";
            public const string RandomPositionsAmount = "Amount";
            public const string Side = "Side";
            public const string MaximumDistance = "MaximumDistance";
            public const string InvertTags = "InvertTags";
            public const string AssetId = "AssetId";
            public const string PositionOffset = "PositionOffset";
            public const string SoundEvent = "SoundEvent";
            public const string SoundBankName = "SoundBankName";
            public const string UniqueId = "UniqueId";
            public const string Amount = "Amount";
            public const string Scale = "Scale";
            public const string ElapsedTime = "ElapsedTime";
            public const string Automatic = "Automatic";
            public const string Delay = "Delay";
            public const string ExtraDelay = "ExtraDelay";
            public const string Name = "Name";
            public const string Value = "Value";
            public const string SelectionCount = "SelectionCount";
            public const string SpawnEffect = "SpawnEffect";
            public const string IconType = "IconType";
            public const string HideDamage = "HideDamage";
            public const string HideIcon = "HideIcon";
            public const string UnitId = "UnitId";
            public const string TargetUnitId = "TargetUnitId";
            public const string SelectedUnitId = "SelectedUnitId";
            public const string AttackCounter = "AttackCounter";
            public const string ChargedPowerMaxUseCounter = "ChargedPowerMaxUseCounter";
            public const string EveryXSeconds = "EveryXSeconds";
            public const string Velocity = "Velocity";
            public const string ProjectileId = "ProjectileId";
            public const string SetupBitmask = "SetupBitmask";
            public const string EffectImpact = "EffectImpact";
            public const string CompositeId = "CompositeId";
            public const string NamedValueName = "NamedValueName";
            public const string SelectableOutputType = "SelectableOutputType";
            public const string IncludeCaster = "IncludeCaster";
            public const string ExcludeTags = "ExcludeTags";
            public const string IncludeAll = "IncludeAll";
            public const string OnStart = "OnStart";
            public const string OverrideDuration = "OverrideDuration";
            public const string ActivateOnSuperPower = "ActivateOnSuperPower";
            public const string State = "State";
            public const string AnimationName = "AnimationName";
            public const string AnimationTrigger = "AnimationTrigger";
            public const string Operation = "Operation";
            public const string Formula = "Formula";
            public const string EnabledByTechTree = "EnabledByTechTree";
            public const string EnabledByFSM = "EnabledByFSM";
            public const string TemporaryMarked = "TemporaryMarked";
            public const string BoneName = "BoneName";
            public const string OwnerTeamOnly = "OwnerTeamOnly";
            public const string Required = "Required";
            public const string DisableFallback = "DisableFallback";
            /// <summary>
            /// The identifier ends in Spawn, but the key text ends in Card: "ImplicidCard".
            /// </summary>
            public const string ImplicidSpawn = "ImplicidCard";
            public const string CanAttack = "CanAttack";
            public const string UseCardFromPlayer = "UseCardFromPlayer";
            public const string ChargePower = "ChargePower";
            public const string OnDeathPower = "OnDeathPower";
            public const string OnPlayPower = "OnPlayPower";
            public const string NoPower = "NoPower";

            public const string IgnoreAgroDistance = "IgnoreAgroDistance";

            /// <summary>
            /// SimpleRadius, SimpleAmount, SimpleChangeTo and SimpleSpeedMultiplier are texts
            /// distinct from Radius, Amount, ChangeTo and SpeedMultiplier above.
            /// </summary>
            public const string SimpleRadius = "SimpleRadius";
            public const string SimpleAmount = "SimpleAmount";
            public const string SimpleChangeTo = "SimpleChangeTo";
            public const string SimpleEveryXSeconds = "EveryXSeconds";
            public const string SimpleSpeedMultiplier = "SimpleSpeedMultiplier";
            public const string SimpleEveryXSecondsLoopRepeatTime = "SimpleTime";
            /// <summary>
            /// These effect-parameter keys carry the effect name in the text itself. That keeps
            /// them distinct from generic keys such as Amount or Radius, even when they describe
            /// the same quantity.
            /// </summary>
            public const string HealEffectAmount = "HealEffectAmount";
            public const string DamageEffectAmount = "DamageEffectAmount";
            /// <summary>
            /// EveryXSecondsLoopTime keeps its full name as text, unlike
            /// EveryXSecondsLoopRepeatTime, which is just "Time".
            /// </summary>
            public const string EveryXSecondsLoopTime = "EveryXSecondsLoopTime";
            public const string ModifyPropertyEffect = "ModifyPropertyEffect";
            public const string ModifyRevertablePropertyEffect = "ModifyPropertyEffect";
            public const string SpeedUpEffectMultiplier = "SpeedUpEffectMultiplier";
            public const string AttractInRadiusEffectRadius = "AttractInRadiusEffectRadius";
            public const string PoisonEffectAmount = "PoisonEffectAmount";
            public const string PoisonEffectRate = "PoisonEffectRate";
            public const string WeaponPowerChargeRateEffectChangeTo = "WeaponPowerChargeRateEffectChangeTo";
        }
        /// <summary>
        /// WeaponSystem keys overlap outer ones: ManaCost matches MANA_COST, SpecialPowerType
        /// matches TYPE, WeaponPowerCardId matches CARD_ID, and WeaponId matches
        /// PowerSystem.WeaponId.
        /// </summary>
        public static class WeaponSystem
        {
            public const string Weapon = "Weapon";
            public const string WeaponId = "WeaponId";
            public const string ActivationCost = "ActivationCost";
            public const string SpecialPower = "SpecialPower";
            public const string ManaCost = "ManaCost";
            public const string SpecialPowerType = "Type";
            public const string WeaponPowerCardId = "CardId";
        }
        /// <summary>
        /// StoriesSystem uses lower camelCase identifiers, and most values are PascalCase. The
        /// exceptions are storyCheckpoint ("checkpoint") and actionGroupCrossReference
        /// ("reference"), which are lower case.
        /// </summary>
        public static class StoriesSystem {
            public const string actionType = "Type";
            public const string fields = "Fields";
            public const string subActions = "SubActions";
            public const string storyActions = "StoryActions";
            public const string storyName = "StoryName";
            public const string storyId = "StoryId";
            public const string storyActive = "StoryActive";
            public const string storyCheckpoint = "checkpoint";
            public const string actionGroupCrossReference = "reference";
        }
    }
}
