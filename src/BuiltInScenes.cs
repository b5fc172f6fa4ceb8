/*
 * Collects the names of scenes and popups as string constants, so callers refer to a scene by
 * identifier rather than by a literal. It also exposes BuildInScenes, a hash set that holds 14 of
 * those names for fast membership tests. Any lookup compares the constant values, and several
 * values differ from their identifiers, so code that matches against a scene name must use the
 * string value, not the field name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public static class BuiltInScenes
    {
        public const string SplashScene = "SplashScene";
        public const string LoadingScene = "LoadingScene";
        public const string BattleScene = "BattleScene";
        public const string LoadLevelScene = "LoadLevelScene";
        public const string LoadAssetsScene = "LoadAssetsScene";
        public const string CheatScene = "CheatScene";
        public const string CustomException = "CustomException";
        public const string ErrorScenePopup = "ErrorScenePopup";
        public const string MapScene = "MapScene";
        public const string BattleResultPopup = "BattleResultPopup";
        public const string TechTreeScene = "TechTreeScene";
        public const string PreBattlePopup = "PreBattlePopup";
        public const string PostBattlePopup = "PostBattlePopup";
        public const string LootScene = "LootScene";
        /// <summary>
        /// The value carries a Scene suffix that the identifier lacks, and AsyncPVPConnect below
        /// does the same, so comparisons must use this string.
        /// </summary>
        public const string AsyncPVP = "AsyncPVPScene";
        public const string AsyncPVPConnect = "AsyncPVPConnectScene";
        /// <summary>
        /// The identifier and the value disagree here: the constant is named as a popup, but its
        /// string is BountiesScene.
        /// </summary>
        public const string BountyPopup = "BountiesScene";
        public const string MultiplayerConnectScene = "MultiplayerConnectScene";
        public const string DailyShopScene = "DailyShopScene";
        public const string BoardGameStoreScene = "BoardGameStoreScene";
        public const string BattleVersusPopup = "BattleVersusPopup";
        public const string CardPopupScene = "CardPopupScene";
        public const string CardPackPopupScene = "CardPackPopupScene";
        public const string SimpleMessagePopup = "SimpleMessagePopup";
        public const string CardPackStoreScene = "CardPackStoreScene";
        public const string TestUnits = "TestUnits";
        /// <summary>
        /// The value drops the Scene suffix that the identifier has, the reverse of the entries
        /// above.
        /// </summary>
        public const string InGameNewsPopupScene = "InGameNewsPopup";
        public const string NewKidLvlUpPopup = "NewKidLvlUpPopup";
        public const string SimpleCardPopup = "SimpleCardPopup";
        /// <summary>
        /// The value is SettingsScene, so code that matches on the string must use that and not the
        /// identifier.
        /// </summary>
        public const string SettingsMenu = "SettingsScene";
        public const string RatingPopup = "RatingPopup";
        public const string ConfirmationPopup = "ConfirmationPopup";
        public const string SettingsCreditsPopup = "SettingsCreditsPopup";
        public const string PausePopup = "PausePopup";
        public const string LegalPopup = "LegalPopup";
        public const string AvatarMakerScene = "AvatarMakerScene";
        public const string SimulationScene = "SimulationScene";
        public const string CardListMenu = "CardListMenu";
        public const string DeckListMenu = "DeckListMenu";
        public const string SimpleTechTreeMenu = "SimpleTechTreeMenu";
        public const string StoragePermissionScene = "StoragePermissionScene";
        public const string ConfirmPurchasePopup = "ConfirmPurchasePopup";
        public const string BrowseLogoPopup = "BrowseLogoPopup";
        public const string TeamInfoPopup = "TeamInfoPopup";
        public const string EditTeamPopup = "EditTeamPopup";
        public const string TeamMemberInfoPopup = "TeamMemberInfoPopup";
        public const string RequestCardsPopup = "RequestCardsPopup";
        /// <summary>
        /// The value has a Scene suffix that the identifier lacks.
        /// </summary>
        public const string PhoneUI = "PhoneUIScene";
        public const string PhoneUICredits = "PhoneUICredits";
        /// <summary>
        /// The identifier is plural, but the value is singular: PvPRewardPopup.
        /// </summary>
        public const string PvPRewardsPopup = "PvPRewardPopup";
        public const string DeckBuilder = "DeckBuilder";
        public const string OutfitPopup = "OutfitPopup";
        public const string ThemeLimitPopup = "ThemeLimitPopup";
        public const string OfferPopup = "OfferPopup";
        public const string BattleResultState = "BattleResultState";
        public const string ThemePopup = "ThemePopup";

        /// <summary>
        /// This is a public static mutable set, so any code can add or remove names at run time.
        /// Entries are compared with the default case-sensitive string comparer, and a repeated
        /// name is stored only once. The set is filled from the constants above, so changing a
        /// constant's value also changes what the set contains.
        /// </summary>
        public static HashSet<string> BuildInScenes = new HashSet<string>
        {
            SplashScene, LoadingScene, BattleScene, LoadLevelScene, LoadAssetsScene, CheatScene,
            CustomException, ErrorScenePopup, LegalPopup, CardListMenu, DeckListMenu, SimpleTechTreeMenu, StoragePermissionScene, ConfirmationPopup,
        };
    }

}
