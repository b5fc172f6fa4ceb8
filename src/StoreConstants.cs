namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The store's enums and fixed names. Category and DailyShopType values index arrays sized by
	/// their member count plus one, and both travel to the server as integers.
	/// </summary>
	public static class StoreConstants
	{
		/// <summary>
		/// Key handed to the billing plugin for the Google store and sent along with receipts.
		/// </summary>
		public const string GooglePublicKey = "local-billing-public-key";

		/// <summary>
		/// Product names the tutorials look up in the catalog.
		/// </summary>
		public const string CardPackShopTutorialPurchase = "TutorialCardPackShopPurchase";
		public const string TutorialCardPackTechTree = "TutorialCardPackTechTree";
		public const string TutorialDailyShopGear = "TutorialDailyShopGear";

		public enum Category
		{
			SoftCurrency = 1,
			HardCurrency = 2,
			CardPacks = 3,
			Avatar = 4,
			DailyShop = 5,
			PVPShop = 6,
			Offers = 7,
			Tutorial = 8,
			Expense = 9,
		}

		public enum SubCategory
		{
			None = 0,
			DailyShopFeaturedItem = 1,
			/// <summary>
			/// The daily shop's list slots follow in order: Item1 + 1 is the second slot, and so on.
			/// </summary>
			DailyShopItem1 = 2,
		}

		public enum DailyShopType
		{
			Main = 0,
			PvP = 1,
		}

		/// <summary>
		/// Colour tier of a product's art. Color1..Color4 map to art levels 1..4 (value + 1);
		/// ColorNone lets the amount pick the level.
		/// </summary>
		public enum ProductTierOverride
		{
			ColorNone = -1,
			Color1 = 0,
			Color2 = 1,
			Color3 = 2,
			Color4 = 3,
			ColorPvp1 = 4,
			ColorFree = 5,
		}

		/// <summary>
		/// State of an in-app purchase receipt on the server, as the status service answers it.
		/// </summary>
		public enum IAPPurchaseStatus
		{
			Validating = 0,
			Ready = 1,
			Rejected = 2,
			Duplicate = 3,
		}
	}
}
