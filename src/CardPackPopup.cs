/*
 * Runs a popup that opens a card pack. OnActivate checks the pack, picks a color offset,
 * subscribes to Messenger events, starts the pack animation and creates one flip card per item.
 * Each frame, Update turns the pack controller's drag distance into god-ray mask offsets and sound
 * RTPC values. Card and background clicks advance to the next card, or hide all cards once enough
 * have been flipped. When enough cards have left the screen, Close removes the listeners, pops the
 * popup, re-enables inventory updates and runs the optional close callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
    public class CardPackPopup : Popup
    {
        /// <summary>
        /// Seconds of unscaled time after an epic-or-higher flip during which OnClickBackgroud
        /// ignores clicks, so the reveal is not skipped.
        /// </summary>
        public const float PauseAfterRareCardFlipped = 1.7f;

        public PackOpeningController packController;

        public SwipeElement cardItemPrefab;

        public CardFlipController zoomedCard { get; set; }
        
        /// <summary>
        /// Arguments for OnActivate; product must hold at least one item or the popup pops straight
        /// away.
        /// </summary>
        public class InitData
        {
            public Vector3 initialPosition = Vector3.zero;
            public ItemList product = null;
            public string source = null;
            public Action OnCardPackPopupCloseAction = null;
            /// <summary>
            /// Sent to event tracking as a string, so the default is logged as "-1".
            /// </summary>
            public int cardPackCategoryID = -1;
            /// <summary>
            /// Used only when the product's own override tier is ColorNone.
            /// </summary>
            public StoreConstants.ProductTierOverride packColor = StoreConstants.ProductTierOverride.ColorNone;
        }

        /// <summary>
        /// Taken from product.TotalItemsAmount; both cardsHidden and shownItems are compared
        /// against it.
        /// </summary>
        private int totalItemsToShow = 0;
        private int cardsHidden = 0;
        private int shownItems = 0;
        
        private GodRaysMask godRaysMask;
        private Action OnCardPackPopupCloseAction = null;
        
        private float previousSoundValue;
        
        /// <summary>
        /// Compared against 3 in OnCardClicked; set back to 0 by Update after 0.6 s without a click
        /// and by each flip.
        /// </summary>
        private int cardClickCount = 0;
        private float lastClickTime = 0f;
        /// <summary>
        /// Starts at 0, so the rare-card pause only blocks clicks during the first 1.7 s of
        /// unscaled time until a rare card is flipped.
        /// </summary>
        private float lastRareFlipped = 0f;
        
        /// <summary>
        /// data must be non-null, since it is dereferenced; a null product or an empty item list
        /// logs an error and returns false.
        /// </summary>
        public static bool IsValidCardPack(InitData data)
        {
            bool result = data.product != null && data.product.getItems().Count() > 0;
            if (!result)
            {
                Debug.LogError("Empty card pack received!");
            }
            return result;
        }
        
        /// <summary>
        /// With null data, setup is skipped but the entry sounds still play; an invalid pack pops
        /// before any listener is added.
        /// </summary>
        public override void OnActivate(object data)
        {
            var settings = (InitData)data;
            
            if (settings != null)
            {

                if (!IsValidCardPack(settings))
                {
                    Pop();
                    return;
                }

                // Paired with FinishCardPackOpening in the Pop override.
                CardPackRecovery.StartCardPackOpening(settings.product);
                shownItems = 0;
                int packOffset = 0;
                // Precedence: product override tier, then settings.packColor, then 0; the chosen
                // enum value is cast to int as the animation offset.
                StoreConstants.ProductTierOverride overrideTier = settings.product.GetOverrideTier();
                if (overrideTier == StoreConstants.ProductTierOverride.ColorNone)
                {
                    if (settings.packColor != StoreConstants.ProductTierOverride.ColorNone)
                    {
                        packOffset = (int)settings.packColor;    
                    }
                    else
                    {
                        packOffset = 0;
                    }
                }
                else
                {
                    packOffset = (int)overrideTier;
                }
                
                // These listeners stay registered until Close removes them; Pop alone does not
                // remove them.
                Messenger<bool, CardFlipController>.AddListener("CardRevealed", OnCardClicked);
                Messenger<CardFlipController, CardUI, int>.AddListener("CardFlipped", OnCardFlipped);
                Messenger.AddListener("OnCardRemovedFromScreen", OnCardRemovedFromScreen);
                Messenger.AddListener("OnCardPackReadyToOpen", OnCardPackReadyToOpen);
                Messenger.AddListener("OnCardPackOpen", OnCardPackOpen);
                Messenger.AddListener("CardPackOpenAnimationComplete", OnCardPackOpenAnimationComplete);
                
                packController.StartAnimation(settings.initialPosition, packOffset);
                GenerateContent(settings.product);

                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogPlayerCardPackOpenedEvent(settings.source, "" + settings.cardPackCategoryID);
                
                // Stored here and invoked at the end of Close.
                OnCardPackPopupCloseAction = settings.OnCardPackPopupCloseAction;
            }
            
            PlaySounds();
        }

        public override void Update()
        {
            base.Update();
            
            // Unscaled time, so a paused or slowed time scale does not delay the reset.
            if ((lastClickTime + 0.6f) < Time.unscaledTime)
            {
                cardClickCount = 0;
            }

            UpdateCardPackOpenInput();
        }

        /// <summary>
        /// Creates one prefab per item under realCardsParent, registers its flip controller in
        /// packController.realCards, moves it to the popup's layer and calls Start on it directly;
        /// ItemPile items also trigger a fake inventory broadcast.
        /// </summary>
        private void GenerateContent(ItemList product)
        {
            totalItemsToShow = product.TotalItemsAmount;
            int i = 0;
            
            foreach (var item in product.getItems())
            {
                var card = GameObject.Instantiate(cardItemPrefab);
                card.transform.SetParent(packController.realCardsParent, false);
                SwipeElement swipeElement = card;
                CardFlipController cardFlip = swipeElement.GetComponentInChildren<CardFlipController>();
                // i is the card's index within the pack.
                cardFlip.SetupContent(item, i);
                
                packController.realCards.Add(cardFlip);

                card.gameObject.MoveToLayer(base.gameObject.layer);
                swipeElement.Start();
                i++;

                if (item is ItemPile)
                {
                    ItemPile itemPile = (ItemPile) item;
                    Messenger<ItemPile>.Broadcast("FakeInventoryUpdateItems", itemPile);
                }
            }
        }

        public void OnClose(UnityEngine.EventSystems.BaseEventData baseEvent)
        {
            Close();
        }

        /// <summary>
        /// Order: unsubscribe, Pop (which ends the recovery state), then the inventory and top menu
        /// broadcasts, then the caller's callback.
        /// </summary>
        [ContextMenu("Close")]
        public void Close()
        {
            Messenger<bool, CardFlipController>.RemoveListener("CardRevealed", OnCardClicked);
            Messenger<CardFlipController, CardUI, int>.RemoveListener("CardFlipped", OnCardFlipped);
            Messenger.RemoveListener("OnCardRemovedFromScreen", OnCardRemovedFromScreen);
            Messenger.RemoveListener("OnCardPackReadyToOpen", OnCardPackReadyToOpen);
            Messenger.RemoveListener("OnCardPackOpen", OnCardPackOpen);
            Messenger.RemoveListener("CardPackOpenAnimationComplete", OnCardPackOpenAnimationComplete);
            Pop();

            // Inventory update
            Messenger<bool>.Broadcast("SetInventoryAmountUpdatesAllowed", true);
            Messenger.Broadcast("RefreshTopMenu");

            if (OnCardPackPopupCloseAction != null)
            {
                OnCardPackPopupCloseAction();
            }
        }

        /// <summary>
        /// Ends the recovery tracking started in OnActivate and plays the exit sound, even when the
        /// pack was invalid.
        /// </summary>
        public override void Pop(object param)
        {
            CardPackRecovery.FinishCardPackOpening();
            DragonFireSound.PostEvent("Play_CPO_EXIT");
            base.Pop(param);
        }
        
        private void OnCardRemovedFromScreen()
        {
            cardsHidden++;
            // With totalItemsToShow of 5, the fifth removal resets the pack speed and closes the
            // popup.
            if (cardsHidden >= totalItemsToShow)
            {
				packController.ResetSpeed();
                Close();
            }
        }

        private void OnCardFlipped(CardFlipController flipController, CardUI cardUI, int rarity)
        {
            cardClickCount = 0;
            shownItems++;
            
            // Rarity at or above EPIC timestamps the flip to start the PauseAfterRareCardFlipped
            // window.
            if (rarity >= (int)CardCategory.EPIC)
            {
                lastRareFlipped = Time.unscaledTime;
            }
        }
        
        private void OnCardClicked(bool flipped, CardFlipController cardClicked)
        {
            lastClickTime = Time.unscaledTime;

            // Hide-all is requested only when cardClickCount has reached 3; otherwise a click
            // either advances or does nothing.
            OnClickBackgroud(cardClickCount >= 3);
        }
        
        private void OnCardPackReadyToOpen()
        {
            GameObject godRaysFX = ShowParticleEffect("CardPackGodRaysFXUI", packController.bagBoneTransform);
            // With VFX disabled by the cheat and no effect returned, the ray setup is skipped and
            // godRaysMask stays null, which turns off the per-frame ray and sound updates.
            if (CheatSceneHandler.IsVFXDisabled() && godRaysFX == null)
            {
                return;
            }

            godRaysMask = godRaysFX.GetComponent<GodRaysMask>();

            // adjust mask offset to fit card pack bounds
            godRaysMask.SetMaskOffset(new Vector2(-0.9f, godRaysMask.GetMaskOffset().y));

            // offset box transform position from the overall center to the center top, so it can be better positioned
            Bounds packBounds = MeshUtils.GetMeshBounds(packController.skeletonAnimation.gameObject);
            // Moves the effect from the pack's center toward its top: a pack 400 units high raises
            // it by 400/2 - 95 = 105.
            godRaysFX.transform.localPosition += new Vector3(0, packBounds.size.y / 2 - 95, 0);

            // places horizontal edge of the magic particles with the bounds
            godRaysMask.magicParticles.transform.localPosition = new Vector3(packBounds.min.x,
                godRaysMask.magicParticles.transform.localPosition.y,
                godRaysMask.magicParticles.transform.localPosition.z);
            
            // centers the light sptrites according to the flares amount
            var flareWidth = packBounds.size.x / godRaysMask.flares.Length;
            // Flares share the pack width evenly, each centered in its slot: min.x -150, width 300
            // and 3 flares give width 100 and x at -100, 0, 100; each flare's z also moves by 33.
            var flareOffset = packBounds.min.x + flareWidth / 2;
            for (int i = 0; i < godRaysMask.flares.Length; i++)
            {
                godRaysMask.flares[i].localPosition = new Vector3(flareOffset, godRaysMask.flares[i].localPosition.y,
                    godRaysMask.flares[i].localPosition.z + 33);
                
                flareOffset += flareWidth;
            }
        }

        private void UpdateCardPackOpenInput()
        {
            if (godRaysMask != null)
            {
                // Drag distance 0..packWidth maps to mask x offset -0.9..0.1; -0.9 matches the
                // offset set in OnCardPackReadyToOpen, so the rays do not jump.
                float rayOffset = Utilities.ReMapValueInRange(packController.distance, 0, packController.packWidth, -0.9f, 0.1f);
                godRaysMask.SetMaskOffset(new Vector2(rayOffset, godRaysMask.GetMaskOffset().y));

                float magicOffset = Utilities.ReMapValueInRange(packController.distance, 0, packController.packWidth, 0, 1.55f);
                godRaysMask.UpdateMagicParticle(magicOffset);

                if (packController.state == PackOpeningController.State.Open)
                {
                    float process = Utilities.ReMapValueInRange(packController.distance, 0, packController.packWidth, 0, 100);
                    // previousSoundValue trails process, so the gap measures drag speed: previous
                    // 40 and process 50 give 42.5, a gap of 7.5, clamped to 1, so speed 100; a
                    // steady process gives a falling speed.
                    previousSoundValue = Mathf.Lerp(previousSoundValue, process, 0.25f);
                    float speed = Mathf.Clamp01(process - previousSoundValue);
                    speed *= 100;
                    DragonFireSound.SetRTCP("CPO_Process", process);
                    DragonFireSound.SetRTCP("CPO_Speed", speed);
                }
                else
                {
                    // Outside the Open state both RTPCs are held at 0.
                    DragonFireSound.SetRTCP("CPO_Process", 0);
                    DragonFireSound.SetRTCP("CPO_Speed", 0);
                }
            }
        }
        
        /// <summary>
        /// Lengthens the magic particle lifetime to 6, then starts shrinking the rays after 1.5 s.
        /// </summary>
        private void OnCardPackOpen()
        {
            ChangeLifeTimeOfMagicParticles(6);
            StartCoroutine(ScaleDownRays(1.5f));
        }

        /// <summary>
        /// After the delay, raises the mask y offset from 0 toward 0.5 over about one second of
        /// scaled time; godRaysMask is checked each frame because it may be null.
        /// </summary>
        private IEnumerator ScaleDownRays(float delay)
        {
            yield return new WaitForSeconds(delay);
            float offset = 0;
            float timer = 0f;

            while (timer <= 1)
            {
                offset = (0.5f * timer);
                if (godRaysMask != null)
                {
                    godRaysMask.SetMaskOffset(new Vector2(godRaysMask.GetMaskOffset().x, offset));
                }
                timer += Time.deltaTime;
                yield return null;
            }
        }

        private void ChangeLifeTimeOfMagicParticles(float lifeTime)
        {
            if (godRaysMask != null)
            {
                ParticleSystem magicParticles = godRaysMask.magicParticles.GetComponent<ParticleSystem>();
                
                if (magicParticles != null)
                {
                    // Changing startLifetime affects only particles emitted afterwards.
                    magicParticles.startLifetime = lifeTime;
                }
            }
        }

        private void OnCardPackOpenAnimationComplete()
        {
            // Adds a glow to each card once the opening animation has finished.
            for (int i = 0; i < packController.realCards.Count; i++)
            {
                packController.realCards[i].AddGlow();
            }
        }

        /// <summary>
        /// Public entry used by ClickBackground; background clicks may always hide all cards.
        /// </summary>
        public void OnClickBackgroud()
        {
            OnClickBackgroud(true);
        }
        
        private void OnClickBackgroud(bool hideAllCards)
        {
            // Ignored until 1.7 s of unscaled time after the last rare flip; then, with cards
            // still unflipped, moves to the next one, and once all are flipped, collects all when
            // hideAllCards is set.
            if (PauseAfterRareCardFlipped + lastRareFlipped < Time.unscaledTime)
            {
                if (shownItems >= totalItemsToShow)
                {
                    if (hideAllCards)
                    {
                        DragonFireSound.PostEvent("Play_CPO_CARDS_COLLECT_ALL", base.gameObject);
                        packController.Hide(true);
                    }
                }
                else
                {
                    packController.Next();
                }    
            }
        }
        
        public override void OnFocus(bool focus)
        {
            base.OnFocus(focus);
            
            if (focus)
            {
                // On regaining focus, puts each card's SwipeElement back on the popup's layer.
                foreach (var cardFlipController in packController.realCards)
                {
                    var swipeElement = cardFlipController.GetComponentInParent<SwipeElement>();
                    swipeElement.gameObject.MoveToLayer(gameObject.layer);
                }
            }
        }

		/// <summary>
		/// Pushes the popup with a null product, so OnActivate logs an error and pops it again.
		/// </summary>
		[ContextMenu("Display")]
		public void DisplayMe()
		{
            InitData data = new InitData();
            data.initialPosition = Vector3.zero;
            data.product = null;

			MenuManager.instance.GetTopmostState().PushChild(this, data);	
		}

        [ContextMenu("StartAnimation")]
        public void Animate()
        {
            InitData data = new InitData();
            data.initialPosition = Vector3.zero;
            data.product = null;

            OnActivate(data);
        }

        /// <summary>
        /// Left empty, so the back key does not close the popup.
        /// </summary>
        public override void OnBackKeyPressed()
        {
        }

        private void PlaySounds()
        {
            DragonFireSound.PostEvent("Play_CPO_ENTER", base.gameObject);

            DragonFireSound.PostEvent("Play_CPO_PACK_TRANSITION_FROM_LOCKER", base.gameObject);
            DragonFireSound.PostEvent("Play_CPO_PACK_OPENING", packController.gameObject);
            // Starts the process RTPC at 0 before any drag input.
            DragonFireSound.SetRTCP("CPO_Process", 0);
        }

    }

    /// <summary>
    /// Scales swipe particles by rarity: the base scale is multiplied by rarityScale evaluated at
    /// the integer rarity, so a curve value of 2 at rarity 3 doubles the size.
    /// </summary>
    public class CardPackScaleParticles : SwipeScaleParticles
    {
        public AnimationCurve rarityScale;

        public int rarity = 0;
        
        protected override float EvaluateScaleMap(float position)
        {
            return base.EvaluateScaleMap(position) * rarityScale.Evaluate(rarity);
        }
    }

    /// <summary>
    /// Sends background clicks to the popup's public OnClickBackgroud; cardPackPopup must be
    /// assigned.
    /// </summary>
    public class ClickBackground : TouchEventsBehaviour
    {
        public CardPackPopup cardPackPopup;
        
        public override void OnClicked()
        {
            cardPackPopup.OnClickBackgroud();
        }
    }
}
