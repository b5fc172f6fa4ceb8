/*
 * Holds the names of sound events, scene values, group names and their values as string constants,
 * grouped by screen: village map, battle, PvP, deck builder, outfits, tech tree, card packs, loot,
 * pre-battle, shops, level-up, phone UI, post-battle, tutorial and avatar maker. Many values start
 * with a Play_, Stop_, Pause_ or Resume_ prefix, while scene words, group names and group values
 * are bare words. Four static arrays list ordered value sets, each next to the constant that names
 * their group. Only the exact text of each string matters, including letter case and underscores.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Static, so it is never instantiated. C# copies the value of each const into every place that
	/// uses it at compile time, so after editing a value, any separately built code must be rebuilt
	/// to see the change.
	/// </summary>
	public static class SoundEvents
	{
        /// <summary>
        /// Holds 'Scene'. The constants with StateScene in their names hold bare scene words such
        /// as 'Battle' or 'Wardrobe' rather than Play_ names.
        /// </summary>
        public const string SceneState = "Scene";
        /// <summary>
        /// The mute and reset names for music and SFX differ only in their last word. The volume
        /// setters in SoundSettingsController call SetMusicVolume and SetSfxVolume directly instead
        /// of posting these names.
        /// </summary>
        public const string GenericMuteMusic = "GameVolume_Music_Mute";
        public const string GenericRestoreMusic = "GameVolume_Music_Reset";
        public const string GenericMuteSFX = "GameVolume_SFX_Mute";
        public const string GenericRestoreSFX = "GameVolume_SFX_Reset";
        public const string Intro = "Play_Intro";
		public const string MusicBase = "Play_MusicBase"; // State scene Village_Adv
		/// <summary>
		/// Holds 'None', the same text as StateSceneResult in the post-battle block, so both select
		/// the same value.
		/// </summary>
		public const string StateSceneNone = "None";

		// Season 1

		/*Village Scene Identifier */
		public const string StateSceneMap = "Village_Adv";

		/// <summary>
		/// Ambience names have no underscore after Play or Stop ('PlayAmbMenuVillage'). The battle,
		/// deck builder, loot, shop and avatar ambience pairs below are spelled the same way.
		/// </summary>
		public const string MapAmbStart = "PlayAmbMenuVillage";
		public const string MapAmbStop = "StopAmbMenuVillage";

		//Events used for entering village and returning afterwards
		public const string MapEnterDeckBuilder = "Play_VILLAGE_ENTER_DB";
        public const string MapEnterPvp = "Play_VILLAGE_ENTER_PVP";
		public const string MapEnterShop = "Play_VILLAGE_ENTER_SHOP";
		public const string MapSelectLevel = "Play_VILLAGE_SELECT_LEVEL";
		public const string MapLevelAppear = "Play_VILLAGE_LEVEL_APPEAR";
        /// <summary>
        /// Written in lower case with no verb prefix, unlike the event names around it, so its text
        /// has to be copied exactly as it is.
        /// </summary>
        public const string MapLevelAppearPitch = "Level_appear_pitch";
        public const string MapReturnToGround = "Play_VILLAGE_RETURN_TO_GROUND";

		/* Battle Scene Identifier */
		public const string StateSceneBattle = "Battle";

		// Event for stopping startup sound, when battle scene loaded.
		public const string BattleResetSounds = "BattleStart_Sounds_reset";

		//Event for starting battle initiation sound
		public const string  FormationStart = "PlayFormationStart";
		/// <summary>
		/// Both formation values begin with 'Play', so the stop name is 'PlayFormationStop' and not
		/// a Stop_ name.
		/// </summary>
		public const string FormationStop = "PlayFormationStop";

		//Battle Scene start events start
		//UI events

		public const string CardReady = "Play_CARD_READY";
		public const string CardDraw = "Play_DRAW";
		public const string CardDeal = "Play_DEAL";
		public const string CardUndo = "Play_UNDO";
		public const string CardLookAt = "Play_LOOKAT";

		/// <summary>
		/// Inspecting a card uses Pause_Battle_InspectCard and Resume_Battle_InspectCard.
		/// BattlePause and BattleResume below use the shorter Pause_Battle and Resume_Battle.
		/// </summary>
		public const string BattleInspectCardPause = "Pause_Battle_InspectCard";
		public const string BattleInspectCardResume = "Resume_Battle_InspectCard";

		//Start Battle ambience events
		public const string BattleAmbienceStart = "PlayAmbBattleVillage";
		public const string BattleAmbienceStop = "StopAmbBattleVillage";

		/// <summary>
		/// These hold the same text as UnitSuperPowerReady and UnitSuperPowerActivation in the
		/// post-battle block, so editing one pair leaves the other unchanged.
		/// </summary>
		public const string SuperPowerReady = "Play_SuperPowerReady";
		public const string SuperPowerActivated = "Play_SuperPowerActivation";

		public const string BattlePause = "Pause_Battle"; // Battle State Sound
		public const string BattleResume = "Resume_Battle"; // Battle State Sound
		public const string SpawnUnitFX = "Play_SpawnFX";
		public const string BossBattle = "Boss_";

		/// <summary>
		/// Exit and retry each have a bare action name, plus Play_Pause_..._Yes and _No names for
		/// the two popup answers.
		/// </summary>
		public const string BattleExit = "Exit_Battle";
		public const string BattleExitPopupYes = "Play_Pause_Exit_Yes";
		public const string BattleExitPopupNo = "Play_Pause_Exit_No";
		
		public const string BattleRetry = "Retry_Battle";
		public const string BattleRetryPopupYes = "Play_Pause_Retry_Yes";
		public const string BattleRetryPopupNo = "Play_Pause_Retry_No";
		
		public const string EnemyVariation = "EnemyVariation";
		/// <summary>
		/// Lists the values of the EnemyVariation group in order. With two entries, the only valid
		/// indices are 0 ('Enemy01') and 1 ('Enemy02'); index 2 throws.
		/// </summary>
		public static readonly string[] EnemyVariations = 
		{
			"Enemy01",
			"Enemy02",
		};
        //PvP events
        public const string StateSceneBattlePVP = "Battle_PvP";
        /// <summary>
        /// PvP names come in two forms: Play_PvP_ for match events, and Play_HealthBar_ and
        /// Play_Box_Break with no PvP tag.
        /// </summary>
        public const string PVPBattleIntro = "Play_PvP_Intro";
        public const string PVPBattleFight = "Play_PvP_Fight";
        public const string PVPBattleHealthBarLeft = "Play_HealthBar_Left";
        public const string PVPBattleHealthBarRight = "Play_HealthBar_Right";
        public const string PVPBattleBoxBreak = "Play_Box_Break";
        public const string PVPBattleBoxBreakSwitch = "BoxHealth";
        /// <summary>
        /// Lists the values of the BoxHealth group in index order 0 to 2. For example, index 2
        /// gives 'Third'; any index of 3 or more is out of range.
        /// </summary>
        public static readonly string[] PVPBattleBoxBoxVariations =
        {
            "First",
            "Second",
            "Third"
        };
        public const string PVPBattleSuddenDeath = "Play_PvP_SuddenDeath";
        public const string PVPBattlePlayerDead = "Play_PvP_Playerdead";
        public const string PVPBattleManaBoost = "Play_PvP_Manaboost";
        public const string PVPBattleDefeat = "Play_PvP_Match_Defeat";
        public const string PVPBattleVictory = "Play_PvP_Match_Victory";
        public const string PVPBattleDraw = "Play_PvP_Match_Draw";
        /// <summary>
        /// The countdown has four separate names: start, a single tick, the 3-2-1 run and the end.
        /// </summary>
        public const string PVPBattleCountDownStarts = "Play_PvP_CountdownStart";
        public const string PVPBattleCountDownOnce = "Play_PvP_CountdownOnce";
        public const string PVPBattleCountDown321 = "Play_PvP_Countdown321";
        public const string PVPBattleCountDownEnd = "Play_PvP_CountdownEnd";

        /// <summary>
        /// Four boss sequence names carry a step number in their text (03, 04, 06, 07). The rest
        /// carry a word such as ZoomIn or Dialogue.
        /// </summary>
        public const string BossEntranceSequence03 = "Sequence_Boss_03_BannerAppear";
        public const string BossEntranceSequence04 = "Sequence_Boss_04_BannerDisappear";
        public const string BossEntranceSequence06 = "Sequence_Boss_06_Resume";
        public const string BossEntranceSequence07 = "Sequence_Boss_07_BossDead";
        public const string BossEntranceSequenceBossZoomIn = "Sequence_Boss_ZoomIn";
        public const string BossEntranceSequenceBossCardAppear = "Sequence_Boss_CardAppear";
        public const string BossEntranceSequenceBossCardDisappear = "Sequence_Boss_CardDisappear";
        public const string BossEntranceSequenceBossPortalAppear = "Sequence_Boss_PortalAppear";
        public const string BossEntranceSequenceBossPortalDisappear = "Sequence_Boss_PortalDisappear";
        public const string BossEntranceSequenceBossDialogue = "Sequence_Boss_Dialogue";
        public const string BossEntranceSequenceBossZoomOut = "Sequence_Boss_ZoomOut";

		/*Battle stuff ends*/

		/*Deckbuilder Identifier*/

		//State Music events 
		//Deckbuilder ambiance events Battle ambiance is in Battle IDs StopAmbientMusic
		public const string DeckBuilderAmbStart = "PlayAmbMenuDeckbuilder";
		public const string DeckBuilderAmbStop = "StopAmbMenuDeckbuilder";

		/// <summary>
		/// Deck builder and tech tree names share the Play_DB_ prefix. Many tech tree names add
		/// TT_, while the card-level ones use CARD_.
		/// </summary>
		public const string DeckBuilderPutBackCard = "Play_DB_CARD_PUTBACK";
		public const string DeckBuilderShowExpandedDeck = "Play_DB_DECK_OPEN";
		public const string DeckBuilderHideDeck = "Play_DB_DECK_CLOSE";

		public const string DeckbuilderCardInspect = "Play_DB_CARD_INSPECT";
		public const string DeckBuilderCardInsert = "Play_DB_CARD_INSERT";
		public const string DeckBuilderCardPickUp = "Play_DB_CARD_PICKUP";

		/// <summary>
		/// Holds 'Deckbuilder', with a lower-case b, unlike the DeckBuilder spelling in most
		/// constant names in this block.
		/// </summary>
		public const string StateSceneDeckbuilder = "Deckbuilder";

		//UI Events Deckbuilder
		public const string DeckBuilderExit = "Play_DB_EXIT";
		public const string DeckBuilderChooseCard = "Play_DB_CARD_CHOOSE";

		public const string DeckBuilderPopup = "Play_DB_POPUP";
		public const string DeckBuilderPopupGoBack = "Play_DB_POPUP_GOBACK";
		public const string DeckBuilderPopupQuitAndAutofill = "Play_DB_POPUP_AUTOFILL";
		public const string DeckBuilderPopupCloseX = "Play_DB_POPUP_X";

		//Experimental
		public const string DeckBuilderCardHover = "Play_DB_CARD_POP";

		/// <summary>
		/// Page turns are split by direction, LEFT for the previous page and RIGHT for the next.
		/// </summary>
		public const string DeckBuilderPreviousPage = "Play_DB_PAGE_TURN_LEFT";
		public const string DeckBuilderNextPage = "Play_DB_PAGE_TURN_RIGHT";
		//Clothing events
		public const string StateSceneOutfit = "Wardrobe";

		/// <summary>
		/// Cloth and hat each have a GRAB and a SET name, giving two separate pairs.
		/// </summary>
		public const string OutfitGrabCloth = "Play_OS_CLOTH_GRAB";
		public const string OutfitSetCloth = "Play_OS_CLOTH_SET";

		public const string OutfitGrabHat = "Play_OS_HAT_GRAB";
		public const string OutfitSetHat = "Play_OS_HAT_SET";

		/*Deckbuilder Identifier End*/

		/* Tech Tree Idetifier */
		
		public const string CardLevelUp = "Play_DB_CARD_LEVELUP";
        /// <summary>
        /// 'Play_DB_TT_CLOSE_02' has a suffix and is a different name from TechTreeClose's
        /// 'Play_DB_TT_CLOSE'.
        /// </summary>
        public const string CardPopupClose = "Play_DB_TT_CLOSE_02";
        public const string CardPopupShare = "Play_DB_TT_SHARE";
        /// <summary>
        /// Holds the same text as TechTreeCloseLevelUp below.
        /// </summary>
        public const string CardCloseLevelUP = "Play_DB_TT_CLOSE_LEVELUP";
        public const string CardPopupLeft = "Play_DB_TT_SWITCH_LEFT";
		public const string CardPopupRight = "Play_DB_TT_SWITCH_RIGHT";
		public const string CardPopupUpgradeButton = "Play_DB_TT_UPGRADE";

		/// <summary>
		/// The GAIN_HEALTH and GAIN_ATTACK names are separate from the _STATS names below. Power
		/// exists only in the _STATS form.
		/// </summary>
		public const string CardPopupGainHealth = "Play_DB_CARD_GAIN_HEALTH";
		public const string CardPopupGainAttack = "Play_DB_CARD_GAIN_ATTACK";

		public const string CardPopupGainHealthStat = "Play_DB_CARD_GAIN_HEALTH_STATS";
		public const string CardPopupGainAttackStat = "Play_DB_CARD_GAIN_ATTACK_STATS";
		public const string CardPopupGainPowerStat = "Play_DB_CARD_GAIN_POWER_STATS";

		/// <summary>
		/// The value reads DUPLICATES even though the constant name mentions a level bar, so look
		/// it up by its value, not its name.
		/// </summary>
		public const string CardPopupLevelBarIn = "Play_DB_TT_DUPLICATES";

		public const string TechTreeOpen = "Play_DB_TT_OPEN";
		public const string TechTreeClose = "Play_DB_TT_CLOSE";
		public const string TechTreeCloseLevelUp = "Play_DB_TT_CLOSE_LEVELUP";
		/// <summary>
		/// The sticker names cover SELECT for dragging, RETURN and INSERT, plus PATHS_DEVELOP for
		/// the reveal.
		/// </summary>
		public const string TechTreeDragSticker = "Play_DB_TT_STICKER_SELECT";
		public const string TechTreeReturnSticker = "Play_DB_TT_STICKER_RETURN";
		public const string TechTreeStickerRevealed = "Play_DB_TT_PATHS_DEVELOP";
		public const string TechTreeStickered = "Play_DB_TT_STICKER_INSERT";

		public const string TechTreeOutOfCoins = "Play_DB_TT_OUTOFCOINS"; // Play when player cannot buy/upgrade anything
		

		/* Techtree Ideitifier End*/

		/* Cardpack Identifier */
		//UI Events

		public const string CardPackEnter = "Play_CPO_ENTER";
		public const string CardPackExit = "Play_CPO_EXIT";
		public const string CardPackCollectAll = "Play_CPO_CARDS_COLLECT_ALL";

		//State Sounds

		public const string CardPackStateScene = "Cardpack";

		public const string CardPackOpeningStart = "Play_CPO_PACK_OPENING"; // When you interact with the booster to start the animation
		public const string CardPackOpeningStop = "Stop_CPO_PACK_OPENING"; // when you enter the pack
		public const string CardPackOpeningLoopStart = "Play_CPO_PACK_OPENING_GLOWLOOP"; // Glow in the pack
		public const string CardPackOpeningLoopStop = "Stop_CPO_PACK_OPENING_GLOWLOOP"; // Glow in the pack
		/// <summary>
		/// 'CPO_Process' and 'CPO_Speed' have no Play_ or Stop_ prefix, unlike the events around
		/// them.
		/// </summary>
		public const string CardPackOpeningProg = "CPO_Process"; // progression of the animation
		public const string CardPackOpeningSpeed = "CPO_Speed";

		public const string CardPackReveal = "Play_CPO_CARDS_REVEAL"; // when the cards reach the road behind the pack

		public const string CardPackStartMoveToRight = "Play_CPO_PACK_TRANSITION_TO_RIGHT"; // When the booster goes into the screen to allow cards to go from it.
		public const string CardPackTransitionFromLocker = "Play_CPO_PACK_TRANSITION_FROM_LOCKER"; // When the booster appears from the slot
		public const string CardPackCardsPeekingFromPack = "Play_CPO_CARDS_PEEK"; // while booster is in the cards peek when scrolling up

		public const string CardPackCardsOutFromPack = "Play_CPO_CARDS_DEAL_FROM"; //While pack is at the right
		public const string CardPackCardHitTable = "Play_CPO_CARDS_DEAL_TO";//ONLY PLAYS WHEN CARDS GO TO ROAD.
		/// <summary>
		/// Lists the values of the Rarity group, named by CardPackRaritySwitch, in index order: 0
		/// is 'Common' and 1 to 3 are 'Rare1' to 'Rare3'.
		/// </summary>
		public static readonly string[] CardPackRarities = 
		{
			"Common",
			"Rare1",
			"Rare2",
			"Rare3",
		};
		public const string CardPackRaritySwitch = "Rarity";


		public const string CardPackInspect = "Play_CPO_CARD_INSPECT"; // when you click on the card
		public const string CardPackInspectReturn = "Play_CPO_CARD_INSPECT_RETURN";//when you click on the card to return it
		
		public const string CardPackDuplicates = "Play_CPO_CARDS_DUPLICATE_FX";

		//State Sounds
		public const string CardPackGlowStart = "Play_CPO_CARDS_GLOWLOOP"; // The dimond motion
		/// <summary>
		/// Only the Play_/Stop_ prefix separates the glow loop names, as with the pack-opening
		/// pairs above.
		/// </summary>
		public const string CardPackGlowStop = "Stop_CPO_CARDS_GLOWLOOP"; // The dimond motion
		/// <summary>
		/// Starts with a lower-case c, unlike the other members, and like CPO_Process it has no
		/// verb prefix.
		/// </summary>
		public const string cardPackGlowCPO = "CPO_GlowVolume";
		/* Cardpack Identifier End */


		/* Loot Scene Ideitifier */

		//State Sounds
		public const string LootAmbStart = "PlayAmbMenuLoot";
		public const string LootAmbStop = "StopAmbMenuLoot";

		/// <summary>
		/// StateSceneLoot and LootStateScene both hold 'Loot', so either one selects the same scene
		/// value.
		/// </summary>
		public const string StateSceneLoot = "Loot";

		//UI Events
		public const string LootStateScene = "Loot";

		public const string LootLockerTouch = "Play_LOOT_LOCKER_TOUCH"; // when the player clicks on the locker in any way	
		public const string LootLockerRumble = "Play_LOOT_LOCKER_RUMBLE"; // Sound for the shaking the lock to open it
		public const string LootLockerOpen = "Play_LOOT_LOCKER_OPEN"; // Sound bewteen the cardpack animation and the card selection, The Gear Box
	

		//Item stuff
		public const string LootLockerItemSpecial = "Play_LOOT_LOCKER_ITEM_SPECIAL";
		public const string LootLockerItemCoins = "Play_LOOT_LOCKER_ITEM_COINS";
		public const string LootLockerItemGear = "Play_LOOT_LOCKER_ITEM_CLOTH";
		public const string LootLockerItemCard = "Play_LOOT_LOCKER_ITEM_CARD";
		public const string LootLockerItemItem = "Play_LOOT_LOCKER_ITEM_ITEM";
		public const string LootLockerItemPVP = "Play_LOOT_LOCKER_ITEM_PVP";
		public const string LootLockerItemHard = "Play_LOOT_LOCKER_ITEM_HARD";
		public const string LootLockerItemCardPack = "Play_LOOT_LOCKER_ITEM_CARDPACK";
		
		public const string LootLockerItemInspect = "Play_LOOT_ITEM_INSPECT";
		
		public const string LootItemStamp = "Play_LOOT_STAMP";
		
		/// <summary>
		/// 'ItemType' names the group for the seven values that follow. 'Coins' is plural;
		/// 'Cardpack' and 'PvP' differ in letter case from the CARDPACK and PVP event names.
		/// </summary>
		public const string LootItemTypeSwitch = "ItemType";
		public const string LootItemTypeSwitchCard = "Card";
		public const string LootItemTypeSwitchCardpack = "Cardpack";
		public const string LootItemTypeSwitchCloth = "Cloth";
		public const string LootItemTypeSwitchCoin = "Coins";
		public const string LootItemTypeSwitchHard = "Hard";
		public const string LootItemTypeSwitchItem = "Item";
		public const string LootItemTypeSwitchPVP = "PvP";
		
		/// <summary>
		/// Uses no LOOT_ tag, even though it sits in the loot block.
		/// </summary>
		public const string LootToUpgrade = "Play_CARDS_AVAILABLE_LEVELUP";

		/// <summary>
		/// The two next-button names differ only in the 01 and 02 suffix.
		/// </summary>
		public const string LootNextBtn1 = "Play_LOOT_RIGHT_01";
		public const string LootNextBtn2 = "Play_LOOT_RIGHT_02";


		/* Loot Ideitifier ENd */
		
		/* Pre-Battle Identifier */
		//State events
		public const string PreBattleIntro = "Play_BP_MENU_APPEAR";
		public const string PreBattleLock = "Play_BP_METER_LOCK"; // Play when the level is reached, no need for pressure at the end in case of PVP
		public const string PreBattlePreviousLevel = "Play_BP_STAGE_BROWSE_L";
		public const string PreBattleNextLevel = "Play_BP_STAGE_BROWSE_R";
		public const string PreBattleStart = "Play_BP_START";
		public const string PreBattleBack = "Play_BP_EXIT";
		/// <summary>
		/// 'Play_Difficulty' is the event. The 'Difficulty' group and its values come next, under
		/// the Swith spelling as written.
		/// </summary>
		public const string PreBattleDifficulty = "Play_Difficulty";
		
		public const string PreBattleDifficultySwith = "Difficulty";
		/// <summary>
		/// Difficulty values in index order: 0 'Low', 1 'Medium', 2 'High'.
		/// </summary>
		public static readonly string[] PreBattleDifficultySwithValues = 
		{
			"Low",
			"Medium",
			"High",
		};
		
		
		/* Pre-Battle Identifier END */
		
		/* Shop Ideitifier */
		// State Ambience Events
		public const string StateSceneShop = "Shop";
		public const string ShopAmbStart = "PlayAmbMenuShop";
		public const string ShopAmbStop = "StopAmbMenuShop";
		//UI Events for interactions within store

		public const string ShopItemSelect = "Play_SHOP_ITEM_SELECT";
		/// <summary>
		/// Shop names all use the Play_SHOP_ prefix, with PACKSHOP and OPENPACK as separate
		/// buttons.
		/// </summary>
		public const string ShopPopup = "Play_SHOP_POPUP";
		public const string ShopBack = "Play_SHOP_BACK";
		public const string ShopItemBuySuccess = "Play_SHOP_ITEM_BUY_SUCCESS";
		public const string ShopOpenPackShopBtn = "Play_SHOP_PACKSHOP";
		public const string ShopOpenPackBtn = "Play_SHOP_OPENPACK";
		public const string ShopExit = "Play_SHOP_EXIT";

		/* Shop Identifier End */

		/* PVP Shop Ideitifier */
		public const string StateScenePvPShop = "PvPMenu";

		public const string PvPShopBack = "Play_PVP_BACK";
		public const string PvPShopPopup = "Play_TEAMS_POPUP";
		public const string PvPShopPopupOK = "Play_TEAMS_POPUP_OK";
		public const string PvPShopPopupYES = "Play_TEAMS_POPUP_OK";
		public const string PvPShopPopupNO = "Play_TEAMS_POPUP_OK";
		

		/* PVP Shop Identifier End */

		/* Level-Up Modal Scene */

		public const string LevelUpAppear = "Play_Levelup_Appear";
		/// <summary>
		/// The experience bar uses Play_Exp_Bar_Sequence, while the health sequences use
		/// Play_Health_Bar_Sequence.
		/// </summary>
		public const string LevelUpBarSequence = "Play_Exp_Bar_Sequence";
		public const string LevelUpJingle = "Play_Levelup_Jingle";
		public const string LevelUpSequence = "Play_Health_Bar_Sequence";
		public const string LevelUpHealthSequence = "Play_Health_Bar_Sequence";
		public const string LevelUpHealthUp = "Play_Health_Up";
		public const string LevelUpAttackUp = "Play_Attack_Up";
		public const string LevelUpExit = "Play_Levelup_Exit";



		/* Level-Up Modal Scene END */

		/* Match Making Ideitifier */

		public const string StateSceneMatchMaking = "PvPLobby";

		/*Match Making Idetifier END*/

		/*Phone UI Identifier*/

		public const string PhoneUIAppear = "Play_OPT_PHONE_APPEAR"; // Whole Phone UI enter
		public const string PhoneUIDisappear = "Play_OPT_PHONE_DISAPPEAR"; // Whole Phone UI exit
		/// <summary>
		/// Phone UI names use the Play_OPT_ prefix, which the slider buttons further down also use.
		/// </summary>
		public const string PhoneUIAppBtn = "Play_OPT_SELECT_ICON";
		public const string PhoneUIRewardClaim = "Play_OPT_REWARD_CLAIM";
		public const string PhoneUIRewardStamp = "Play_OPT_REWARD_STAMP";
		public const string PhoneUIRewardInspect = "Play_OPT_REWARD_INSPECT";
		public const string PhoneUIMessageSelect = "Play_OPT_SELECT_MESSAGE";

		public const string PhoneUISettingsAdjust = "Play_OPT_SETTINGS_ADJUST";
		public const string PhoneUISettingsSelect = "Play_OPT_SETTINGS_SELECT";
		
		public const string PhoneUIFacebookInvite = "Play_OPT_FB_INVITE";

		/*Phone UI Idetifier End*/

		/* Post-Battle */

		public const string StateSceneResult = "None";

		public const string PostBattleCardLevelUp = "Play_PB_CARD_LEVELUP";

		/// <summary>
		/// The post-battle jingles (Play_PB_..._JINGLE) are separate names from Victory and Defeat
		/// below, and from the PvP match results.
		/// </summary>
		public const string BattleDefeat = "Play_PB_DEFEAT_JINGLE";
		public const string BattleVictory = "Play_PB_VICTORY_JINGLE";
		public const string BattleDraw = "Play_PB_DRAW_JINGLE";
		public const string RewardNotification = "Play_PB_REWARD_NOTIFICATION";

		//To be used for various UI elements
		public const string UnitSuperPowerReady = "Play_SuperPowerReady";// When spell becomes ready to use
		public const string UnitSuperPowerActivation = "Play_SuperPowerActivation";

		public const string Victory = "Play_Victory";
		public const string Defeat = "Play_Defeat";

		/* Post-Battle Identifier End */

		/*Tutorial Ideitifier*/

		public const string TutorialIntroStateScene = "Tutorial";

		/// <summary>
		/// The tutorial has its own Pause_/Resume_ pair, separate from the battle pair.
		/// </summary>
		public const string TutorialBattlePaused = "Pause_Tutorial";
		public const string TutorialBattleResumed = "Resume_Tutorial";

		public const string TutorialShowHighlight = "Play_TUT_NOTE_APPEAR";
		public const string TutorialHideHighlight = "Play_TUT_NOTE_DISAPPEAR";
		public const string TutorialPointerDown = "Play_TUT_PULSE";

		public const string TutorialTooltipShow = "Play_TUT_BANNER_APPEAR";
		public const string TutorialTooltipHide = "Play_TUT_BANNER_DISAPPEAR";
		
		/// <summary>
		/// These message window names use lower-case words after Play_, so their case has to match
		/// exactly.
		/// </summary>
		public const string ModalIngameMessageViewShow = "Play_Messagewindow_appear";
		public const string ModalIngameMessageViewHide = "Play_Messagewindow_disappear";
		
		public const string ReceiveIngameMessage = "Play_IphoneSMS";
		public const string ReceiveIngameMessageForced = "Play_Message_appear";
		
		//Buttons
		public const string SliderButtonOn = "Play_OPT_SLIDER_ON";
		public const string SliderButtonOff = "Play_OPT_SLIDER_OFF";
		
		/*Tutorial Idetifier End*/

		/* Avatar Maker Identifiier */

		public const string StateSceneAvatarMaker = "CharacterCreator";

		public const string AvatarAmbStart = "PlayAmbCC";
		public const string AvatarAmbStop = "StopAmbCC";

		/// <summary>
		/// Off posts REMOVE and On posts SHOW, for both cloth and hat.
		/// </summary>
		public const string ToggleBodyClothOff = "Play_CC_CLOTH_REMOVE";
		public const string ToggleBodyClothOn = "Play_CC_CLOTH_SHOW";

		public const string ToggleBodyHatOff = "Play_CC_HAT_REMOVE";
		public const string ToggleBodyHatOn = "Play_CC_HAT_SHOW";

		public const string SelectColor = "Play_CC_COLORS_SELECT";
		public const string CloseColors = "Play_CC_COLORS_BACK";
		public const string OpenColors = "Play_CC_COLORS_OPEN";
		public const string SetSkinColor = "Play_CC_SELECT_SKINCOLOR";

		public const string AvatarPopup = "Play_CC_PLAY_POPUP";
		public const string AvatarPopupNo = "Play_CC_PLAY_POPUP_NO";
		public const string AvatarPopupYes = "Play_CC_PLAY_POPUP_YES";

		/// <summary>
		/// Choosing a part posts FREE or LOCKED, and buying adds PURCHASE names ending in a CONFIRM
		/// step.
		/// </summary>
		public const string SelectAvatarPart = "Play_CC_SELECT_PART_FREE";
		public const string SelectLockerPart = "Play_CC_SELECT_PART_LOCKED";

		public const string BuyAvatarPart = "Play_CC_SELECT_PART_PURCHASE";
		public const string PartPurchaseConfirm = "Play_CC_SELECT_PART_PURCHASE_CONFIRM";
		public const string PurchasePopup = "Play_CC_PURCHASE_POPUP";

		public const string PurchasePopupNo = "Play_CC_PURCHASE_POPUP_NO";
		public const string PurchasePopupYes = "Play_CC_PURCHASE_POPUP_YES";
		public const string PurchasePopupConfirm = "Play_CC_PURCHASE_POPUP_YES_CONFIRM";
		
		/// <summary>
		/// Generic popup names have no screen tag, unlike the screen-specific popup names above.
		/// </summary>
		public const string GenericPopupAppear = "Play_POPUP_APPEAR";
		public const string GenericPopupSelectButton = "Play_POPUP_BUTTON";
		public const string GenericPopupCloseButton = "Play_POPUP_X";
		public const string GenericPopupBuySuccess = "Play_POPUP_BUY_SUCCESS";
	}
}
