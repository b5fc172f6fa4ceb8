/*
 * Hosts one card in a team request slot. InitCard reparents a CardUI into cardContainer, scales it
 * to fit, reveals the hidden slot and attaches a click handler. The handler broadcasts the card's
 * config Id as OnTeamRequestCardSelected. InitSticker instead builds a card item from a store
 * product's first item.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
	public class CardRequestSlot : MonoBehaviour
	{
		public RectTransform slot;
		public RectTransform cardContainer;
       
        private class ClickHandler : MonoBehaviour, IPointerClickHandler
		{
			public CardUI cardUI;
			
			public void OnPointerClick(PointerEventData eventData)
			{
				Messenger<int>.Broadcast("OnTeamRequestCardSelected", cardUI.Card.config.Id);
			}
		}

		public CardUI cardUI { get; protected set; }

		void Awake()
		{
			// The slot stays hidden until InitCard shows it, so an empty slot never takes clicks.
			slot.gameObject.SetActive(false);
		}
        
		public void InitSticker(StoreProduct product)
		{
           CardPopupUtility.CreateCardItemPrefab(product.items[0], cardContainer, false, StoreConstants.ProductTierOverride.ColorNone);
		}

		public void InitCard(CardUI cardUI)
		{
			this.cardUI = cardUI;

			cardUI.transform.SetParent(cardContainer, false);
			cardUI.levelBarVisible = true;

			RectTransform cardRectTransform = cardUI.transform as RectTransform;
			// The smaller of the width and height ratios is used so the card fits the container on
			// both axes; e.g. a 200x300 card in a 100x200 container gives min(0.5, 0.667) = 0.5.
			float scaleOffset = Mathf.Min(cardContainer.sizeDelta.x / cardRectTransform.sizeDelta.x, cardContainer.sizeDelta.y / cardRectTransform.sizeDelta.y);
			Vector3 temp = cardUI.transform.localScale;
			temp *= scaleOffset;
			cardUI.transform.localScale = temp;

            slot.gameObject.SetActive(true);

			ClickHandler clickHandler = slot.GetOrAddComponent<ClickHandler>();
			clickHandler.cardUI = cardUI;
		}
	}
}
