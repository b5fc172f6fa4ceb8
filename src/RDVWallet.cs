/*
 * Loads currency balances from the wallet service into the player's inventory. RequestBalance and
 * the cheat call both end in ParseWallet, which maps each currency code to an ItemId and sets that
 * item's amount.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using FullSerializer;

namespace PrivoTro.DragonFire {
	public class RDVWallet : RDVService {
		public RDVWallet() : base("wallet") {
		}

		public void RequestBalance(CallBackDelegate callback) {
			string funcURL = GetServiceURL() + "/balance";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraGETRequest(funcURL, true), OnBalanceReceived, callback, true);
		}

		void OnBalanceReceived(UnityWebRequest request, object requestData) {
			// ParseWalletData runs on the parsed reply, and the callback passed to RequestBalance
			// comes back as requestData.
			ParseResponse(request, requestData, ParseWalletData, (CallBackDelegate)requestData);
		}

		/// <summary>
		/// Sets one currency on the server through a cheat endpoint, sending the currency as its
		/// code. The result is what the request manager returns, not the server's answer.
		/// </summary>
		public OnlineError RequestCheatBalance(ItemId currencyItemID, int value) {
			string funcURL = GetServiceURL() + "/cheat/balance";
			string postData = "{\"code\":\"" + OnlineConstants.ItemIDToCurrencyCode( currencyItemID) + "\",\"value\":" + value + "}";
			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(funcURL, true, postData), OnCheatBalanceReceived, null, false);
		}

		public void OnCheatBalanceReceived(UnityWebRequest request, object requestData) {
			fsData data;
			Error error = ParseResponse(request, requestData, out data);
			if ( error == Error.NoError && data != null && data.IsDictionary) {
				Dictionary<string, fsData> dict = data.AsDictionary;
				// Reads balance without the presence check ParseWalletData makes, so the reply
				// must include it.
				fsData wallet = dict["balance"];
				
				ParseWallet(wallet.AsList, DataParseMode.OverWrite);
			}
		}

		void ParseWalletData(Dictionary<string, fsData> dict) {
			if (JSONUtils.ContainsNotNull("balance", dict)) {
				ParseWallet(dict["balance"].AsList, DataParseMode.OverWrite);
			}
		}
		/// <summary>
		/// Append adds each value to the held amount; any other mode sets it. For USDCentCurrency,
		/// the entry's recharged time is also stored on the store's IAP state.
		/// </summary>
		public void ParseWallet(List<fsData> wallet, DataParseMode mode) {
			foreach (fsData balanceItem in wallet) {
				Dictionary<string, fsData> dataEntry = balanceItem.AsDictionary;
				string code = JSONUtils.ParseString("code", dataEntry, "");
				int value = JSONUtils.ParseInt("value", dataEntry, 0);
				ItemId itemID = OnlineConstants.CurrencyCodeToItemID(code);
				if (mode == DataParseMode.Append) {
					ClientMetaGame.MetaPlayer.inventory.Add(itemID, value);
				} else {
					ClientMetaGame.MetaPlayer.inventory.SetItemAmount(itemID, value);
				}

				if(itemID == ItemId.USDCentCurrency) {
					Store.Instance.iap.realCurrencyRechardgedTime = (uint)JSONUtils.ParseInt("recharged", dataEntry, 0);
				}
			}
		}
	}
}
