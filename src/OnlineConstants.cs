using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Fixed values of the backend: HTTP codes, the sandboxes the game can connect to, platform and
	/// currency codes.
	/// </summary>
	public static class OnlineConstants
	{
		public enum HTTPStatus
		{
			NoResponse = 0,
			OK = 200,
			BadRequest = 400,
			Unauthorized = 401,
			IllegalOperation = 403,
			NotFound = 404,
			Timeout = 408,
			InternalError = 500,
			BadGateway = 502,
			Unavailable = 503,
			GatewayTimeout = 504
		}

		public enum SandboxEnv
		{
			DEV,
			UAT,
			LIVE
		}

		public enum Platform
		{
			Unknown = 0,
			IOS = 1,
			Android = 2
		}

		/// <summary>
		/// The sandboxes are reached through the services address: none of them is a direct address.
		/// </summary>
		public static readonly SandboxConfiguration[] RDVSandboxConfig = new SandboxConfiguration[]
		{
			new SandboxConfiguration("Development", "DRAFI_IP_DEV", "3d0f5e2a-dev", SandboxEnv.DEV, false),
			new SandboxConfiguration("Acceptance", "DRAFI_IP_UAT", "3d0f5e2a-uat", SandboxEnv.UAT, false),
			new SandboxConfiguration("Launch", "DRAFI_IP_LNCH_A", "3d0f5e2a-live", SandboxEnv.LIVE, false)
		};

		// The secrets are not part of the client's sources; the checksums signed with them are
		// computed with an empty secret.
		public static readonly int[] BattleSecretBytes = new int[0];
		public static readonly int[] GenericSecretBytes = new int[0];

		public static Platform GetPlatform()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return Platform.Android;
				case RuntimePlatform.IPhonePlayer:
					return Platform.IOS;
				default:
					return Platform.Unknown;
			}
		}

		/// <summary>
		/// Unknown codes give item 0.
		/// </summary>
		public static ItemId CurrencyCodeToItemID(string code)
		{
			switch (code)
			{
				case "SC":
					return ItemId.SoftCurrency;
				case "HC":
					return ItemId.HardCurrency;
				case "PC":
					return ItemId.PVPCurrency;
				case "USD":
					return ItemId.USDCentCurrency;
				default:
					return (ItemId)0;
			}
		}

		public static string ItemIDToCurrencyCode(ItemId id)
		{
			switch (id)
			{
				case ItemId.SoftCurrency:
					return "SC";
				case ItemId.HardCurrency:
					return "HC";
				case ItemId.PVPCurrency:
					return "PC";
				case ItemId.USDCentCurrency:
					return "USD";
				default:
					return string.Empty;
			}
		}
	}
}
