/*
 * Forwards Android purchase receipts to a partner validation endpoint and records the transaction
 * id it returns on the purchase. SendReceiptToHoustonAndroid looks up the product by SKU and picks
 * the live or dev URL from the sandbox environment. It then builds a form-encoded body and starts
 * RunWWWRequest as a coroutine on the Online singleton. RunWWWRequest waits for the reply and
 * copies the transaction id header into the purchase. Purchases with no matching IAP information
 * send nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

namespace PrivoTro.DragonFire {
	public class VallaraMobileReceipt : RDVService {
		public VallaraMobileReceipt() {
		}

		public void SendReceiptToHoustonIOS(OnePF.Purchase purchase) {
		}

		public void SendReceiptToHoustonAndroid(OnePF.Purchase purchase) {	
			string googleTransactionId = purchase.Sku;
			string googleTransactionReceiptToken = purchase.Signature;
			// The original JSON is escaped because it is placed in a form-encoded body.
			string googleTransactionReceiptData = WWW.EscapeURL(purchase.OriginalJson);
			
			// Get the product data
			IAPManager.IAPInformation product = Store.Instance.iap.GetIAPInformation(googleTransactionId);
			// The price comes from the product information found by SKU, so unknown SKUs are never
			// sent.
			if(product != null) {
				string serviceURL;
				
				// Change URL to dev if needed
				if (Ubiservices.GetActiveSandboxConfiguration().environment == OnlineConstants.SandboxEnv.LIVE)
					serviceURL = "https://iap-mob.example/partners/google/";
				else
					serviceURL = "https://dev-iap-mob.example/partners/google/";
							
				// Request data content
				// HEADER :   Content-Type = application/x-www-form-urlencoded
				// CONTENT :  action=transaction&publickey={publickey}&signature={signature}&receipt={receipt}&deviceid={deviceid}&price={price}
				string content = "action=transaction&publickey=" + StoreConstants.GooglePublicKey +
				                 "&signature=" + googleTransactionReceiptToken +
				                 "&receipt=" + googleTransactionReceiptData +
				                 "&deviceid=" + OnlineConfiguration.vallaraProfileId +
				                 "&price=" + product.formattedPrice;
				
				// -- SEND - PURCHASE --
				// Initialize headers
				Dictionary<string, string> headers = new Dictionary<string, string>();
				// The header tells the endpoint to read the body as form fields rather than JSON.
				headers.Add("Content-Type", "application/x-www-form-urlencoded");
		
				// Create request
				WWW request = new WWW(serviceURL, System.Text.Encoding.UTF8.GetBytes(content), headers);
				
				// Start process of Web request
				OnDemandSingletonMonoBehaviour<Online>.Instance.StartCoroutine(RunWWWRequest(request, purchase));
			}
		}

		/// <summary>
		/// yield return on a WWW resumes once the request finishes. Errors are only logged. On
		/// success, the transaction id header, if present, is stored on the purchase.
		/// </summary>
		public IEnumerator RunWWWRequest(WWW request, OnePF.Purchase purchase) {
			yield return request;
			if (!string.IsNullOrEmpty(request.error))
				Debug.Log("VallaraMobile Receipt error " + request.error);
			else {
				if (request.responseHeaders.ContainsKey("Valdemex-Transaction-ID"))
					purchase.HoustonTransactionId = request.responseHeaders["Valdemex-Transaction-ID"];
			}
		}
	}
}
