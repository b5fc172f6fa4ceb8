/*
 * Popup listing the player's visible cards that can be requested from the team. Activation fills a
 * grid with one empty slot per eligible card. A coroutine then waits for layout and queues
 * asynchronous loads that put each card's UI into its matching slot. Selecting a card sends the
 * request and shows a blocking processing popup, which is replaced by a success or failure message
 * when OnItemRequestSent arrives.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Time = UnityEngine.Time;

namespace PrivoTro.DragonFire
{
	public class RequestCardsPopup : Popup
	{
		private AsynchronousCardLoader _cardLoader;
		
		/// <summary>
		/// Our grid containers
		/// </summary>
		public GameObject stickerCardList;
		public GameObject cardList;

		/// <summary>
		/// These prefabs are cloned in runtime to form a card grid
		/// </summary>
		public CardRequestSlot cardRequestItem;

		public DragonFireText titleText;

		/// <summary>
		/// Fetches the AsynchronousCardLoader on this GameObject on first use and caches it.
		/// </summary>
		public AsynchronousCardLoader cardLoader
		{
			get { return _cardLoader ?? (_cardLoader = GetComponent<AsynchronousCardLoader>()); }
		}
		
		public override void OnActivate (object param)
		{
			titleText.Text = LocalizationManager.Instance.GetText("DF_POPUP_REQCA_REQUEST_TITLE", false);
			PopulateStickerCards();
			PopulateCards();
			
			// Paired with the removals in OnDestroy.
			Messenger<int>.AddListener("OnTeamRequestCardSelected", RequestCard);
			Messenger<bool>.AddListener("OnItemRequestSent", RequestCompleted);
			
			base.OnActivate(param);
		}

		public override void OnDestroy()
		{
			Messenger<int>.RemoveListener("OnTeamRequestCardSelected", RequestCard);
			Messenger<bool>.RemoveListener("OnItemRequestSent", RequestCompleted);
			
			base.OnDestroy();
		}
		
		private void PopulateStickerCards()
		{
		}
		
		/// <summary>
		/// Populates the card grid and starts animation
		/// </summary>
		private void PopulateCards()
		{
			// clear existing
			foreach (Transform child in cardList.transform)
			{
				// Removes slots from any earlier activation so the grid holds only this pass's
				// cards.
				Destroy(child.gameObject);
			}

			var cards = SortedCards();
			var cardSlot = new List<CardRequestSlot>();
			// Slots are created in card order, so index i in both lists refers to the same card.
			for (var i = 0; i < cards.Count; i++)
			{
				var cardObject = Instantiate (cardRequestItem);
				cardObject.transform.SetParent (cardList.transform, false);
			
				cardSlot.Add(cardObject);
			}

			StartCoroutine(WaitForLayout(cards, cardSlot));
		}

		/// <summary>
		/// Queues card loads only after three frames, once the new slots have their layout
		/// positions.
		/// </summary>
		private IEnumerator WaitForLayout(List<Card> cards, List<CardRequestSlot> cardSlot)
		{
			// wait 2 frames for initialization to take effect
			yield return null;
			yield return null;
			
			// Additional yield here to let layout settle to its final place
			yield return null;

			// Pairs card i with slot i, the order PopulateCards built them in.
			for (var i = 0; i < cards.Count; i++)
			{
				var card = cards[i];
				var slot = cardSlot[i];
				cardLoader.AddItem(new CardLoadOperation(card, slot));
			}
		}

		/// <summary>
		/// Returns the visible cards that can be donated
		/// </summary>
		private List<Card> SortedCards()
		{
			// Keeps the order from GetVisibleCards and drops every card whose rarity gives a
			// donation amount of zero or less.
			Card[] allCards = ClientMetaGame.MetaPlayer.GetVisibleCards();
			
			// Select all cards whose rarity has a donation amount
			var sortedList = new List<Card>();			
			foreach (var card in allCards)
			{
				if (Teams.Instance.values.GetDonationAmountByRarity(card.config.rarityLevel) <= 0)
				{
					continue;
				}
				
				sortedList.Add(card);
			}				
			
			return sortedList;
		}

		private HashSet<int> GetAvailableStickers()
		{
			var allCards = ClientMetaGame.MetaPlayer.GetVisibleCards().ToList();
			var availableThemes = new HashSet<int>();
			foreach (var card in allCards)
			{
				if(card.config == null) continue;
				availableThemes.Add(ThemeUtil.GetThemeIndexFromTag(card.config.theme));
			}
			
			return availableThemes;
		}

		private void RequestCard(int cardId)
		{
			// When requests are not allowed, nothing is sent and no processing popup appears.
			if (Teams.Instance.items.CanRequestItems())
			{
				Teams.Instance.items.RequestCard(cardId);
						
				// The processing popup cannot be closed by the user; RequestCompleted switches it
				// to the result message.
				UserConfirmationPopup.Confirmation loadingConfirmation =
					new UserConfirmationPopup.Confirmation ();
				loadingConfirmation.Title = LocalizationManager.Instance.GetText ("DF_COMMON_PROCESSING", false);
				loadingConfirmation.DisableCloseButton = true;
				loadingConfirmation.ShowLoadingAnimation = true;
				loadingConfirmation.SoundOpen = "Play_TEAMS_POPUP";
				UIUtils.ShowUserConfirmationPopup (loadingConfirmation);
			}
		}
		
		//Teams Request Item SFX
		private void RequestCompleted(bool success)
		{
			string content = success ? "DF_TEAMS_CARD_REQUEST_CREATED" : "DF_TEAMS_CARD_REQUEST_FAILED";
					
			UserConfirmationPopup.Confirmation confirmation =
				new UserConfirmationPopup.Confirmation ();
			confirmation.Title = LocalizationManager.Instance.GetText ("DF_COMMON_ATTENTION", false);
			confirmation.Message = LocalizationManager.Instance.GetText (content, false);
			confirmation.ButtonTwoName = LocalizationManager.Instance.GetText ("DF_COMMON_OK", false);
			// Only on success does the OK button also pop this request popup.
			if (success)
			{
				confirmation.ButtonTwoClickAction = Pop;
			}
			confirmation.DisableCloseButton = true;
			confirmation.SoundOpen = "Play_TEAMS_POPUP";
			confirmation.SoundButton2 = "Play_TEAMS_POPUP_OK";
			UIUtils.SwitchUserConfirmationPopup (confirmation);
		}
			
		/// <summary>
		/// Load job bound to one slot. It passes the slot's scene name to the base loader and, on
		/// load, builds the card UI and hands it to that slot.
		/// </summary>
		public class CardLoadOperation : AsynchronousCardLoadOperation
		{
			public CardRequestSlot slot;
			public CardLoadOperation(Card card, CardRequestSlot slot)
				: base(card, slot.gameObject.scene.name)
			{
				this.slot = slot;
			}

			public override void OnLoad()
			{
				var cardUi = InstantiateCardUI();
				slot.InitCard(cardUi);
			}
		}
	}
}
