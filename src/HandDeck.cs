/*
 * Lays out and animates the local player's hand of cards on a UI canvas, and decides which cards
 * may be dragged and played. Cards arrive and leave through messenger events: each one is
 * instantiated, given a drag component and recorded in a CardData entry, then kept sorted by its
 * config. Update advances the enter, exit and bounce timers, refreshes playability each frame and
 * plays any queued card once mana allows. LateUpdate rebuilds positions whenever needRefresh is
 * set, using an invisible placeholder to hold the slot of the card being dragged. Init must be
 * called so the shared gesture object knows the hand rect and owner.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public class HandDeck : MonoBehaviour
    {

        public GameObject popupContainer;

        /// <summary>
        /// When false in the inspector, Awake can still turn it on in debug builds through a
        /// PlayerPrefs flag; when true, MaximumManaCheckForPlayingCard makes every card wait for a
        /// full mana bar.
        /// </summary>
        public bool onlyAllowPlayWhenAtMaxMana;

        /// <summary>
        /// Preferred horizontal distance between neighbouring card centres; LateUpdate shrinks it
        /// when the row would be wider than maxWidth.
        /// </summary>
        public float cardSpacing;

        //How long a card can wait when the mana is not enough to play it.
        [Range(0.0f, 3.0f)]
        public float maxCardQueueTime;

        //Currently queued card to be played
        private HandDeck.CardData cardDataQueued = null;

        //Queeud card's position in the world
        private Vector3 cardWorldPosQueued = Vector3.zero;

        /// <summary>
        /// When set, LateUpdate bends the row into an arc and tilts each card instead of laying the
        /// cards out in a straight line.
        /// </summary>
        public bool angular;

        /// <summary>
        /// Arc radius in multiples of the row width; larger values give a flatter arc, since the
        /// edge angle is atan(0.5 / circleCenterDist).
        /// </summary>
        [Range(1.0f, 20.0f)]
        public float circleCenterDist;

        [Range(0.1f, 10.0f)]
        public float cardScale;

        [Range(1, 2.0f)]
        public float activeCardScale;

        public float bounceAmount;

        public float activeCardYOffset;

        public float cardRiseTime;

        public float cardRisePow;

        public float cardYOffset;

        public float cardXOffset;

        public float cardAnimInLen;

        public float cardAnimOutLen;

        /// <summary>
        /// Overwritten with the hand's RectTransform width every time a card is added, so the range
        /// only matters before the first card arrives.
        /// </summary>
        [Range(400.0f, 2000.0f)]
        public float maxWidth;

        public Card[] debugCards;

        /// <summary>
        /// One gesture object shared by every card's drag handler, so cancelling input here reaches
        /// whichever card is being dragged.
        /// </summary>
        private CardGestures dragHandlerGestures = new CardGestures();

        /// <summary>
        /// Card config ids listed here are never playable, whatever the mana or board state.
        /// </summary>
        public List<int> disabledCardIds = new List<int>();

        /// <summary>
        /// Scaled size of the first card added; zero means not yet measured, so AddCard checks
        /// sqrMagnitude against 1 and measures only once.
        /// </summary>
        private Vector2 cardSize = Vector2.zero;

        /// <summary>
        /// With this flag set, all hand timing reads Time.unscaledTime, so card animations keep
        /// running when Time.timeScale is changed.
        /// </summary>
        private static readonly bool unscaledTimeForAnimations = true;
        protected static float currentTime
        {
            get
            {
                return unscaledTimeForAnimations ? Time.unscaledTime : Time.fixedTime;
            }
        }

        /// <summary>
        /// Camera of the nearest parent Canvas; looked up on every access, not cached.
        /// </summary>
        public Camera uiCamera
        {
            get
            {
                return GetComponentInParent<Canvas>().worldCamera;
            }
        }

        /// <summary>
        /// Invisible clone that LateUpdate puts in the dragged card's slot, so the other cards keep
        /// their spacing while that card is held.
        /// </summary>
        public GameObject placeHolderCard { get; private set; }

        private GameObject _activeCard;
        /// <summary>
        /// Setting the dragged card, including clearing it with null, flags a layout rebuild so the
        /// placeholder shows or hides on the next LateUpdate.
        /// </summary>
        public GameObject activeCard
        {
            get { return _activeCard; }
            set { _activeCard = value; needRefresh = true; }
        }

        /// <summary>
        /// False while the battle is paused at UserControl priority or while the game state is
        /// anything other than Battle or MovingBattle.
        /// </summary>
        public bool canPlayCard
        {
            get
            {
                BattleHandler handler = SingletonMonoBehaviour<BattleField>.Instance.handler;
                if (handler.IsPaused(BattleHandler.PausePriorityLevel.UserControl))
                {
                    return false;
                }

                GameState.State state = handler.Logic.ActiveState.CurrentState;
                if (state != GameState.State.Battle && state != GameState.State.MovingBattle)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Per-card state for the hand: the scene objects, the drag handler and the timestamps that
        /// drive the enter, exit and bounce animations.
        /// </summary>
        class CardData
        {
            public HandDeck host;
            public Card metaCard;
            public CardUI cardObj;
            public GameObject glow;
            public IngameCardDrag dragHandler;
            public float appearTime;
            public bool played;
            public bool available;
            public float playTime;
            public float bounceStartTime;
            public Animator animator;

            public CardData(HandDeck host)
            {
                this.host = host;
                played = false;
            }

            /// <summary>
            /// True for cardAnimInLen seconds after appearTime; UpdateGlowsAndDraggability waits
            /// until it turns false before starting the ready bounce.
            /// </summary>
            public bool animatingIn
            {
                get
                {
                    return currentTime < appearTime + host.cardAnimInLen;
                }
            }
        }

        List<CardData> cards;
        /// <summary>
        /// needRefresh asks LateUpdate to rebuild the layout; isAnimating keeps Update setting
        /// needRefresh every frame until no timed animation remains.
        /// </summary>
        bool needRefresh;
        bool isAnimating;

        /// <summary>
        /// The list is created here rather than in Start because the messenger listeners added in
        /// OnEnable can call AddCard before Start runs.
        /// </summary>
        void Awake()
        {
            cards = new List<CardData>();

            if (!onlyAllowPlayWhenAtMaxMana)
            {
                onlyAllowPlayWhenAtMaxMana = Debug.isDebugBuild && PlayerPrefs.GetInt("MAX_MANA_MODE") > 0;
            }
        }

        void Start()
        {
            OverrideManaRegenValues();
        }

        /// <summary>
        /// Applies PlayerPrefs mana overrides to both players when OVERRIDE_MANA is set. If either
        /// player is not there yet, it retries itself through Invoke every 0.1 seconds until both
        /// exist.
        /// </summary>
        private void OverrideManaRegenValues()
        {
            if (PlayerPrefs.GetInt("OVERRIDE_MANA", 0) > 0)
            {
                Player localPlayer = GetPlayer();
                Player opponentPlayer = GetOpponent();
                if (localPlayer == null || opponentPlayer == null)
                {
                    Invoke("OverrideManaRegenValues", 0.1f);
                    return;
                }

                OverrideManaRegenValuesForPlayer(localPlayer);
                OverrideManaRegenValuesForPlayer(opponentPlayer);
            }
        }

        private static void OverrideManaRegenValuesForPlayer(Player p)
        {
            // Each key falls back to the player's current value, so a missing key leaves that
            // setting unchanged.
            p.Mana.currentSpeed.baseValue = PlayerPrefs.GetFloat("MANA_SPEED", p.Mana.currentSpeed.baseValue);
            p.Mana.manaAcceleration = PlayerPrefs.GetFloat("MANA_ACCELERATION", p.Mana.manaAcceleration);
            p.Mana.maxManaAcceleration = PlayerPrefs.GetFloat("MAX_MANA_SPEED", p.Mana.maxManaAcceleration);
        }

        /**
        * Create a placeholder card which will be positioned where the player drops the currently dragged card.
        */
        private void CreatePlaceholderCard()
        {
            // Clones the first card in the hand, so it must run only after a card has been added;
            // AddCard calls it just after cards.Add.
            GameObject result = GameObject.Instantiate(cards[0].cardObj.gameObject);
            placeHolderCard = result;
            result.transform.SetParent(transform, false);
            result.SetActive(false);
            result.name = "Placeholder card";
            // Zero alpha and inactive: LateUpdate activates it only while a card is being dragged,
            // and it stays invisible even then.
            placeHolderCard.GetComponent<CanvasGroup>().alpha = 0.0f;
        }

        /// <summary>
        /// Removes exactly the listeners OnEnable adds, so a disabled hand ignores card events and
        /// a re-enabled one is not subscribed twice.
        /// </summary>
        void OnDisable()
        {
            Messenger<int>.RemoveListener("AddCardToHand", AddCard);
            Messenger<int>.RemoveListener("RemoveCardFromHand", RemoveCard);
            Messenger.RemoveListener("AddHeroPowerCardToHand", AddWeaponPowerCard);
            
            Messenger<GameState.State>.RemoveListener("GameStateChanged", GameStateChanged);
        }

        void OnEnable()
        {
            Messenger<int>.AddListener("AddCardToHand", AddCard);
            Messenger<int>.AddListener("RemoveCardFromHand", RemoveCard);
            Messenger.AddListener("AddHeroPowerCardToHand", AddWeaponPowerCard);
            
            Messenger<GameState.State>.AddListener("GameStateChanged", GameStateChanged);
        }

        /// <summary>
        /// Leaving Battle or MovingBattle cancels any drag in progress through the shared gesture
        /// object.
        /// </summary>
        public void GameStateChanged(GameState.State newState)
        {
            if (newState != GameState.State.Battle && newState != GameState.State.MovingBattle)
            {
                dragHandlerGestures.CancelInput();
            }
        }

        /// <summary>
        /// Turns a card object into a hand entry: reparents and scales it, attaches a spell or unit
        /// drag handler, wires the hit box, records timing, and sets the glow and draggability from
        /// the card's current playability before sorting the hand.
        /// </summary>
        void AddCard(GameObject card, Card metaCard)
        {
            card.transform.SetParent(transform, false);
            card.transform.localScale = Vector3.one * cardScale;

            IngameCardDrag dragHandler = null;

            // Spell cards get IngameCardDragSpell and every other card type gets
            // IngameCardDragUnit; both share this hand and the common gesture object.
            if (metaCard.config.Type == CardType.Spell)
            {
                dragHandler = card.gameObject.AddComponent<IngameCardDragSpell>();
            }
            else
            {
                dragHandler = card.gameObject.AddComponent<IngameCardDragUnit>();
            }
            dragHandler.hand = this;
            dragHandler.SetCardConfig(metaCard);
            dragHandler.SetCardGestures(dragHandlerGestures);

            //The original card who owns the drag and drop script is non-raycast target by default.
            //The DragonFire inherited version is changed raycast target so it can be easily removed/added during draggability
            //Using a child 'HitBox' for the raycastable drag detection, set the original non-raycastable
            GameObject hitObject = card.GetComponent<CardUI>().hitBox;
            if (hitObject != null)
            {
                // The whole card stops catching raycasts and only the hit box child does,
                // forwarding down, up and enter events to the drag handler.
                card.GetComponent<CanvasGroup>().blocksRaycasts = false;
                PointerEventForwarder dragForwarder = hitObject.gameObject.AddComponent<PointerEventForwarder>();
                dragForwarder.downHandler = dragHandler;
                dragForwarder.upHandler = dragHandler;
                dragForwarder.enterHandler = dragHandler;
            }


            CardData data = new CardData(this);
            data.cardObj = card.GetComponent<CardUI>();
            data.metaCard = metaCard;
            // Starting the enter timer now makes GetAnimProgress return 0 for this card, so it
            // begins 200 units below its slot and rises over cardAnimInLen seconds.
            data.appearTime = currentTime;
            data.available = CanPlayCard(metaCard);
            data.dragHandler = dragHandler;
            cards.Add(data);
            needRefresh = true;

            if (cardSize.sqrMagnitude < 1.0f)
            {
                RectTransform rect = card.GetComponent<RectTransform>();
                cardSize = new Vector2(rect.rect.width * rect.localScale.x, rect.rect.height * rect.localScale.y);
            }

            maxWidth = GetComponent<RectTransform>().rect.width;

            // Keeps Update forcing layout refreshes until this card's enter animation has
            // finished.
            isAnimating = true;

            if (placeHolderCard == null)
            {
                CreatePlaceholderCard();
            }

            if (data.available)
            {
                PutCardToAvailableMode(data);
            }
            else
            {
                PutCardToUnavailableMode(data);
            }


            // Sorting by config means the new card lands in its sorted slot, not at the end;
            // LateUpdate then follows list order for position and sibling index.
            SortCards();
        }

        /// <summary>
        /// Destroys the card's scene object and drops its entry; Update calls this once a played
        /// card's exit animation ends.
        /// </summary>
        private void DestroyCard(CardData cd)
        {
            Debug.Log("Destroy card from hand: " + cd.metaCard.config.Id);
            GameObject.Destroy(cd.cardObj.gameObject);
            cards.Remove(cd);
        }

        /// <summary>
        /// While isAnimating, refreshes the layout every frame and checks whether any timed
        /// animation is still running. When none is, it clears the flag and broadcasts
        /// BattlefieldCardReady once.
        /// </summary>
        void Update()
        {
            if (isAnimating)
            {
                needRefresh = true;
                bool anyAnimRunning = false;
                for (int i = 0; i < cards.Count; ++i)
                {
                    CardData card = cards[i];
                    // The scan stops at the first running animation it finds, so at most one
                    // finished played card is destroyed per frame; the rest are handled on later
                    // frames.
                    if (card.played)
                    {
                        anyAnimRunning = true;
                        if (currentTime >= card.playTime + cardAnimOutLen)
                        {
                            DestroyCard(card);
                        }
                        break;
                    }
                    else
                    {
                        if (card.appearTime + cardAnimInLen >= currentTime)
                        {
                            anyAnimRunning = true;
                            break;
                        }
                        else
                        {
                            // A bounce counts as running for one second after BeginBounce, and
                            // only for cards that have an animator.
                            if (card.animator != null && card.bounceStartTime + 1f >= currentTime)
                            {
                                anyAnimRunning = true;
                                break;
                            }
                        }
                    }
                }

                if (!anyAnimRunning)
                {
                    isAnimating = false;
                    Messenger.Broadcast("BattlefieldCardReady");
                }
            }

            // Runs every frame, whether or not anything is animating, so playability, glows and
            // the queued card follow mana changes at once.
            UpdateGlowsAndDraggability();
            OnCardPlayed();
        }

        /// <summary>
        /// Moves each card between available and unavailable mode as its playability changes. A
        /// playable card that has finished entering and has no active bounce starts the ready
        /// bounce; because BeginBounce enables the animator, the bounce starts only once per ready
        /// period.
        /// </summary>
        private void UpdateGlowsAndDraggability()
        {
            Player player = GetPlayer();
            if (player != null)
            {
                foreach (CardData c in cards)
                {
                    Card card = c.metaCard;

                    if (CanPlayCard(card))
                    {
                        if (!c.available)
                        {
                            PutCardToAvailableMode(c);
                        }

                        if (!c.animatingIn)
                        {
                            if (c.animator == null || !c.animator.enabled)
                            {
                                BeginBounce(c);
                            }
                        }
                    }
                    else
                    {
                        if (c.available)
                        {
                            PutCardToUnavailableMode(c);

                            if (c.animator != null)
                            {
                                // Stops the bounce and puts the bouncing child back at rest, and
                                // sets isAnimating so that the layout is rebuilt with the offset
                                // removed.
                                c.animator.enabled = false;
                                c.animator.transform.localPosition = Vector3.zero;
                                isAnimating = true;
                            }
                        }
                    }
                }
            }
        }

        //Check is the card available in the current game situation
        public bool CanPlayCard(Card metaCard, bool canQueue = false)
        {
            //Player controlled heros isReadyToPlay param used to lock control on spawning etc. moment
            Player player = GetPlayer();
            // The local hero must exist and report itself ready before any card counts as
            // playable.
            if (player.Hero == null || !player.Hero.isReadyToPlay)
            {
                return false;
            }

            // Every condition must pass: enough mana now or soon enough to queue, the max-mana
            // rule, the duplicate character rule and the disabled id list.
            if (CanPlayCardOrQueue(metaCard, player, canQueue) && MaximumManaCheckForPlayingCard(metaCard) && DoubleCharacterCheck(metaCard) && DisabledCardsCheck(metaCard))
            {
                return true;
            }

            return false;
        }

        public bool DisabledCardsCheck(Card metaCard)
        {
            return !disabledCardIds.Contains(metaCard.config.Id);
        }

        /// <summary>
        /// Affordable now, or, when queuing is allowed, affordable within maxCardQueueTime.
        /// Example: cost 5, mana 4, 0.8 seconds until 5 is reached and maxCardQueueTime 1 gives
        /// true only with canQueue.
        /// </summary>
        private bool CanPlayCardOrQueue(Card metaCard, Player player, bool canQueue)
        {
            if (metaCard.config.ManaCost <= player.Mana.CurrentMana)
            {
                return true;
            }

            if (canQueue && player.Mana.GetTimeUntillManaReached(metaCard.config.ManaCost) <= maxCardQueueTime)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Blocks a card whose character is already on the field. Matching is by prefix, so a card
        /// named Drake also matches a unit named DrakeLord. Units tagged IgnoreDublicates are
        /// skipped. In single player, a match on either team blocks the card; otherwise only
        /// local-team units do. A card with a null characterName or the IgnoreDublicates tag always
        /// passes.
        /// </summary>
        public static bool DoubleCharacterCheck(Card metaCard)
        {
            if (metaCard.HasTag("IgnoreDublicates"))
            {
                return true;
            }

            BattleLogic logic = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic;
            bool isSinglePlayer = LevelLoader.gameSettings.Mode == GameMode.SinglePlayer;
            string characterName = metaCard.characterName;

            foreach (Unit u in logic.units.Values)
            {
                if (characterName != null && u.card.config.characterName.StartsWith(characterName))
                {
                    if (u.HasTag("IgnoreDublicates"))
                    {
                        continue;
                    }

                    if (isSinglePlayer || u.team == logic.LocalTeam)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        //Check player's max mana if it's required for playing cards
        private bool MaximumManaCheckForPlayingCard(Card metaCard)
        {
            Player player = GetPlayer();
            // Passes whenever the mode is off; otherwise current mana must have reached the
            // current maximum.
            return !onlyAllowPlayWhenAtMaxMana || player.Mana.CurrentMana >= player.Mana.CurrentMaxMana;
        }

        /// <summary>
        /// Takes the card's bouncer animator on first use, then restarts the CardReady state from
        /// its first frame at a zero local offset and stamps the start time that Update times the
        /// bounce with.
        /// </summary>
        void BeginBounce(CardData card)
        {
            if (card.animator == null)
            {
                card.animator = card.cardObj.bouncer;
            }

            card.animator.transform.localPosition = Vector3.zero;
            card.animator.enabled = true;
            card.animator.Play("CardReady", -1, 0.0f);
            card.bounceStartTime = currentTime;
            isAnimating = true;
        }

        /// <summary>
        /// Spawns a halo at 0.4 and particles at 0.9 of the card height above the card's pivot,
        /// parented to the card so they follow it; each one is skipped when the pool returns
        /// nothing.
        /// </summary>
        void PlayCardActivationEffects(CardData card)
        {
            //Card glow
            GameObject glow = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn("CardReadyHaloFXUI");
            if (glow != null)
            {
                glow.transform.SetParent(card.cardObj.transform, false);
                glow.transform.localPosition = Vector3.up * cardSize.y * 0.4f;
            }

            //Card particles
            GameObject particles = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn("CardReadyParticlesFXUI");
            if (particles != null)
            {
                particles.transform.SetParent(card.cardObj.transform, false);
                particles.transform.localPosition = Vector3.up * cardSize.y * 0.9f;
            }
        }

        /// <summary>
        /// Makes the card draggable. The pooled glow and the ready sound come only when no glow is
        /// attached yet, while the halo and particle effects spawn on every call.
        /// </summary>
        void PutCardToAvailableMode(CardData card)
        {
            card.dragHandler.draggable = true;
            card.available = true;

            //Card glow
            if (card.glow == null)
            {
                card.glow = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn("CardGlow");
                if (card.glow != null)
                {
                    card.glow.transform.SetParent(card.cardObj.transform, false);
                    // Sibling index 0 draws the glow behind the card's own graphics.
                    card.glow.transform.SetSiblingIndex(0);
                    GetComponent<SoundPlayer>().PlaySoundEvent("Play_CARD_READY");
                }
            }

            PlayCardActivationEffects(card);
        }

        /// <summary>
        /// Turns off dragging and returns the glow to the pool, so a later return to available mode
        /// spawns a fresh glow and plays the ready sound again.
        /// </summary>
        void PutCardToUnavailableMode(CardData card)
        {
            card.dragHandler.draggable = false;
            card.available = false;
            //Drag or play isn't possible in current situation, therefore remove the glow

            //Card glow
            if (card.glow != null)
            {
                SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Reclaim(card.glow);
                card.glow = null;
            }
        }

        /// <summary>
        /// Returns null while the battlefield, its handler or its logic is missing;
        /// OverrideManaRegenValues and UpdateGlowsAndDraggability rely on that null to wait.
        /// </summary>
        Player GetPlayer()
        {
            BattleField battleField = SingletonMonoBehaviour<BattleField>.Instance;
            if (battleField == null || battleField.handler == null)
            {
                return null;
            }

            BattleLogic logic = battleField.handler.Logic;
            if (logic == null)
            {
                return null;
            }

            return logic.LocalPlayer;
        }

        /// <summary>
        /// Walks every player and keeps the last one that is not the local player, so with two
        /// players it returns the other one; returns null if no other player is present.
        /// </summary>
        Player GetOpponent()
        {
            Player result = null;
            foreach (KeyValuePair<int, Player> pair in SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.players)
            {
                if (pair.Value != GetPlayer())
                {
                    result = pair.Value;
                }
            }

            return result;
        }

        void SortCards()
        {
            // Uses the card configs' own CompareTo ordering, which also sets the left-to-right and
            // draw order in LateUpdate.
            cards.Sort((x, y) => x.metaCard.config.CompareTo(y.metaCard.config));
        }

        public void Refresh()
        {
            needRefresh = true;
        }

        // NOTE: Deck rendering, this is executed every time the layout changes.

        void LateUpdate()
        {
            if (needRefresh && cards.Count > 0)
            {

                // Edge tilt of the arc in radians: half a row width seen from circleCenterDist row
                // widths away. For example, a distance of 1 gives atan(0.5), about 26.6 degrees.
                float cardAngle = angular ? Mathf.Atan(0.5f / circleCenterDist) : 0.0f;

                int numCards = cards.Count;
                float cs = cardSpacing; //Actual card spacing between total left and right sides
                float cs2 = cardSpacing; //Actual card spacing between incremental spanning card positions
                float totalWidth;
                float totalWidthIncremental;

                float animWidth = 0.0f;

                int c;
                float animProgress;
                // animWidth counts each card except the last by its progress, then removes the
                // missing part of the last card's progress. With three settled cards it is 2; with
                // a third card just added it is 1 + 1 - 1 = 1.
                for (c = 0; c < numCards - 1; c++)
                {
                    animProgress = GetAnimProgress(cards[c]);
                    animWidth += animProgress;
                }

                //Adjust for last card to make it move properly
                animWidth -= (1.0f - GetAnimProgress(cards[numCards - 1]));

                totalWidth = cs * animWidth + cardSize.x;
                totalWidthIncremental = cs * (numCards - 1) + cardSize.x;

                // Example: spacing 150, card width 200 and three settled cards give 150 * 2 + 200
                // = 500; with maxWidth 400 the spacing shrinks to (400 - 200) / 2 = 100.
                if (totalWidth > maxWidth)
                {
                    cs = (maxWidth - cardSize.x) / animWidth;
                    totalWidth = maxWidth;
                }

                // The same clamp for the final-slot row, which always counts every card as fully
                // present.
                if (totalWidthIncremental > maxWidth)
                {
                    cs2 = (maxWidth - cardSize.x) / (numCards - 1);
                    totalWidthIncremental = maxWidth;
                }


                RectTransform rectTransform = GetComponent<RectTransform>();

                // The hand rect's width follows the animated row width.
                rectTransform.sizeDelta = new Vector2(totalWidth, rectTransform.rect.height);

                placeHolderCard.gameObject.SetActive(false);

                // Both offsets start at the row's left edge and advance card by card; settled
                // cards read originalOffset and animating ones read animatingCardOffset.
                float originalOffset = ((-totalWidth / 2.0f) + cardXOffset);
                float animatingCardOffset = ((-totalWidthIncremental / 2.0f) + cardXOffset);

                for (c = 0; c < numCards; c++)
                {
                    animProgress = GetAnimProgress(cards[c]);
                    bool animating = animProgress < 0.999f;

                    Transform card = cards[c].cardObj.transform;
                    // For the dragged card, the placeholder takes its slot and the real card is
                    // left wherever the drag has put it.
                    if (activeCard != null && card == activeCard.transform)
                    {
                        card = placeHolderCard.transform;
                        placeHolderCard.gameObject.SetActive(true);
                        //hide the active card but leave it where it is
                        if (angular)
                        {
                            activeCard.gameObject.transform.localRotation = Quaternion.identity;
                        }
                    }

                    SetCardInteractable(card.gameObject, true);
                    card.SetSiblingIndex(c);
                    float yOffset = cardYOffset;
                    if (cards[c].animator != null)
                    {
                        // The bounce animator's vertical motion is added on top of cardYOffset,
                        // scaled by bounceAmount.
                        yOffset += cards[c].animator.transform.localPosition.y / 85.0f * bounceAmount;
                    }
                    if (c > 0)
                    {
                        float progress = GetAnimProgress(cards[c - 1]);
                        float delta = cs * progress;
                        // Example with spacing 150 and card width 200: settled cards sit at -150,
                        // 0 and 150. With a third card just added, the first two sit at -75 and
                        // 75, and the new card goes straight to 150 using the full-width offsets.
                        if (c == numCards - 1)
                        {
                            delta -= cs * (1.0f - animProgress);
                        }
                        originalOffset += delta;
                        animatingCardOffset += cs2;
                    }
                    else
                    {
                        originalOffset += cardSize.x * 0.5f;
                        animatingCardOffset += cardSize.x * 0.5f;
                    }

                    Vector3 v = new Vector3(animating ? animatingCardOffset : originalOffset, yOffset, 0.0f);

                    if (angular)
                    {
                        // pos runs from 0 at the left edge to 1 at the right, so angle runs from
                        // +cardAngle to -cardAngle with 0 in the middle.
                        float pos = animating ? (animatingCardOffset + (totalWidthIncremental * 0.5f)) / (totalWidthIncremental) :
                                     (v.x + (totalWidth * 0.5f)) / totalWidth;
                        float angle = cardAngle - 2 * pos * cardAngle;


                        // The radius works out to totalWidth * circleCenterDist. The cos term
                        // minus the radius leaves the middle card at y 0 and drops the edge cards
                        // below it.
                        float cardArcScale = totalWidth / maxWidth;

                        v.x = Mathf.Sin(-angle) * maxWidth * circleCenterDist * cardArcScale;
                        v.y = Mathf.Cos(angle) * maxWidth * circleCenterDist * cardArcScale - maxWidth * circleCenterDist * cardArcScale;

                        card.localRotation = Quaternion.Euler(0.0f, 0.0f, angle * Mathf.Rad2Deg);
                    }
                    else
                    {
                        card.localRotation = Quaternion.identity;
                    }

                    Vector3 animOffset = Vector3.zero;
                    // The placeholder skips the enter and exit offset, so the reserved slot never
                    // slides.
                    if (card != placeHolderCard.transform)
                    {
                        animOffset = GetAnimationOffset(cards[c]);
                    }

                    card.localPosition = v + animOffset;
                    card.localScale = Vector3.one * cardScale;
                }

                if (activeCard != null)
                {
                    // Drawn last so it is on top, with its hit box no longer blocking raycasts
                    // while it is held.
                    activeCard.transform.SetAsLastSibling();
                    SetCardInteractable(activeCard, false);
                }

                needRefresh = false;
            }
        }

        private void SetCardInteractable(GameObject card, bool value)
        {
            CardUI cardUI = card.GetComponent<CardUI>();
            if (cardUI != null && cardUI.hitBox != null)
            {
                cardUI.hitBox.GetComponent<CanvasGroup>().blocksRaycasts = value;
            }
        }

        /// <summary>
        /// Returns 0 to 1: rising over cardAnimInLen after appearing, and falling from 1 back to 0
        /// over cardAnimOutLen after being played.
        /// </summary>
        float GetAnimProgress(CardData card)
        {
            float t;
            if (card.played)
            {
                t = 1.0f - Mathf.Clamp01((currentTime - card.playTime) / cardAnimOutLen);
            }
            else
            {
                t = Mathf.Clamp01((currentTime - card.appearTime) / cardAnimInLen);
            }
            return t;
        }

        Vector3 GetAnimationOffset(CardData card)
        {
            Vector3 r = Vector3.zero;
            // Example: progress 0.25 gives y = -150, so entering cards rise from 200 units below
            // and played cards sink back down.
            r.y = -200.0f * (1.0f - GetAnimProgress(card));
            return r;
        }

        /// <summary>
        /// Must run before any drag, so the shared gestures know the hand's area and which hand
        /// owns them.
        /// </summary>
        public void Init()
        {
            dragHandlerGestures.SetHandRect(GetComponent<RectTransform>());
            dragHandlerGestures.SetOwner(this);
        }

        // Card added to deck
        void AddCard(int cardId)
        {
            // A card with this id that is only leaving is destroyed at once so it can be added
            // again; one still in hand is an error and nothing is added.
            CardData existingData = cards.FirstOrDefault(c => c.metaCard.config.Id == cardId);
            if (existingData != null)
            {
                if (existingData.played)
                {
                    DestroyCard(existingData);
                }
                else
                {
                    Debug.LogError("Hand already has card " + cardId);
                    return;
                }
            }

            Card card = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.FindCardFromDeck(cardId);
            if (card != null)
            {
                GameObject cardObj = GetCardGameObject(card);

                AddCard(cardObj, card);

                // Only the first card added through this handler plays the draw sound.
                if (firstDraw)
                {
                    DragonFireSound.PostEvent("Play_DRAW", gameObject);
                    firstDraw = false;
                }
            }
            else
            {
                Debug.LogError("Invalid card: " + cardId);
            }
        }

        private bool firstDraw = true;

        private GameObject GetCardGameObject(Card card)
        {
            //Result is card prefab with a filler behind it for drop shadows etc. effects to be rendered properly
            GameObject baseObject = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(card.config.CardUIId + "WithFiller");
            GameObject cardObj = GameObject.Instantiate(baseObject);

            CardUI cardUI = cardObj.GetComponent<CardUI>();
            cardUI.SetCardData(card, card.config, true, true);
            return cardObj;
        }

        /// <summary>
        /// Adds the hero's weapon power card, if the meta player provides one; no duplicate check
        /// and no draw sound.
        /// </summary>
        private void AddWeaponPowerCard()
        {
            Card card = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.MetaPlayer.GetHeroWeaponPowerCard();
            if (card != null)
            {
                GameObject cardObj = GetCardGameObject(card);

                AddCard(cardObj, card);
            }
        }

        /// <summary>
        /// Does not destroy anything: it marks every matching card as played and starts its exit
        /// timer, and Update destroys each one when its timer ends.
        /// </summary>
        void RemoveCard(int cardId)
        {
            foreach (CardData cd in cards)
            {
                if (cd.metaCard.config.Id == cardId)
                {
                    cd.played = true;
                    cd.playTime = currentTime;
                    isAnimating = true;
                }
            }
        }

        /**
        * Queue a card to be played.
        */
        public void OnCardPlayedQueue(GameObject card, Vector3 worldPos)
        {
            if (cardDataQueued != null)    //Clear queue if any existing
            {
                ClearCardQueue(true);
            }
            foreach (CardData cd in cards)
            {
                if (cd.cardObj.gameObject == card)
                {
                    cardDataQueued = cd;
                    cardWorldPosQueued = worldPos;
                }
            }
        }

        /**
        * If conditions are met, play the queued card.
        */
        void OnCardPlayed()
        {
            if (cardDataQueued == null)
            {
                return;
            }

            if (cardDataQueued.metaCard.config.ManaCost <= GetPlayer().Mana.CurrentMana)
            {
                //Don't need to pass target position if target is ally.
                if (cardDataQueued.metaCard.config.Targeting == null)
                {
                    cardWorldPosQueued = Vector3.zero;
                }
                // The card stays in the hand until a RemoveCardFromHand message marks it as
                // played.
                SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.PlayCard(cardDataQueued.metaCard.config.Id, cardWorldPosQueued);
                this.GetComponent<SoundPlayer>().PlaySoundEvent("Play_DEAL");
                ClearCardQueue(false);
            }
            else if (cardDataQueued.metaCard.config.Type == CardType.Spell && !cardDataQueued.dragHandler.CanPlayQueuedCard())
            {
                ClearCardQueue(true);
            }
        }

        /**
        * Clear the currently queued card.
        */
        void ClearCardQueue(bool cancelPlayedCard)
        {
            if(cancelPlayedCard)
            {
                cardDataQueued.dragHandler.CancelPlayedCard();
            }
            cardDataQueued = null;
            cardWorldPosQueued = Vector3.zero;
        }
    }
}
