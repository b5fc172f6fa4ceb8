/*
 * Drives one card in a pack-opening popup, from building its content to the flip reveal and the
 * close-up zoom. SetupContent builds either a card prefab or an item prefab under content. A tap
 * asks the swipe controller to center the card, and Update reveals it once its parent's x position
 * is near zero. Reveal fires the Animator flip, sound and a "CardFlipped" broadcast, then starts a
 * coroutine for the level-bar or owned-count animation. Zoom toggles a close-up and keeps position
 * and sibling index so OnCompleteRestore can put them back. Pointer and drag events are passed up
 * the parent hierarchy so the swipe list still scrolls, and a click counts only if no drag came
 * after pointer down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class CardFlipController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler, IPointerClickHandler
	{
		/// <summary>
		/// Filled with the card theme to name the light-ray material that both AddGlow and
		/// ShowCardRevealEffect swap in.
		/// </summary>
		private const string LightMaterial = "LightRay{0}_01_PM";

		public GameObject background;
		public RectTransform content;
		public DragonFireText rarityText;
		public DragonFireText ownedAmountText;

		/// <summary>
		/// Set by Reveal; once true, OnClicked broadcasts "CardRevealed" instead of selecting
		/// again.
		/// </summary>
		public bool flipped { get; private set; }
		/// <summary>
		/// selecting is set by Select and selected by Update once the card is centered, so the
		/// centering reveal runs only once.
		/// </summary>
		public bool selecting { get; private set; }
		public bool selected { get; private set; }
		public bool revealed { get; private set; }

		private Animator animator;
		private bool glow;
		private bool zoomed;
		/// <summary>
		/// Captured by Zoom before the card is moved to the last sibling, and used to send it back
		/// when the close-up ends.
		/// </summary>
		private Vector3 restorePos;
		private int previousChildIndex;
		/// <summary>
		/// Blocks Zoom from running again until OnCompleteCloseUp or OnCompleteRestore clears it.
		/// </summary>
		private bool animating;
		private GameObject cardGO;
		private Card card;

		private object itemProduct;
		/// <summary>
		/// Set on pointer down and cleared by any drag event, so OnPointerClick ignores a press
		/// that turned into a swipe.
		/// </summary>
		private bool onPointerDown;
		/// <summary>
		/// Defaults to 1 and is replaced by the CardPile amount; ShowCardRevealEffect passes it to
		/// AddCardCopies.
		/// </summary>
		private int cardCopies = 1;
		private CardUI _cachedCardUI;
		private CardItemUI _cachedCardItemUI;
		private CardPackPopup _cardPackPopup;
		private SwipeElement _swipeElement;

	    public AnimationCurve epicGlowCurve;

	    public AnimationCurve legendaryGlowCurve;

        /// <summary>
        /// Looked up lazily under cardGO, so SetupContent must run first; for item prefabs the
        /// lookup finds nothing and is repeated on every access.
        /// </summary>
        private CardUI cachedCardUI
		{
			get
			{
				if (_cachedCardUI == null)
				{
					_cachedCardUI = cardGO.GetComponentInChildren<CardUI>();
				}

				return _cachedCardUI;
			}
		}

		private CardItemUI cachedCardItemUI
		{
			get
			{
				if (_cachedCardItemUI == null)
				{
					_cachedCardItemUI = cardGO.GetComponentInChildren<CardItemUI>();
				}

				return _cachedCardItemUI;
			}
		}

		private CardPackPopup cardPackPopup
		{
			get { return _cardPackPopup ?? (_cardPackPopup = GetComponentInParent<CardPackPopup>()); }
		}

		private SwipeElement swipeElement
		{
			get { return _swipeElement ?? (_swipeElement = GetComponentInParent<SwipeElement>()); }
		}

		private SwipeController swipeController
		{
			get { return swipeElement.swipeController; }
		}

		/// <summary>
		/// The card starts hidden; TurnOn activates it and its children later.
		/// </summary>
		private void Start()
		{
			animator = GetComponent<Animator>();
			gameObject.SetActive(false);

			_cardPackPopup = GetComponentInParent<CardPackPopup>();
		}

		/// <summary>
		/// A CardPile resolves the player's own Card, or builds a new one and logs an error, and
		/// shows its rarity. Any other product gets an item prefab, and an ItemPile also shows how
		/// many the player owns.
		/// </summary>
		public void SetupContent(object itemProduct, int i)
		{
			this.itemProduct = itemProduct;

			if (itemProduct is ItemList.CardPile)
			{
				var cardProduct = (ItemList.CardPile) itemProduct;
				var cardConfig = CardConfigs.GetCardById(cardProduct.cardId);
				this.card = ClientMetaGame.MetaPlayer.FindCard(cardConfig.Id);
				this.cardCopies = cardProduct.amount;
				if (card == null)
				{
					card = new Card(cardConfig);
					Debug.LogError("Trying to give a card not present in the card list " + cardConfig.Id);
				}
				cardGO = CardPopupUtility.CreateCardPrefab(card, content.GetComponent<RectTransform>(), true, false);
				var cardUI = cardGO.GetComponent<CardUI>();
				// The amount badge is hidden only for a card at star level 0 with a duplicate
				// count of exactly 1.
				if (card.starLevel != 0 || card.duplicateCount != 1)
				{
					cardUI.SetAmount(cardProduct.amount);
				}
				ownedAmountText.gameObject.SetActive(false);
				rarityText.Text = CardItemUtil.GetRarityNameText(card.config.rarityName);
				rarityText.Color = ThemeUtil.rarityColor(card.config.rarityLevel);
			}
			else
			{
				if (itemProduct is ItemPile)
				{
					ItemPile itemPile = (ItemPile)itemProduct;
					ownedAmountText.gameObject.SetActive(true);
					// The localized format takes the current inventory amount, followed by the
					// item's glyph.
					ownedAmountText.Text = string.Format(LocalizationManager.Instance.GetText("DF_SHOP_POPUP_OWNED"), ClientMetaGame.MetaPlayer.inventory.GetItemAmount(itemPile.id)) + " " + Utilities.GetItemUnicode(itemPile.id);
				}
				rarityText.Text = string.Empty;
				cardGO = CardPopupUtility.CreateCardItemPrefab(itemProduct, content, true);
				cardGO.transform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Cards of rarity level 2 or 3 get a burst effect at the background with a rarity-specific
		/// scale curve and theme light-ray materials, plus the glow loop sound. Setting glow turns
		/// on the volume RTPC in Update. Non-card products instead get a "RevealCardGlow" prefab
		/// placed inside the card's Front.
		/// </summary>
		public void AddGlow()
		{
			if (card != null)
			{
				var config = card.config;
				if (config.rarityLevel == 2 || config.rarityLevel == 3)
				{
					var theme = config.theme;
					var lightRayMaterialName = string.Format(LightMaterial, theme);
					var lightRayMaterial = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Material>(lightRayMaterialName);
					var burstEffect = cardPackPopup.ShowParticleEffect("CardLightBurstFXUI", background.transform);

				    if (config.rarityLevel == 2)
				    {
				        burstEffect.GetComponent<SwipeScaleParticles>().scaleMap = epicGlowCurve;
				    }

				    if (config.rarityLevel == 3)
				    {
				        burstEffect.GetComponent<SwipeScaleParticles>().scaleMap = legendaryGlowCurve;
                    }

                    if (!CheatSceneHandler.IsVFXDisabled() || burstEffect != null)
                    {
                        foreach (var particleSystem in burstEffect.GetComponentsInChildren<ParticleSystem>())
                        {
                            var renderer = particleSystem.GetComponent<ParticleSystemRenderer>();
                            // Only particle systems whose material name contains "LightRay" get
                            // the theme material; the others keep their own.
                            if (renderer.material.name.Contains("LightRay"))
                            {
                                renderer.material = lightRayMaterial;
                            }
                        }

                        //Move particle effect forward, because otherwise it clips through the card when rotating.
                        var localPos = burstEffect.transform.localPosition;
                        localPos.z += 0.2f;
                        burstEffect.transform.localPosition = localPos;
                    }

                    glow = true;
					DragonFireSound.PlaySoundEvent(this, "Play_CPO_CARDS_GLOWLOOP");
				}
			}
			else
			{
				var assetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig("RevealCardGlow");
				var glowPrefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(assetConfig.Bundle, assetConfig.Name);
			    
                var glowGameObject = Instantiate<GameObject>(glowPrefab);
				if (glowGameObject != null)
				{
					var front = cardGO.transform.FindChild("Front");
					glowGameObject.transform.SetParent(front, false);
					// Index 0 renders first among the Front's children, so the glow sits behind
					// the card face at 110% scale.
					glowGameObject.transform.SetSiblingIndex(0);
					glowGameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
				}
			}
		}

		private void AddSparklesEffect()
		{
			if (cardPackPopup != null)
			{
				cardPackPopup.ShowParticleEffect("CardNormalSparklesFXUI", transform);
			}
		}

		public void Reset()
		{
			animator.SetTrigger("Reset");
		}

		public void TurnOn()
		{
			gameObject.SetActive(true);
			foreach (Transform child in transform)
			{
				child.gameObject.SetActive(true);
			}
		}

		public void OnClicked()
		{
			if (flipped)
			{
				Messenger<bool, CardFlipController>.Broadcast("CardRevealed", flipped, this);
			}
			else
			{
				Select();
			}

		}

		public void Select()
		{
			if (!selecting && !flipped)
			{
				selecting = true;
			}

			// This runs even when the card is already selecting or flipped, so a tap always
			// re-centers it.
			swipeController.SelectItem(swipeElement);
		}

	    public float glowRTPCZeroDistance = 400;

		public void Update()
		{
			if (!selected && selecting)
			{
				// The bounds are exclusive: a parent x of 9.9 reveals the card, 10 does not.
				if (-10 < transform.parent.localPosition.x && transform.parent.localPosition.x < 10)
				{
					Reveal();
					selected = true;
					Messenger.Broadcast("CardCentered");
				}
			}
			
			if (glow && !flipped)
			{
				// The glow volume follows how far the parent's scale is from 1, mapped between the
				// zoom curve at 0 and at glowRTPCZeroDistance. With curve(0)=0.2, curve(400)=0 and
				// parent scale 1.1, the offset is 0.1 and the RTPC is 100*0.1/0.2 = 50.
				float maxAtDist = swipeController.zoomCurve.Evaluate(0);
				float minAtDist = swipeController.zoomCurve.Evaluate(glowRTPCZeroDistance);
				
				float offset = transform.parent.localScale.x - 1;

				float offsetValue = 100 * Mathf.Clamp01((Mathf.Abs(offset) - minAtDist) / (maxAtDist - minAtDist));
                
				DragonFireSound.SetRTCP("CPO_GlowVolume", offsetValue, gameObject);
			}
		}

		/// <summary>
		/// Nothing happens until content has a child. Items keep rarityLevel 0. flipped is set only
		/// after the "CardFlipped" broadcast, so listeners still read false during it.
		/// </summary>
		public void Reveal()
		{
			if (!flipped)
			{
				swipeController.SelectItem(swipeElement);

				if (content.transform.childCount > 0)
				{
					var cardUI = cachedCardUI;
					Flip();
					int rarityLevel = 0;
					if (cardUI != null)
					{
						rarityLevel = cardUI.Card.config.rarityLevel;
					    if (rarityLevel > 0)
					    {
					        // A card with a rarity above 0 puts the time scale back to normal
					        // speed.
					        Time.timeScale = 1;
					    }
					}
					Messenger<CardFlipController, CardUI, int>.Broadcast("CardFlipped", this, cardUI, rarityLevel);
					DragonFireSound.SetSwitch("Rarity", SoundEvents.CardPackRarities[rarityLevel], gameObject);
					DragonFireSound.PostEvent("Play_CPO_CARDS_REVEAL", gameObject);
					AddSparklesEffect();
					flipped = true;
					if (glow)
					{
						DragonFireSound.PlaySoundEvent(this, "Stop_CPO_CARDS_GLOWLOOP");
					}
					// The delay separates the flip from the reveal particle effects.
					StartCoroutine(ShowCardRevealEffect(0.25f));
				}
			}
		}

		public void Revealed()
		{
			revealed = true;
		}

		/// <summary>
		/// The first call enters the close-up at once: the card is drawn on top, registered as the
		/// popup's zoomedCard and given a high-resolution image. The second call tweens it back to
		/// restorePos, and animating stays true until OnCompleteRestore runs.
		/// </summary>
		public void Zoom()
		{
			if (animating)
			{
				return;
			}

			animating = true;

			if (!zoomed)
			{
				restorePos = transform.position;
				previousChildIndex = transform.GetSiblingIndex();

			    animator.enabled = false;
				//Animation copies all values of the first animation pose it encounters after closeup.
				//To avoid it setting the card back to the pack position we kill it.

                transform.SetAsLastSibling();

                cardPackPopup.zoomedCard = this;
				LoadHighResImage();

				DragonFireSound.PostEvent("Play_CPO_CARD_INSPECT", gameObject);
				OnCompleteCloseUp();
			}
			else
			{
				CardPopupUtility.AnimateCardTo(gameObject, restorePos, 1.0f, 0.5f, OnCompleteRestore, Space.World);
				UnloadLowResImage();
				DragonFireSound.PostEvent("Play_CPO_CARD_INSPECT_RETURN", gameObject);
			}
		}

		/// <summary>
		/// For a card, the level bar updates and the copies animation starts at once; the theme
		/// reveal effects come after the delay, and the coroutine then waits for the copies
		/// animation to end. For an ItemPile, the owned text counts up instead.
		/// </summary>
		private IEnumerator ShowCardRevealEffect(float delay)
		{
			if (card != null)
			{
				cachedCardUI.levelBar.UpdateLevelBar();
				cachedCardUI.levelBarVisible = true;
				var copiesCoroutine = StartCoroutine(cachedCardUI.levelBar.AddCardCopies(cardCopies));
				
				yield return new WaitForSeconds(delay);
				var config = card.config;
				var theme = config.theme;
				var VFXname = "CardReveal" + theme + "FXUI";
				cardPackPopup.ShowParticleEffect(VFXname, transform);
				var lightRayMaterialName = string.Format(LightMaterial, theme);
				var lightRayMaterial = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Material>(lightRayMaterialName);
				var vfx = cardPackPopup.ShowParticleEffect("CardReveal_LightBurstSecFXUI", transform);

                if (!CheatSceneHandler.IsVFXDisabled() || vfx != null) {
		            foreach (var particleSystem in vfx.GetComponentsInChildren<ParticleSystem>())
		            {
		                var renderer = particleSystem.GetComponent<ParticleSystemRenderer>();
		                if (renderer.material.name.Contains("LightRay"))
		                {
		                    renderer.material = lightRayMaterial;
		                }
		            }
		        }

				yield return copiesCoroutine;
			}
			else if (itemProduct is ItemPile)
			{
				var itemPile = (ItemPile) itemProduct;
                int to = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(itemPile.id);
                // The inventory already holds the granted items, so the count starts below them:
                // with 15 owned and a pile of 5, it animates 10 to 15 over 1.2 seconds.
                int from = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(itemPile.id) - itemPile.amount;

				var ownedStr = LocalizationManager.Instance.GetText("DF_SHOP_POPUP_OWNED");

				Func<int, int, float, string> interpolationFunction = delegate (int f, int t, float prog)
				{
					// At progress 0.4 from 10 to 15 the lerp gives 12, which is formatted into the
					// owned text.
					var c = Mathf.Lerp(f, t, prog);
					var d = Mathf.RoundToInt(c);
					return String.Format(ownedStr, d) + " " + Utilities.GetItemUnicode(itemPile.id);
				};

				Messenger<ItemPile>.Broadcast("AnimateInventoryItems", itemPile);
				StartCoroutine(SingletonScriptableObject<NumericTextAnimatorData>.Instance.Animate(ownedAmountText, from, to, 1.2f, "", interpolationFunction));
			}
		}

		/// <summary>
		/// A card UI takes priority; the item UI is used only when no CardUI exists under cardGO.
		/// </summary>
		private void LoadHighResImage()
		{
			if (cachedCardUI != null)
			{
				cachedCardUI.LoadHighResolutionImage();
			}
			else if (cachedCardItemUI != null)
			{
				cachedCardItemUI.LoadHighResolutionImage();
			}
		}

		private void UnloadLowResImage()
		{
			if (cachedCardUI != null)
			{
				cachedCardUI.UnloadHighResolutionImage(true);
			}
			else if (cachedCardItemUI != null)
			{
				cachedCardItemUI.UnloadHighResolutionImage(true);
			}
		}

		private void OnCompleteCloseUp()
		{
			animating = false;
			zoomed = true;
		}

		private void OnCompleteRestore()
		{
			// Puts back the draw order that Zoom changed, then frees the popup's zoomedCard slot.
			transform.SetSiblingIndex(previousChildIndex);
			animating = false;

			zoomed = false;
			cardPackPopup.zoomedCard = null;
		}

		public void Flip()
		{
			animator.SetTrigger("Flip");
		}

		/// <summary>
		/// ExecuteHierarchy sends the event from the parent upward to the first handler, so the
		/// swipe container still scrolls when the drag starts on a card.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData)
		{
			onPointerDown = false;
			ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.beginDragHandler);
		}

		public void OnDrag(PointerEventData eventData)
		{
			onPointerDown = false;
			ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.dragHandler);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (onPointerDown)
			{
				OnClicked();
			}			
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.endDragHandler);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerUpHandler);
		}

		/// <summary>
		/// Marks a possible click before passing the press up, so the parent still receives it.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			onPointerDown = true;
			ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerDownHandler);
		}
	}
}
