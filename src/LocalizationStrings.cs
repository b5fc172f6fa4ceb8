/*
 * Collects localization keys as string constants: general keys at the top level, and nested static
 * classes for the avatar maker, DB and the shop. Every value is the same text as its constant's
 * name, so callers pass these constants to a lookup instead of typing raw keys. The class has no
 * state and no methods, only compile-time constants.
 */
using UnityEngine;

using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// These are const fields, so C# copies each literal into every use at compile time; a caller
    /// in another assembly keeps the old string until it is recompiled.
    /// </summary>
    public static class LocalizationStrings
    {
		/// <summary>
		/// Each value matches its name exactly. Keep that pairing when adding keys, so that a key
		/// found in a string table maps straight back to one constant here.
		/// </summary>
		public const string DF_EPISODE = "DF_EPISODE";
		public const string DF_CANCEL = "DF_CANCEL";
        public const string DF_COIN = "DF_COIN";
        public const string DF_CASH = "DF_CASH";
        public const string DF_PVPCOIN = "DF_PVPCOIN";
        public const string DF_STICKER = "DF_STICKER";
		public const string DF_CARDPACK = "DF_CARDPACK";
		public const string DF_COLOR = "DF_COLOR";
		public const string DF_PROGRESS = "DF_PROGRESS";
		public const string DF_EPISODE_LEVELUP = "DF_EPISODE_LEVELUP";
		public const string DF_TAP_TO_CONTINUE = "DF_TAP_TO_CONTINUE";
		
		// Boss card reveal popup 
		public const string DF_BOSS_NOT_REVEALED = "DF_BOSS_NOT_REVEALED";	

		/// <summary>
		/// This general purchase-shortage key sits beside the per-currency shortage keys in Shop,
		/// so a caller must pick the general key or a currency-specific one.
		/// </summary>
		public const string DF_PURCHASE_NOT_ENOUGH_CURRENCY = "DF_PURCHASE_NOT_ENOUGH_CURRENCY";

        // Some Error strings
        public const string DF_BASE_ERROR_UNABLE_TO_CONNECT = "DF_BASE_ERROR_UNABLE_TO_CONNECT";

        /// <summary>
        /// The nested classes only group the names; a key is reached as
        /// LocalizationStrings.AvatarMaker.DF_AVATAR_RESET, and the string value carries no group
        /// prefix.
        /// </summary>
        public static class AvatarMaker
        {
            public const string DF_AVATAR_RESET = "DF_AVATAR_RESET";
            public const string DF_AVATAR_FINISHED = "DF_AVATAR_FINISHED";
        }
        
        /// <summary>
        /// Only some keys in this group carry the DB prefix. DF_DECK_LIMIT_REACHED,
        /// DF_NOT_ENOUGH_CARDS_IN_DECK and DF_AUTOFILL_DECK_AND_QUIT do not, so the prefix alone
        /// cannot find all of the group's keys.
        /// </summary>
        public static class DB
        {
            public const string DF_DECK_LIMIT_REACHED = "DF_DECK_LIMIT_REACHED";
            public const string DF_NOT_ENOUGH_CARDS_IN_DECK = "DF_NOT_ENOUGH_CARDS_IN_DECK";
            public const string DF_DB_UNLOCKS_AT = "DF_DB_UNLOCKS_AT";
			
			// Deck builder error texts
			public const string DF_DB_CARDS_NOT_FOUND = "DF_DB_CARDS_NOT_FOUND";
			/// <summary>
			/// The three autofill keys share a stem and differ only by the action that follows:
			/// quit, create deck or switch deck.
			/// </summary>
			public const string DF_AUTOFILL_DECK_AND_QUIT = "DF_AUTOFILL_DECK_AND_QUIT";
			public const string DF_DB_AUTOFILL_DECK_AND_CREATE_DECK = "DF_DB_AUTOFILL_DECK_AND_CREATE_DECK";
			public const string DF_DB_AUTOFILL_DECK_AND_SWITCH_DECK = "DF_DB_AUTOFILL_DECK_AND_SWITCH_DECK";
        }

        public static class Shop
        {
            // Shop categories
            public const string DF_CPS_PREMIUM_CARD = "DF_CPS_PREMIUM_CARD";
            /// <summary>
            /// Category keys use a CPS prefix, unlike the SHOP-prefixed item, popup and
            /// confirmation keys below.
            /// </summary>
            public const string DF_CPS_SOFT_CURRENCY = "DF_CPS_SOFT_CURRENCY";
            public const string DF_CPS_PREMIUM_CURRENCY = "DF_CPS_PREMIUM_CURRENCY";

            // Premium Card Pack descriptions
            public const string DF_SHOP_DESCRIPTION_PACK_1 = "DF_SHOP_DESCRIPTION_PACK_1";
            /// <summary>
            /// Pack, soft currency and hard currency descriptions each run from 1 to 4. A new tier
            /// needs a new constant in every family that should have it.
            /// </summary>
            public const string DF_SHOP_DESCRIPTION_PACK_2 = "DF_SHOP_DESCRIPTION_PACK_2";
            public const string DF_SHOP_DESCRIPTION_PACK_3 = "DF_SHOP_DESCRIPTION_PACK_3";
            public const string DF_SHOP_DESCRIPTION_PACK_4 = "DF_SHOP_DESCRIPTION_PACK_4";

            // SC Item names
            public const string DF_SHOP_DESCRIPTION_SOFT_CURRENCY_1 = "DF_SHOP_DESCRIPTION_SOFT_CURRENCY_1";
            public const string DF_SHOP_DESCRIPTION_SOFT_CURRENCY_2 = "DF_SHOP_DESCRIPTION_SOFT_CURRENCY_2";
            public const string DF_SHOP_DESCRIPTION_SOFT_CURRENCY_3 = "DF_SHOP_DESCRIPTION_SOFT_CURRENCY_3";
            public const string DF_SHOP_DESCRIPTION_SOFT_CURRENCY_4 = "DF_SHOP_DESCRIPTION_SOFT_CURRENCY_4";
            
            // HC item names
            public const string DF_SHOP_DESCRIPTION_HARD_CURRENCY_1 = "DF_SHOP_DESCRIPTION_HARD_CURRENCY_1";
            public const string DF_SHOP_DESCRIPTION_HARD_CURRENCY_2 = "DF_SHOP_DESCRIPTION_HARD_CURRENCY_2";
            public const string DF_SHOP_DESCRIPTION_HARD_CURRENCY_3 = "DF_SHOP_DESCRIPTION_HARD_CURRENCY_3";
            public const string DF_SHOP_DESCRIPTION_HARD_CURRENCY_4 = "DF_SHOP_DESCRIPTION_HARD_CURRENCY_4";
            
            // Not enough currency popup
			public const string DF_SHOP_NOT_ENOUGH_SOFT_CURRENCY_TITLE = "DF_SHOP_NOT_ENOUGH_SOFT_CURRENCY_TITLE";
			/// <summary>
			/// Title and text keys come in matching soft, hard and PVP pairs. Adding a currency
			/// means adding a title, a text and a get-more key.
			/// </summary>
			public const string DF_SHOP_NOT_ENOUGH_HARD_CURRENCY_TITLE = "DF_SHOP_NOT_ENOUGH_HARD_CURRENCY_TITLE";
			public const string DF_SHOP_NOT_ENOUGH_PVP_CURRENCY_TITLE = "DF_SHOP_NOT_ENOUGH_PVP_CURRENCY_TITLE";
            public const string DF_SHOP_NOT_ENOUGH_SOFT_CURRENCY_TEXT = "DF_SHOP_NOT_ENOUGH_SOFT_CURRENCY_TEXT";
            public const string DF_SHOP_NOT_ENOUGH_HARD_CURRENCY_TEXT = "DF_SHOP_NOT_ENOUGH_HARD_CURRENCY_TEXT";
            public const string DF_SHOP_NOT_ENOUGH_PVP_CURRENCY_TEXT = "DF_SHOP_NOT_ENOUGH_PVP_CURRENCY_TEXT";
            /// <summary>
            /// The plain get-more key has three suffixed variants, SC, HC and PVPC, one per
            /// currency kind.
            /// </summary>
            public const string DF_SHOP_NOT_ENOUGH_GET_MORE = "DF_SHOP_NOT_ENOUGH_GET_MORE";
            public const string DF_SHOP_NOT_ENOUGH_GET_MORE_SC = "DF_SHOP_NOT_ENOUGH_GET_MORE_SC";
            public const string DF_SHOP_NOT_ENOUGH_GET_MORE_HC = "DF_SHOP_NOT_ENOUGH_GET_MORE_HC";
            public const string DF_SHOP_NOT_ENOUGH_GET_MORE_PVPC = "DF_SHOP_NOT_ENOUGH_GET_MORE_PVPC";
        
            // Purchase popup
            public const string DF_SHOP_ARE_YOU_SURE = "DF_SHOP_ARE_YOU_SURE";
            public const string DF_SHOP_CONFIRMATION = "DF_SHOP_CONFIRMATION";
            /// <summary>
            /// The value keeps the spelling DEFAUL, so a string-table entry must use that exact
            /// text to match.
            /// </summary>
            public const string DF_SHOP_DEFAUL_ITEM_NAME = "DF_SHOP_DEFAUL_ITEM_NAME";
        }
    }
}
