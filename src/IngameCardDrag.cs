/*
 * Drives a hand card through drag, long-press inspection and release onto the battlefield. Static
 * gesture callbacks are broadcast to every card, and each handler acts only when the event names
 * this instance. While this card's GameObject is the hand's active card, Update eases its scale
 * and rotation, makes it follow the pointer, and projects the pointer onto the ground as
 * worldPointerPosition. Release either queues the card at that point through the hand or returns
 * it to the hand. Subclasses hook in through OnCardLeftHand, OnReEnterHand, UpdateVisuals and
 * ReleaseOnFieldHandler.
 */
using System;
using DG.Tweening;
using PrivoTro.DragonFire.PowerSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Needs a CanvasGroup on the same GameObject, because the leave-hand, re-enter and popup code
    /// fetch it to fade the card. It also needs hand, plus a CardGestures set through
    /// SetCardGestures, before pointer events arrive.
    /// </summary>
    public abstract class IngameCardDrag : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler
    {
        /// <summary>
        /// Fractions of the visible field width that a card may be placed in, measured from the
        /// local player's own edge. 1 means the whole width and 0.5 means the own half.
        /// </summary>
        public const float placementBorderFull = 1f;
        public const float placementBorderOwnField = 0.5f;
        private const float placementOffset = 0.5f;

        public HandDeck hand;
        public Card metaCard;
        /// <summary>
        /// SetCardConfig overwrites this only for OwnSide and Anywhere cast areas, so any other
        /// area keeps the inspector or default value.
        /// </summary>
        public float cardPlayRange = 0.4f;
        public bool draggable;

        /// <summary>
        /// Screen-space shift added to the mouse position before the ground ray is cast. It stays
        /// zero unless changed elsewhere in the class.
        /// </summary>
        private Vector3 cursorOffset = new Vector3(0, 0, 0);
        private GameObject card;
        private float becomeActiveTime;
        private bool hasCurrentlyLeftHand;
        private Vector3 origScale;
        private Vector3 posAtBeginDragTime;
        private Vector3 targetScale;
        private Quaternion rotAtBecomeActiveTime;
        private Vector2 pointerPosAtStartDragTime;
        protected Vector3 worldPointerPosition;
        private GameObject cardPopup;
        /// <summary>
        /// Whether the battle was already paused when the long press began, so UnpauseGamePlay
        /// resumes only a pause this card requested.
        /// </summary>
        private bool defaultStatePaused;
        private CardGestures gestures;

        #region Events
        /// <summary>
        /// The gesture callbacks are static and shared by all cards, so every enabled card receives
        /// every event and must unsubscribe in OnDisable to avoid handlers on disabled cards.
        /// </summary>
        private void OnEnable()
        {
            Gestures<IngameCardDrag>.DragStartCallbacks += DragStartHandler;
            Gestures<IngameCardDrag>.DragEndCallbacks += DragEndHandler;
            Gestures<IngameCardDrag>.LongPressStartCallbacks += LongPressStartHandler;
            Gestures<IngameCardDrag>.LongPressEndCallbacks += LongPressEndHandler;
            Gestures<IngameCardDrag>.LeaveHandCallbacks += CardLeaveHandHandler;
            Gestures<IngameCardDrag>.ReleaseOnFieldCallbacks += ReleaseOnFieldHandler;
            Gestures<IngameCardDrag>.ReEnterHandCallbacks += CardReEnterHandHandler;
            Messenger.AddListener("TutorialCutSceneDisplayed", OnTutorialCutSceneDisplayed);
        }

        private void OnDisable()
        {
            Gestures<IngameCardDrag>.DragStartCallbacks -= DragStartHandler;
            Gestures<IngameCardDrag>.DragEndCallbacks -= DragEndHandler;
            Gestures<IngameCardDrag>.LongPressStartCallbacks -= LongPressStartHandler;
            Gestures<IngameCardDrag>.LongPressEndCallbacks -= LongPressEndHandler;
            Gestures<IngameCardDrag>.LeaveHandCallbacks -= CardLeaveHandHandler;
            Gestures<IngameCardDrag>.ReleaseOnFieldCallbacks -= ReleaseOnFieldHandler;
            Gestures<IngameCardDrag>.ReEnterHandCallbacks -= CardReEnterHandHandler;
            Messenger.RemoveListener("TutorialCutSceneDisplayed", OnTutorialCutSceneDisplayed);
        }

        /// <summary>
        /// Captures the drag start state before the popup hides, so the card's Update follows the
        /// pointer from this frame on.
        /// </summary>
        private void DragStartHandler(IngameCardDrag card)
        {
            if (card == this)
            {
                MakeActiveCard();
                UnpauseGamePlay();
                if (cardPopup != null)
                    HideCardPopup();
            }
        }

        private void DragEndHandler(IngameCardDrag card)
        {
            if (card == this)
            {
                UnpauseGamePlay();
                if (cardPopup != null)
                    HideCardPopup();

                // Clearing the active card stops Update from moving this card and from projecting
                // the pointer.
                hand.activeCard = null;
            }
        }

        private void LongPressStartHandler(IngameCardDrag card)
        {
            if (card == this)
            {
                DisplayCardPopup();
                PauseGamePlay();
            }
        }

        private void LongPressEndHandler(IngameCardDrag card)
        {
            if (card == this)
            {
                HideCardPopup();
                UnpauseGamePlay();
            }
        }

        /// <summary>
        /// The base release checks only CanPlayCard. The spell and unit subclasses replace this
        /// with their own checks and do not require hand.canPlayCard here.
        /// </summary>
        protected virtual void ReleaseOnFieldHandler(IngameCardDrag card)
        {
            if (card == this && hand.canPlayCard)
            {
                if (CanPlayCard())
                {
                    DebugViewLog.Log("IngameCardDrag", new[] { "ReleaseOnFieldHandler", metaCard.config.Id.ToString() });
                    PlayCard();
                }
                else
                {
                    // Restores the card's alpha and the leave-hand flag without sound, so the card
                    // reappears in the hand.
                    OnReEnterHand(false);
                }
            }
        }

        private void CardReEnterHandHandler(IngameCardDrag card)
        {
            if (card == this && hand.canPlayCard)
            {
                OnReEnterHand(true);
                Messenger.Broadcast("OnCardReEnterHand");
            }
        }

        private void CardLeaveHandHandler(IngameCardDrag card)
        {
            if (card == this)
            {
                // Makes Update start calling UpdateVisuals, and stops DisposeOfPopup from fading
                // the card back in.
                hasCurrentlyLeftHand = true;

                // disable GUI while the user is holding the card off screen
                GetComponent<CanvasGroup>().alpha = 0f;
                OnCardLeftHand();
                Messenger.Broadcast("OnCardLeftHand");
            }
        }

        protected virtual void OnCardLeftHand()
        {
        }

        public virtual void OnDestroy()
        {
        }
        #endregion

        /// <summary>
        /// For example, an Anywhere card gets range 1, so it can be placed across the full visible
        /// width. An OwnSide card gets 0.5, so only its own half is allowed.
        /// </summary>
        public virtual void SetCardConfig(Card card)
        {
            metaCard = card;
            switch(metaCard.config.castArea)
            {
                case CardCastArea.OwnSide:
                    cardPlayRange = placementBorderOwnField;
                    break;
                case CardCastArea.Anywhere:
                    cardPlayRange = placementBorderFull;
                    break;
            }
        }

        public void SetCardGestures(CardGestures gestures)
        {
            this.gestures = gestures;
        }

        /// <summary>
        /// Undoes the SetActive(false) that PlayCard performs when it queues the card.
        /// </summary>
        public virtual void CancelPlayedCard()
        {
            gameObject.SetActive(true);
        }

        public virtual bool CanPlayQueuedCard()
        {
            return true;
        }

        protected virtual void OnReEnterHand(bool withSound, bool cardWasPlayed = false)
        {
            GetComponent<CanvasGroup>().alpha = 1f;
            hasCurrentlyLeftHand = false;
        }

        #region GUI
        /// <summary>
        /// Saves pointer, position, rotation and time as the starting point for Update's easing and
        /// pointer-follow. It sets the hand's active card to the GameObject cached in Start, so
        /// Start must have run first.
        /// </summary>
        protected virtual void MakeActiveCard()
        {
            pointerPosAtStartDragTime = GetPointerPos();
            posAtBeginDragTime = transform.localPosition;
            becomeActiveTime = Time.unscaledTime;
            hand.activeCard = card;
            // The target scale is relative to the scale captured in Start, not the current one, so
            // repeated drags do not compound the scaling.
            targetScale = origScale * hand.activeCardScale; 
            rotAtBecomeActiveTime = transform.localRotation;
        }
        #endregion

        #region EventSystemHandlers

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!enabled || !hand.canPlayCard)
                return;

            gestures.PointerUp(this);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!enabled || !hand.canPlayCard)
                return;

            if (gestures != null)
                gestures.PointerEnter(this);
        }

        /// <summary>
        /// Order matters. Clearing the active card and calling OnReEnterHand with cardWasPlayed
        /// true restores alpha while the subclasses keep their played-card state. The card is then
        /// hidden before the hand queues it at the chosen position.
        /// </summary>
        protected void PlayCard()
        {
            hand.activeCard = null;
            OnReEnterHand(false, true);

            gameObject.SetActive(false);
            if ( Debug.isDebugBuild || AutoBuilderVersion.EnableCheats )
            {
                // With the AUTOPLAY preference set, the spawn point is a random x and z inside the
                // visible battle area bounds at ground height, ignoring the pointer.
                if ( PlayerPrefs.GetInt( "AUTOPLAY" ) > 0 )
                { 
                    Bounds visibleBounds = SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds.GetVisibleBattleAreaBounds();
                    Vector3 min = visibleBounds.min;
                    Vector3 origin = new Vector3( UnityEngine.Random.Range( min.x, visibleBounds.max.x ),
                        0f, UnityEngine.Random.Range( visibleBounds.min.z, visibleBounds.max.z ) );
                    hand.OnCardPlayedQueue( card, origin );
                }
                else
                {
                    DebugViewLog.Log( "IngameCardDrag", new[] { "PlayCard", metaCard.config.Id.ToString() } );
                    var spawnPosition = worldPointerPosition;
                    // A gesture-provided override target, when snapping is on, replaces the
                    // projected pointer point with that object's position.
                    if ( CardGestures.overrideSpawnTarget != null && CardGestures.snapToOverrideSpawnPosition )
                    {
                        spawnPosition = CardGestures.overrideSpawnTarget.transform.position;
                    }
                    hand.OnCardPlayedQueue( card, spawnPosition );
                }
            }
            else
            {
                DebugViewLog.Log("IngameCardDrag", new[] {"PlayCard", metaCard.config.Id.ToString()} );
                var spawnPosition = worldPointerPosition;
                if (CardGestures.overrideSpawnTarget != null && CardGestures.snapToOverrideSpawnPosition)
                {
                    spawnPosition = CardGestures.overrideSpawnTarget.transform.position;
                }
                hand.OnCardPlayedQueue(card, spawnPosition);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!enabled || !hand.canPlayCard)
                return;

            gestures.PointerDown(this);
        }
        #endregion

        /// <summary>
        /// Caches the GameObject used as the active-card key and the resting scale. Drags before
        /// Start would compare against a null card.
        /// </summary>
        void Start()
        {
            card = gameObject;
            origScale = transform.localScale;
        }

        void Update()
        {
            // The hand holds a single active card, so at most one card per hand follows the
            // pointer at a time.
            if (hand.activeCard == card)
            {
                // update clickpoint to make this movable in X and Z directions
                float timeSince = Time.unscaledTime - becomeActiveTime;
                // The scale and rotation ease over 0.2 seconds of unscaled time, so they still
                // animate while the battle is paused. For example, 0.1 seconds after activation t
                // is 0.5 and the scale is halfway to the target.
                float t = Mathf.Clamp01(timeSince / .2f);
                transform.localScale = Vector3.Lerp(origScale, targetScale, t);
                transform.localRotation = Quaternion.Slerp(rotAtBecomeActiveTime, Quaternion.identity, t);

                if (Camera.main != null)
                    worldPointerPosition = GetPointerWorldPosition();

                if (hasCurrentlyLeftHand)
                    UpdateVisuals();

                // Workaround for the world x center not being correct when the battlefield are initialized in the wrong dimension
                var offsetFromInitialMouseClick = GetPointerPos() - pointerPosAtStartDragTime;
                var posOffset = new Vector3(offsetFromInitialMouseClick.x, offsetFromInitialMouseClick.y, 0);
                transform.localPosition = posAtBeginDragTime + posOffset;
            }

            // In debug or cheat builds with AUTOPLAY set, every card plays itself on any frame in
            // which it is playable, even without a drag.
            if ( Debug.isDebugBuild || AutoBuilderVersion.EnableCheats )
            {
                if ( PlayerPrefs.GetInt( "AUTOPLAY" ) > 0 )
                {
                    if ( CanPlayCard() )
                    {
                        PlayCard();
                    }
                }
            }
        }

        protected virtual void UpdateVisuals()
        {
        }

        /// <summary>
        /// A null gestures object counts as not cancelled, so playability then depends only on the
        /// hand.
        /// </summary>
        protected bool CanPlayCard()
        {
            return hand.canPlayCard && hand.CanPlayCard(metaCard, true) && (gestures == null || (gestures != null && !gestures.canceledInput));
        }


        private Vector2 GetPointerPos()
        {
            return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }

        /// <summary>
        /// Projects the pointer to the ground plane. It clamps the point in depth to the battle
        /// area and sideways to the allowed share of the visible width on the local player's side,
        /// insetting by the card radius plus placementOffset. On an invalid lava spot, it moves the
        /// point to the first nearby lava edge that lies within those bounds.
        /// </summary>
        protected Vector3 GetPointerWorldPosition()
        {
            BattleAreaBounds battleArea = SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition + cursorOffset);
            float cardSize = metaCard.config.GetCardPlacementRadius() + placementOffset; // size of card plus the extra amount between card and border of playable area.

            // Calculate where the mouse is projected into the battle area
            float distFactor = -ray.origin.y / ray.direction.y;
            Vector3 projectedPosition = ray.origin + distFactor * ray.direction;

            // Restrict our position inside the battle area borders
            projectedPosition.z = Mathf.Clamp(projectedPosition.z, battleArea.frontBound + cardSize, battleArea.backBound - cardSize);

            // Get the visible bounds at the position in the battle field
            Vector2 borders = battleArea.GetBattleAreaBounds(projectedPosition.z);

            // Restrict our position inside the visible borders, and inside owned players area(for own side cards, ex units)
            var borderAmountInsideVisibleAreaOfField = Mathf.Max(cardPlayRange, battleArea.GetHeroRange()) * (borders.y - borders.x);
            if (playerIsLeftSide())
            {
                borders.y = borders.x + borderAmountInsideVisibleAreaOfField - cardSize + placementOffset;
                borders.x = borders.x + cardSize;
            }
            else
            {
                borders.x = borders.y - borderAmountInsideVisibleAreaOfField + cardSize - placementOffset;
                borders.y = borders.y - cardSize;
            }

            projectedPosition.x = Mathf.Clamp(projectedPosition.x, borders.x, borders.y);

            // Handle lava tile placement
            if (!UnitPathfinding.IsPlaceValid(projectedPosition, metaCard.config.canCastOnLava))
            {
                var cornerPositions = UnitPathfinding.GetLavaEdges(projectedPosition, cardSize * 0.15f);
                for (int i = 0; i < cornerPositions.Length; i++)
                {
                    if (Utilities.IsInsideBounds(cornerPositions[i], borders.x, borders.y, battleArea.frontBound + cardSize, battleArea.backBound - cardSize))
                    {
                        projectedPosition.x = cornerPositions[i].x;
                        projectedPosition.z = cornerPositions[i].z;
                        break;
                    }
                }
            }
            return projectedPosition;
        }

        /// <summary>
        /// The XOR swaps sides when the world is flipped. PlayerA is on the left only in an
        /// unflipped world, and PlayerB is on the left only in a flipped one.
        /// </summary>
        public static bool playerIsLeftSide()
        {
            var team = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.Team;

            return (team == Team.PlayerA) ^ BattleField.WorldFlipped;
        }

        private void PauseGamePlay()
        {
            defaultStatePaused = SingletonMonoBehaviour<BattleField>.Instance.handler.IsPaused();

            if (!defaultStatePaused)
                SingletonMonoBehaviour<BattleField>.Instance.handler.Pause(BattleHandler.PausePriorityLevel.cardHighlight);
        }

        private void UnpauseGamePlay()
        {
            if (!defaultStatePaused)
                SingletonMonoBehaviour<BattleField>.Instance.handler.Resume(BattleHandler.PausePriorityLevel.cardHighlight);
        }

        /// <summary>
        /// Any earlier popup is destroyed before a new one is made. The hand card is hidden while
        /// the popup stands in for it.
        /// </summary>
        private void DisplayCardPopup()
        {
            if (cardPopup != null)
                Destroy(cardPopup);

            cardPopup = CardPopupUtility.DisplayCardPopup(
                metaCard,
                hand.popupContainer,
                gameObject.transform.position,
                0.7f,
                Space.World,
                false);

            cardPopup.GetComponent<CardUI>().LoadHighResolutionImage();
            GetComponent<CanvasGroup>().alpha = 0f;

            Messenger.Broadcast("CardPopupDisplay");

            DragonFireSound.PostEvent("Play_LOOKAT", gameObject);

            if (SingletonMonoBehaviour<ScrollBattleConfig>.Instance != null)
            {
                DragonFireSound.PostEvent("Pause_Battle_InspectCard", gameObject);
            }
        }

        /// <summary>
        /// Animates the popup back to the card over 0.2 seconds, and DisposeOfPopup runs when the
        /// animation finishes. Until then, cardPopup stays set.
        /// </summary>
        private void HideCardPopup()
        {
            float Duration = 0.2f;            
            CardPopupUtility.AnimateCardTo(cardPopup, transform.position, 0.5f, Duration, DisposeOfPopup, Space.World);

            Messenger.Broadcast("CardPopupHide");

            DragonFireSound.PostEvent("Play_UNDO", gameObject);
            if (SingletonMonoBehaviour<ScrollBattleConfig>.Instance != null)
            {
                DragonFireSound.PostEvent("Resume_Battle_InspectCard", gameObject);
            }
        }

        /// <summary>
        /// Clears cardPopup, so later drag-start and drag-end checks skip hiding it again.
        /// </summary>
        private void DisposeOfPopup()
        {
            cardPopup.GetComponent<CardUI>().UnloadHighResolutionImage(false);
            Destroy(cardPopup);
            cardPopup = null;

            // We might get here after the mouse was lifted off if the popup animation is long, so only fade back in if we haven't left our hand (and GUI is no longer faded out)
            if (!hasCurrentlyLeftHand)
                GetComponent<CanvasGroup>().alpha = 1f;
        }

        /// <summary>
        /// Called on both focus gain and focus loss, and in either case any gesture in progress is
        /// cancelled.
        /// </summary>
        public void OnApplicationFocus(bool focused)
        {
            if (gestures != null)
                gestures.CancelInput();
        }

        // Reset any gestures we've had registered when a cut scene is displayed
        private void OnTutorialCutSceneDisplayed()
        {
            if (gestures != null)
                gestures.CancelInput();
        }
    }
}
