/*
 * Drives the free card pack button, switching between a countdown view and an available-packs
 * view. The view is rebuilt on start and on each online-time message, and a one-second coroutine
 * re-checks it while the pack count is below the number of pack images. A click requests a pack
 * from the server, suspends input and inventory amount updates, and then shows the card pack
 * popup. Closing the popup counts the pack and may prompt the player to enable notifications.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class FreePackUIHandler : MonoBehaviour
	{
		private const string FreeCardPackCountKey = "FREE_CARD_PACK_COUNT";

		public GameObject timerView;
		public GameObject freePacksView;
		public TextTimer textTimer;
		public Image packSlot;

		public Sprite[] packImages;

		public bool available
		{
			// True once the countdown reaches zero or at least one pack is waiting, so a count of
			// 0 with 0 seconds left is still available.
			get { return ClientMetaGame.MetaPlayer.freeCardPack.TimeUntilFreeCardPack() <= 0 || availableCardPacks > 0; }
		}

		public int availableCardPacks
		{
			get { return ClientMetaGame.MetaPlayer.freeCardPack.GetAvailableCardPackCount(); }
		}

		private Coroutine updater;
		private bool isCardRequestInProgress = false;

		private void Start()
		{
			ActivateUI();
			Messenger.AddListener("OnOnLineTimeUpdated", OnlineTimeUpdated);
		}

		private void OnlineTimeUpdated()
		{
			ActivateUI();
		}

		private void ActivateUI()
		{
			// stop all callbacks when this object is inactive
			if (!gameObject.GetActive())
				return;

			timerView.SetActive(!available);
			freePacksView.SetActive(available);
			textTimer.Update(ClientMetaGame.MetaPlayer.freeCardPack.TimeUntilFreeCardPack());
			if (available)
			{
				// Picks the image for the pack count, floored at index 0: three packs show
				// packImages[2], and an expired timer with a count of 0 shows packImages[0].
				packSlot.sprite = packImages[Mathf.Max(0, availableCardPacks - 1)];
			}


			// The per-second poll runs only while the count is below the number of pack images and
			// stops once it reaches that many; the null checks keep at most one coroutine alive.
			if (updater != null && availableCardPacks >= packImages.Length)
			{
				StopCoroutine(updater);
				updater = null;
			}
			else if (updater == null && availableCardPacks < packImages.Length)
			{
				updater = StartCoroutine(UpdateUI());
			}
		}

		private IEnumerator UpdateUI()
		{
			while (true)
			{
				yield return new WaitForSeconds(1f);
				RefreshUI();
			}
		}

		private void RefreshUI()
		{
			// When a pack is available, the whole view is rebuilt each second, which also
			// re-evaluates whether the poll keeps running.
			if (available)
			{
				ActivateUI();
			}
			else if (timerView.gameObject.activeSelf) // limit logic only on timer view
			{
				textTimer.Update(ClientMetaGame.MetaPlayer.freeCardPack.TimeUntilFreeCardPack());
			}
		}

		public void OnClick()
		{
			// isCardRequestInProgress refuses repeated taps until the popup closes or the request
			// fails.
			if (!available || isCardRequestInProgress)
				return;

			// disable input while waiting for server response 
			MenuState parentMenuState = GetComponentInParent<MenuState>();
			parentMenuState.DisableInput(2.5f);

			// Inventory amount updates stay suspended until the response callback re-enables them,
			// whatever the outcome.
			Messenger<bool>.Broadcast("SetInventoryAmountUpdatesAllowed", false);
			isCardRequestInProgress = true;
			OnDemandSingletonMonoBehaviour<Online>.Instance.rdvCardPackClient.RequestFreeCardPack(OnCardPackReceivedDelegate);

			ActivateUI();
		}

		private void OnCardPackReceivedDelegate(RDVService.Error error, ItemList list)
		{
			Messenger<bool>.Broadcast("SetInventoryAmountUpdatesAllowed", true);
			if (error == RDVService.Error.NoError)
			{
				CardPackPopup.InitData initData = new CardPackPopup.InitData();
				initData.initialPosition = (transform as RectTransform).InScreenSpacePosition();
				initData.product = list.GetAsCardPack();
				initData.source = "FreePack";
				initData.cardPackCategoryID = 10000;
				initData.OnCardPackPopupCloseAction = OnFreeCardPackPopupClose;
				initData.packColor = StoreConstants.ProductTierOverride.ColorFree;

				StartCoroutine(showCardPackPopup(initData));
				Singleton<PhoneUIData>.Instance.statistics.AddCardPack(PhoneUIStatistics.CardPackType.Free);
			}
			else
			{
				UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT"));
				isCardRequestInProgress = false;
			}

			ActivateUI();
		}

		private IEnumerator showCardPackPopup(CardPackPopup.InitData data)
		{
			MenuState parentMenuState = GetComponentInParent<MenuState>();
			yield return parentMenuState.PushChildAndWait("CardPackPopupScene", data);

			// The in-progress flag is cleared only after the popup scene finishes, so no new
			// request starts while it is open.
			isCardRequestInProgress = false;
		}

		private void OnFreeCardPackPopupClose()
		{
			// check notification popup show event
			int count = PlayerPrefs.GetInt(FreeCardPackCountKey, 0);
			// The counter persists across sessions; with count % 10 == 1 the prompt shows after
			// the 1st, 11st, 21st pack and so on, and only while notifications are off.
			count++;
			PlayerPrefs.SetInt(FreeCardPackCountKey, count);

			// once every 10 free packs
			if (OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.isNotificationEnabled == false &&
				count % 10 == 1)
			{
				UIUtils.ShowUserConfirmationPopup(
					UserConfirmationPopup.GetNotificationEnablePopupConfig("DF_NOTIF_TITLE", "DF_NOTIF_FREEPACKS", OnEnableNotificationOkClick, OnNotificationRequestDenied, OnNotificationRequestDenied));
			}
		}

		private void OnEnableNotificationOkClick()
		{
			OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.UpdateNotificationSettings(true);
			OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.RequestForEnableNotification();
		}

		private void OnNotificationRequestDenied()
		{
			// Both the decline and the third popup callback route here, storing notifications as
			// disabled.
			OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.UpdateNotificationSettings(false);
		}

		private void OnDestroy()
		{
			// Stops the poll and removes the listener added in Start, so a destroyed handler
			// receives no callbacks.
			if (updater != null)
			{
				StopCoroutine(updater);
				updater = null;
			}
			Messenger.RemoveListener("OnOnLineTimeUpdated", OnlineTimeUpdated);
		}
	}
}
