/*
 * String constants shared by the analytics code: TrackingEventType lists event type names that are
 * given to LogEvent and matched against the configured tag list, and EventConstants lists the JSON
 * keys for the payload envelope, for each event's fields and for event parameters. DNAManager
 * sends all these values verbatim, so their exact spelling and case reach the server as written. A
 * nested class adds a separate set of milestone scope names.
 */
namespace PrivoTro.DragonFire
{
  /// <summary>
  /// Only types listed in the server's configuration tags are posted; any other type waits in the
  /// holding list indefinitely.
  /// </summary>
  public class TrackingEventType
  {
    public const string GameStart = "game.start";
    public const string PlayerStart = "player.start";
    public const string GameLocalization = "game.localization";
    public const string PlayerAchievement = "player.achievement";
    public const string PlayerStop = "player.stop";
    public const string GameSuspendedModeStart = "game.suspendedMode.start";
    public const string GameSuspendedModeStop = "game.suspendedMode.stop";
    public const string PlayerPrimaryStore = "player.primaryStore";

    /// <summary>
    /// Names here carry a "custom." prefix, unlike the unprefixed group above; each must appear in
    /// the tags to be posted.
    /// </summary>
    public const string InAppPurchase = "custom.player.iap";
    public const string SessionStart = "custom.player.startSession";
    public const string SessionEnd = "custom.player.endSession";



    public const string LevelFinish = "custom.player.levelFinish";
    public const string EpisodeUnlocked = "custom.player.episodeUnlocked";

    /// <summary>
    /// Progression names share the "player.progression." prefix.
    /// </summary>
    public const string PlayerLevelProgress = "player.progression.playerLevel";
    public const string PlayerTutorialProgress = "player.progression.tutorial";
    public const string TutorialFinish = "custom.player.tutorialFinish";

    public const string MatchFinish = "custom.player.matchFinish";
    public const string Matchmaking = "custom.game.matchmaking";
    public const string PvpRankUp = "custom.player.pvpRankUp";
    public const string SeasonEnd = "custom.player.seasonEnd";
    public const string Cheat = "custom.player.cheat";

    public const string CardUnlocked = "custom.player.cardUnlocked";
    public const string CardsEarned = "custom.player.cardsEarned";
    public const string CardUpgraded = "custom.player.cardUpgraded";
    public const string DeckModified = "custom.player.deckModified";
    public const string OutfitModified = "custom.player.outfitModified";
    public const string AvatarModified = "custom.player.avatarModified";
    public const string ProgressionCards = "player.progression.cards";

    public const string StickerUsed = "custom.player.stickerUsed";
    public const string StickerCrafted = "custom.player.stickerCrafted";

    public const string CoinsEarned = "custom.player.coinsEarned";
    public const string CoinsSpent = "custom.player.coinsSpent";
    public const string ItemsEarned = "custom.player.itemsEarned";

    public const string CardPackOpened = "custom.player.cardPackOpened";

    public const string IapCheckout = "custom.player.iapCheckout";
    public const string ContentDownload = "custom.player.contentDownload";
    public const string OfferImpression = "custom.player.offerImpression";
    public const string AdvertisementSeen = "custom.player.advertisement";

    public const string UplayLogin = "custom.player.uplayLogin";

    /// <summary>
    /// News events use the unprefixed "player.news." form.
    /// </summary>
    public const string NewsView = "player.news.impression";
    public const string NewsAction = "player.news.action";

    public const string ReviewReminder = "custom.game.reviewReminder";

    public const string ShopEnter = "custom.player.shopEnter";
    public const string NotEnoughCredits = "custom.game.notEnoughCredits";

    public const string SupportTicket = "custom.game.cs";

    public const string LegalPopup = "custom.game.legalpopup";
  }

  /// <summary>
  /// Key names; DNAManager reads only the info, envelope and per-event keys, so the rest take
  /// effect only as keys inside parameter dictionaries passed to LogEvent.
  /// </summary>
  public class EventConstants
  {
    /// <summary>
    /// These four fill the info dictionary built by ConfigureEventContainer.
    /// </summary>
    public const string SpaceIdKey = "spaceId";
    public const string UserIdKey = "userId";
    public const string PlayerSessionIdKey = "playerSessionId";
    public const string GameSessionIdKey = "gameSessionId";

    /// <summary>
    /// Top-level keys of the posted JSON object.
    /// </summary>
    public const string InfoKey = "info";
    public const string EventsKey = "events";

    /// <summary>
    /// DNAManager does not read these keys itself.
    /// </summary>
    public const string MachineIdKey = "machineId";
    public const string GameVersionKey = "gameVersion";
    public const string BuildVersionKey = "buildVersion";
    public const string UsSdkVersionKey = "usSdkVersion";
    public const string DeviceIdKey = "deviceID";
    public const string ABTestingKey = "abtesting";

    public const string SuspendedDurationSecondsKey = "suspendedDurationSeconds";

    public const string MenuLanguageKey = "menuLanguage";
    public const string AudioLanguageKey = "audioLanguage";
    public const string SubtitlesEnabledKey = "areSubtitlesEnabled";
    public const string SubtitlesLanguageKey = "subtitlesLanguage";
    public const string PlatformLanguageKey = "platformLanguage";
    public const string UserCountry = "userCountry";

    public const string AchievementIdKey = "achievementId";

    /// <summary>
    /// Per-event fields set by getConfiguredEvent; EventTypeKey must stay "type" because
    /// UpdateEventList looks up that literal.
    /// </summary>
    public const string SeqIdKey = "seqId";
    public const string CreatedDateKey = "createdDate";
    public const string EventTypeKey = "type";
    public const string ContextsKey = "contexts";
    /// <summary>
    /// typeData holds the standard parameters and obj holds the custom ones.
    /// </summary>
    public const string StandardParametersKey = "typeData";
    public const string CustomParametersKey = "obj";

    public const string PlayerProgressionValueKey = "progressionValue";

    /// <summary>
    /// Mixed casing and underscores are sent exactly as written.
    /// </summary>
    public const string IAPTransactionID = "Transaction_ID";
    public const string IAPBundleId = "Objects_ID";
    public const string IAPCapRemaining = "capRemaining";
    public const string IAPEnoughCapRemaining = "enoughCapRemaining";
    public const string IAPPrice = "Money_IAP";
    public const string IAPRevenue = "revenue";
    public const string IAPCurrency = "Money_Currency";

    public const string TotalRevenue = "totalRevenue";
    public const string TotalPurchase = "totalPurchases";
    public const string SessionCount = "sessionCount";
    public const string PlayerLevel = "playerLevel";
    public const string PvPMatchesPlayed = "pvpMatchesPlayed";

    public const string PrimaryStoreDlcKey = "dlcs";
    public const string PrimaryStoreConsumableKey = "consumables";

    public const string PlayerIdKey = "playerID";
    public const string UplayIdKey = "uplayID";
    public const string LevelKey = "level";

    public const string PaidKey = "paid";

    /// <summary>
    /// Pause is capitalized unlike the other scope names, and is sent as written.
    /// </summary>
    public static class UpsightMilestoneScopes
    {
      public const string AppLaunched = "appLaunched";
      public const string AppResumed = "appResumed";
      public const string InAppPurchase = "inAppPurchase";
      public const string InAppPurchaseAbandon = "inAppPurchaseAbandon";
      public const string LevelUp = "levelUp";
      public const string MainMenu = "mainMenu";
      public const string OutOfCoins = "outOfCoins";
      public const string Pause = "Pause";
      public const string LevelAbandon = "levelAbandon";
      public const string LevelComplete = "levelComplete";
      public const string StoreOpen = "storeOpen";
      public const string TutorialComplete = "tutorialComplete";
    }
  }
}
