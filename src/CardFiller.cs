/*
 * Shades a card portrait according to how much mana the local player still lacks to play the card.
 * Start finds the card's drag component above this object, copies the card art into the mask
 * image, reads the mana cost and caches the battle menu's hand deck. Update then recomputes the
 * fill each frame from current mana and moves the edge image to the fill line.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// This component operates the floating
	/// card portraits.
	/// </summary>
    public class CardFiller : MonoBehaviour
    {
		public Image maskImage;
		public Image fillerImage;
		public Image fillerEdge;
		public IngameCardDrag model;
        private float manaCost;
		private RectTransform fillerRectTransform;
		private HandDeck handDeck;

		public float alpha = 0.6f;
		public float bottomBorder = 0.6f;
		public float topBorder = 0.15f;

		void Start()
		{
			// The search starts at the parent, so a drag component on this object itself is not
			// found.
			model = transform.parent.GetComponentInParent<IngameCardDrag>();
			var item = model != null ? model.GetComponent<CardUI>() : null;
			if (item != null)
			{
				maskImage.sprite = item.image.sprite;
			}

			if (model == null)
			{
				gameObject.SetActive(false);
				return;
			}
			if (model.metaCard != null && model.metaCard.config != null) {
				manaCost = model.metaCard.config.ManaCost;
			}
			else {
				// Disabling stops Update, but the object stays visible and manaCost stays 0.
				this.enabled = false;
			}

			handDeck = MenuManager.instance.GetLoadedMenuState<BattleMenuState>().handDeck;
		}

		void Update()
		{
			if (model != null) {
				if(model.metaCard != null && model.metaCard.config != null){
					var currentMana = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.Mana.CurrentMana;
					// Example: cost 4 and mana 1 give r = 0.75 and fill = 0.15 + 0.75 × 0.45 =
					// 0.4875; once mana reaches the cost, r ≤ 0 and fill stays 0.
					var r = 1 - currentMana / manaCost;
					var fill = 0f;

					if (r > 0) {
						fill = topBorder + r * (bottomBorder - topBorder);
					}

					// If either hand check fails, the card is fully covered whatever the mana.
					if(!(HandDeck.DoubleCharacterCheck(model.metaCard)) || !handDeck.DisabledCardsCheck(model.metaCard)){
						fill = 1;
					}
					

					fillerImage.fillAmount = fill;
					
					var imageColor = fillerImage.color;
					imageColor.a = alpha;
					fillerImage.color = imageColor;

					if (fill <= 0)
					{
						if (fillerEdge.enabled)
						{
							fillerEdge.enabled = false;
						}
					}
					else
					{
						if (!fillerEdge.enabled)
						{
							fillerEdge.enabled = true;
						}

						if (fillerRectTransform == null)
						{
							fillerRectTransform = fillerEdge.GetComponent<RectTransform>();
						}
						
						// The edge image follows the fill, so fill 0.4875 puts it at about -490.9.
						fillerRectTransform.anchoredPosition = new Vector2(fillerRectTransform.anchoredPosition.x, fill * (-1007));
					}
				}
				
			}
		}
	}
}
