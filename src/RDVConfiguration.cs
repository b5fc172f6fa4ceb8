namespace PrivoTro.DragonFire
{
	using System;
	using System.Collections.Generic;
	using FullSerializer;
	using UnityEngine;

	public class RDVConfiguration : RDVService
	{
        public RDVConfiguration()
		{
		}

		/// <summary>
		/// Parse configuration information
		/// </summary>
		/// <param name="data"> Configuration data JSON </param>
		public void ParseConfiguration(Dictionary<string, fsData> data)
		{
			if (JSONUtils.ContainsNotNull("configuration", data))
			{
				Dictionary<string, fsData> configuration = data["configuration"].AsDictionary;

				if (JSONUtils.ContainsNotNull("values", configuration))
				{
					Dictionary<string, fsData> values = configuration["values"].AsDictionary;

					// minimum version of app
					int minversion = 0;
#if UNITY_ANDROID
					string minVersionKey = "game.min_version";
					minVersionKey += ".android";
					if(Int32.TryParse(JSONUtils.ParseString(minVersionKey, values, "0"), out minversion))
					{
						OnlineConfiguration.configurationMinGameVersion = minversion;
					}
#elif UNITY_IPHONE
					string minVersionKey = "game.min_version";
					minVersionKey += ".ios";
					if(Int32.TryParse(JSONUtils.ParseString(minVersionKey, values, "0"), out minversion))
					{
						OnlineConfiguration.configurationMinGameVersion = minversion;
					}
#endif

                    //how often the free card pack should become available to the player (in seconds)
					ClientMetaGame.MetaPlayer.freeCardPack.cardPackInterval = (uint)JSONUtils.ParseInt("cardpack.free_card_pack_interval", values, 14400);

					//how often the ingame news can appear to player
					ClientMetaGame.MetaPlayer.inGameNewsData.coolDownTime = (uint)JSONUtils.ParseInt("game.ingame_news.cool_down", values, 3600);

					//configurable special ad card pack interval
					int specialPackCounter = JSONUtils.ParseInt("cardpack.ad_pack.special_interval", values, -1);
                    ClientMetaGame.MetaPlayer.rewardedAdsData.cardPackAdsData.specialPackCounter = (uint)specialPackCounter;
                    ClientMetaGame.MetaPlayer.rewardedAdsData.cardPackAdsData.isEnabled = specialPackCounter != -1;

                    //rating popup display frequency
                    OnlineConfiguration.ratingPopupFrequency = JSONUtils.ParseInt("game.rating_popup_frequency", values, OnlineConfiguration.ratingPopupFrequency);

					//wallet info
					OnlineConfiguration.walletEnabled = JSONUtils.ParseBool("wallet.enabled", values, OnlineConfiguration.walletEnabled);
					OnlineConfiguration.walletExposureLimit = JSONUtils.ParseInt("wallet.exposure_limit", values, OnlineConfiguration.walletExposureLimit);
					OnlineConfiguration.walletRechargeCents = JSONUtils.ParseInt("wallet.recharge_amount", values, OnlineConfiguration.walletRechargeCents);
					OnlineConfiguration.walletLimitCents = JSONUtils.ParseInt("wallet.spending_limit", values, OnlineConfiguration.walletLimitCents);

				}
			}

		}

	}
}
