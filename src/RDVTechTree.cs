/*
 * Sends card upgrade calls to the tech-tree service: adding a row of stickers, evolving a card,
 * fusing stickers, and a cheat call that sets upgrades for a list of cards. Request bodies are
 * built as fsData and printed as compact JSON. The methods that return Error return NoError as
 * soon as the request is handed over. The server's outcome reaches the caller only through the
 * callback.
 */
using System.Collections.Generic;
using UnityEngine.Networking;
using FullSerializer;

namespace PrivoTro.DragonFire {
	public class RDVTechTree : RDVService {

		public RDVTechTree() : base("techtree") {
		}

		/// <summary>
		/// Insert a group of single row stickers.
		/// </summary>
		public void RequestInsertStickers(CallBackDelegate callback, int cardId, int row) {
			// For cardId 12 and row 3, this posts {"row":3} to /cards/12/upgrade.
			string funcURL = GetServiceURL() + "/cards/" + cardId + "/upgrade";
			fsData data = fsData.CreateDictionary();
			data.AsDictionary.Add("row", new fsData(row));
			string postData = fsJsonPrinter.CompressedJson(data);
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(funcURL, true, postData), DefaultResponseHandler, callback, false);
		}

		/// <summary>
		/// Evolve card to next tier.
		/// </summary>
		public Error RequestEvolveCard(CallBackDelegate callback, int cardId) {
			string funcURL = GetServiceURL() + "/cards/" + cardId + "/evolve";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(funcURL, true, "{}"), DefaultResponseHandler, callback, false);
			// Returned before any reply arrives, so it does not reflect whether the evolve
			// succeeded.
			return Error.NoError;
		}

		/// <summary>
		/// Fuses the given stickers into an existing stickers.
		/// </summary>
		public Error RequestFuseStickers(CallBackDelegate callback, ItemId sourceItem, ItemId targetIem) {
			string funcURL = GetServiceURL() + "/stickers/fuse";
			fsData data = fsData.CreateDictionary();
			// ItemId values are sent as their integer values.
			data.AsDictionary.Add("source", new fsData((int)sourceItem));
			data.AsDictionary.Add("target", new fsData((int)targetIem));
			string postData = fsJsonPrinter.CompressedJson(data);
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(funcURL, true, postData), DefaultResponseHandler, callback, true);
			return Error.NoError;
		}

		/// <summary>
		/// Posts {"cards":[{"id","star_level","upgrade"},...]} built from each card's current
		/// tech-tree state. A null list sends an empty object. The reply goes to OnCheatStickers.
		/// </summary>
		public Error RequestCheatUpgrades( CallBackDelegate callback, List<Card> cardData) {
			string funcURL = GetServiceURL() + "/cheat/upgrade_cards";
			fsData requestMap = fsData.CreateDictionary();
			if (cardData != null) {
				fsData cardList = fsData.CreateList();
				foreach (var card in cardData) {
					fsData cardEntry = fsData.CreateDictionary();
					cardEntry.AsDictionary.Add("id", new fsData(card.config.Id));
					cardEntry.AsDictionary.Add("star_level", new fsData(card.techTree.starLevel));
					cardEntry.AsDictionary.Add("upgrade", new fsData(card.techTree.GetRows()));
					cardList.AsList.Add(cardEntry);
				}
				requestMap.AsDictionary.Add("cards", cardList);
			}
			string postData = fsJsonPrinter.CompressedJson(requestMap);

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(funcURL, true, postData), OnCheatStickers, null, false);
			return Error.NoError;
		}

		/// <summary>
		/// On success it refreshes the inventory from the server and logs. No callback is called in
		/// either case.
		/// </summary>
		public void OnCheatStickers(UnityWebRequest request, object requestData) {
			Error error = GetServiceErrorFromResponse(request);
			if( error == Error.NoError) {
				OnDemandSingletonMonoBehaviour<Online>.Instance.rdvInventoryClient.RequestInventory(null);
				UnityEngine.Debug.Log("Stickered cards");
			}
		}
	}
}
