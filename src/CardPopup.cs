/*
 * Shows one card in a popup and lets the player browse a deck, level the card up, open its tech
 * tree, share it as an image and close it. OnActivate accepts a Card, a CardUI or an
 * InitializationData. A card without an on-screen CardUI first has its asset bundles loaded by
 * LoadCard. Initialize then slides out the previous CardPopupAnimation, builds a fresh one from
 * the template and connects the stats, upgrades, info, count and experience panels to the new
 * card. Messenger events move state between Normal, TechTreeAnimation and TechTree, and the tech
 * tree handler is static, so every instance shares it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrivoTro.DragonFire
{
	public class CardPopup : Popup
	{
		public enum State
		{
			Normal,
			TechTree,
			TechTreeAnimation,
			Portrait
		}

		public class InitializationData
		{
			public Card card;
			public CardUI cardUI;
			public bool showAnim;
			public List<Card> cardList;
			public CardPopupAnimation.LoadDirection direction;

			/// <summary>
			/// Shallow copy: card and cardList are shared with the source. cardUI is cleared so
			/// that OnActivate sends the copy through LoadCard, which loads asset bundles, instead
			/// of straight to Initialize.
			/// </summary>
			public InitializationData Clone()
			{
				InitializationData clone = MemberwiseClone() as InitializationData;

				clone.cardUI = null;

				return clone;
			}
		}

		public static CardPopup Instance
		{
			get; private set;
		}

		/// <summary>
		/// Position of the shown card in deck, or 0 when the card is not found there.
		/// </summary>
		public int deckIndex
		{
			get; private set;
		}

		public CardUI activeCard
		{
			get; private set;
		}

		public CardPopupAnimation cardPopupAnimation;
		public ScaleFitter verticalCardContainer;

		public AnimationCurve cardAnimInCurve;

		public CardPopupStats cardStats;
		public RectTransform techtreeButton; // disable if no tech tree
		public Canvas cardCanvas;
		public CardPopupUpgrades cardUpgrades;
		public CardPopupCardCount cardCount;

		public CardPopupInfo cardInfo;

		public CardPopupExperience cardExperience;

		[Tooltip("Time until the dialog can be closed to avoid glichy behavior while tapping too fast")]
		public float waitUntilClosable = .35f;

		Animator animator;
		GraphicRaycaster graphicRaycaster;
		bool techTreeShowRequested = false;

		static TechTreeHandler techTreeHandler;

		public State state = State.Normal;

		public DragonFireButton leftButton;
		public DragonFireButton rightButton;

		Coroutine levelUpCoroutine;

		bool hasLeveledUp = false;

		public DeviceOrientation orientation = DeviceOrientation.LandscapeLeft;
		public DeviceOrientation lastOrientation = DeviceOrientation.LandscapeLeft;

		/// <summary>
		/// Reset by every Initialize and advanced in Update. Pop does nothing until it exceeds
		/// waitUntilClosable, so switching cards also restarts the close delay.
		/// </summary>
		float timeSinceOpened = 0f;

		public override void Awake()
		{
			base.Awake();

			// Every listener added here is removed again in OnDestroy.
			Messenger<TechTreeHandler>.AddListener("TechTreeLoaded", OnTechTreeLoaded);
			Messenger.AddListener("TechTreeOpened", OnTechTreeOpened);
			Messenger.AddListener("TechTreeClosed", OnTechTreeClosed);
			Messenger.AddListener("TechTreeOpenAnimation", OnTechTreeStartOpenAnimation);
			Messenger.AddListener("TechTreeCloseAnimation", OnTechTreeStartCloseAnimation);
			Messenger<Card>.AddListener("CardUpgradeSucceeded", OnCardUpgraded);

			animator = GetComponent<Animator>();
			graphicRaycaster = GetComponent<GraphicRaycaster>();

			Instance = this;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			Messenger<TechTreeHandler>.RemoveListener("TechTreeLoaded", OnTechTreeLoaded);
			Messenger.RemoveListener("TechTreeOpened", OnTechTreeOpened);
			Messenger.RemoveListener("TechTreeClosed", OnTechTreeClosed);
			Messenger.RemoveListener("TechTreeOpenAnimation", OnTechTreeStartOpenAnimation);
			Messenger.RemoveListener("TechTreeCloseAnimation", OnTechTreeStartCloseAnimation);
			Messenger<Card>.RemoveListener("CardUpgradeSucceeded", OnCardUpgraded);
			Messenger<int>.RemoveListener("PlayerLevelUp", OnPlayerLevelUP);

			if (levelUpCoroutine != null)
			{
				StopCoroutine(levelUpCoroutine);
			}
			if (loadingCoroutine != null)
			{
				StopCoroutine(loadingCoroutine);
			}

			Instance = null;
		}

		public override void OnActivate(object data)
		{
			// While a load is running, including the half-second tail of LoadCard, new activation
			// requests are dropped.
			if(loadingCoroutine != null)
			{
				return;
			}

			if (data is Card)
				loadingCoroutine = StartCoroutine(LoadCard(data as Card));
			else if (data is CardUI)
			{
				// A CardUI already on screen needs no bundle loading; Initialize reads the card
				// from it.
				InitializationData idata = new InitializationData();
				idata.cardUI = data as CardUI;
				Initialize(idata);
			}
			else if (data is InitializationData)
			{
				InitializationData idata = data as InitializationData;
				if (idata.cardUI == null)
				{
					loadingCoroutine = StartCoroutine(LoadCard(idata));
				}
				else
				{
					Initialize(idata);
				}
			}
		}

		IEnumerator LoadCard(Card card)
		{
			InitializationData initData = new InitializationData();
			initData.card = card;

			return LoadCard(initData);
		}

		IEnumerator LoadCard(InitializationData initData)
		{
			Card card = initData.card;

			// The assets must be ready before Initialize builds the card view.
			yield return CardPopupUtility.LoadCardPopupAssetBundles(card.config, true);

			Initialize(initData);

			// Keeping loadingCoroutine set for half a second after the new card appears makes
			// OnActivate, Left and Right ignore input while it slides in.
			yield return new WaitForSeconds(0.5f);

			loadingCoroutine = null;
		}

		public Card card
		{
			get
			{
				return initData.card;
			}
		}

		public List<Card> deck
		{
			get
			{
				// Browsing uses the caller's list when one is given, otherwise every visible card
				// of the player.
				return initData.cardList ?? allCards;
			}
		}

		List<Card> _allCards;

		List<Card> allCards
		{
			get
			{
				// Fetched on first use and then cached for the life of this popup, so it is not
				// queried again.
				return _allCards ?? (_allCards = ClientMetaGame.MetaPlayer.GetVisibleCards().ToList());
			}
		}

		InitializationData initData;

		void Initialize(InitializationData initData)
		{
			timeSinceOpened = 0;

			// When a CardUI is present, the card is taken from it.
			initData.card = initData.cardUI != null ? initData.cardUI.Card : initData.card; // update card from the card ui

			if(initData.cardUI != null)
			{
				DragonFireSound.PlaySoundEvent(this, "Play_DB_CARD_INSPECT");
			}

			this.initData = initData;

			// GetCardPosition returns -1 for a card that is not in deck; Max turns that into 0.
			deckIndex = Mathf.Max(0, GetCardPosition());

			// The old instance slides out in the given direction and then destroys itself, so a
			// new copy of the template is made for every card.
			if(cardPopupAnimationInstance != null)
			{
				cardPopupAnimationInstance.FinalAnimation(initData.direction);
			}

			cardPopupAnimationInstance = Instantiate(cardPopupAnimation);
			cardPopupAnimationInstance.transform.SetParent(cardPopupAnimation.transform.parent, false);

			// SetCard takes a CardUI from the pool; it goes back to the pool in Pop or in the old
			// instance's FinalAnimationCoroutine.
			activeCard = cardPopupAnimationInstance.SetCard(initData, transform);
			cardPopupAnimationInstance.InitialAnimation(cardAnimInCurve, initData.direction);

			// the card popup animation doesn't handle the stats, so choose something mildly sensible
			cardStats.Init(activeCard.Card);
			cardExperience.Init(this);

			// determine the correct dimension of the card
			RectTransform cardRT = activeCard.transform as RectTransform;
			verticalCardContainer.SetSize(cardRT.sizeDelta.y, cardRT.sizeDelta.x); // get bigger dimension as height

			// this depends on positions etc.
			cardUpgrades.Init(this, cardStats.stats);

			// new LevelUp popup also handles title/special card texts
			cardInfo.Init(activeCard.Card);

			if (techtreeButton != null) // tech tree button only for a card with a tech tree
				techtreeButton.gameObject.SetActive(activeCard.Card.config.TechTreeConfig != null);

			// Every new card starts in Normal state and landscape orientation.
			state = State.Normal;

			orientation = DeviceOrientation.LandscapeLeft;

			cardCount.Init(this);

			// make gameobject objects active/inactive
			bool showSwipeDirections = deck.Count > 1; // only if more than one card is available

			leftButton.gameObject.SetActive(showSwipeDirections);
			rightButton.gameObject.SetActive(showSwipeDirections);
		}

		void FlipToTechTree()
		{
			if (activeCard.Card.config.TechTreeConfig == null) // also not handled in SetTechTreeStats
			{
				Debug.LogWarning("Card " + activeCard.Card.config.NameKey + " does not have tech tree!");
				return;
			}

			// The popup ignores taps while the tech tree is up; OnTechTreeClosed re-enables the
			// raycaster.
			graphicRaycaster.enabled = false;

			techTreeHandler.InitTechTree(this);

			// The pending request is cleared so that a later TechTreeLoaded event does not open
			// the tree again.
			techTreeShowRequested = false;
		}

		/// <summary>
		/// Refreshes the stats against the card and records whether any value changed. LevelUp and
		/// the tech tree close animation both rely on this.
		/// </summary>
		void CheckLevelUp()
		{
			cardStats.stats.Update(activeCard.Card);
			hasLeveledUp = cardStats.stats.hasChangedStats();
		}

		/// <summary>
		/// Changed stats run the full level-up sequence, which ends in UpdateInfo. Otherwise the
		/// upgrade and stat panels are simply rebuilt.
		/// </summary>
		public void LevelUp()
		{
			CheckLevelUp();

			if (hasLeveledUp)
			{
				if (hasLeveledUp) DragonFireSound.PostEvent("Play_DB_TT_CLOSE_LEVELUP", this.gameObject);
				else DragonFireSound.PostEvent("Play_DB_TT_CLOSE", this.gameObject);

				levelUpCoroutine = StartCoroutine(LevelUpCoroutine());
			}
			else
			{
				cardUpgrades.Init(this, cardStats.stats);
				cardStats.Init(card);
			}
		}

		/// <summary>
		/// Order: sound, particles and wobble, the character card's own level-up, the card's return
		/// over 0.8 seconds, the stat update, the particle fade, then UpdateInfo. Pop and
		/// UpdateInfo can stop it midway.
		/// </summary>
		IEnumerator LevelUpCoroutine()
		{
			DragonFireSound.PostEvent("Play_DB_CARD_LEVELUP", this.gameObject);

			cardPopupAnimationInstance.cardPopupParticles.Show();
			cardPopupAnimationInstance.Wobble();

			if (activeCard is CharacterCardUI)
			{
				CharacterCardUI cardUI = activeCard as CharacterCardUI;

				yield return StartCoroutine(cardUI.LevelUp(cardStats.stats));
			}

			cardPopupAnimationInstance.AnimateBack(UIAnimation.TimeInterpolation(.8f));

			yield return StartCoroutine(cardStats.UpdateStats());

			yield return StartCoroutine(cardPopupAnimationInstance.cardPopupParticles.Hide());

			// Cleared before UpdateInfo runs, so that its StopCoroutine check does not stop this
			// coroutine while it is still running.
			levelUpCoroutine = null;

			UpdateInfo();
		}

		Coroutine loadingCoroutine;

		public int GetCardPosition()
		{
			// Cards are matched by config Id, not by reference, so a new Card object with the same
			// config is still found. Returns -1 when the card is absent.
			return deck.FindIndex(c => c.config.Id == card.config.Id);
		}

		/// <summary>
		/// Also serves as the shortcut out of a running level-up. It stops the coroutine, snaps the
		/// card back in 0.1 seconds, hides the particles at once and rebuilds the panels, so the
		/// end state matches a completed sequence.
		/// </summary>
		public void UpdateInfo()
		{
			Messenger<Card>.Broadcast("CardAttributesChanged", activeCard.Card);

			if (levelUpCoroutine != null)
				StopCoroutine(levelUpCoroutine);

			cardPopupAnimationInstance.AnimateBack(UIAnimation.TimeInterpolation(.1f));
			cardPopupAnimationInstance.cardPopupParticles.Hide(0);

			// only called, cannot be in levelup
			cardUpgrades.Init(this, cardStats.stats);
			cardStats.Init(card);

			cardExperience.Init(this);

			// Turns input back on after OnPlayerLevelUP disabled it.
			EnableInput();

			levelUpCoroutine = null;
		}

		CardPopupAnimation cardPopupAnimationInstance;
		CardUI cardUIInstance;

		public override void Update()
		{
			base.Update();			

			timeSinceOpened += Time.deltaTime;
		}

		void RotateCard(DeviceOrientation orientation)
		{
			animator.SetBool("In", false); // disable the fade out animation

			activeCard.levelBar.AnimateLevelBar(false, 0f, 0.05f);

			state = State.Portrait;

			lastOrientation = orientation;

			// The XOR picks the direction of the turn. Portrait with the screen in LandscapeLeft
			// gives true and +90 degrees. Portrait with the screen in LandscapeRight gives false
			// and -90 degrees.
			bool landscape = orientation == DeviceOrientation.Portrait ^ UnityEngine.Screen.orientation == ScreenOrientation.LandscapeRight;

			Quaternion rotation = landscape ? Quaternion.Euler(0f, 0f, 90f) : Quaternion.Euler(0f, 0f, -90f);

			Rect worldTargetPos = (verticalCardContainer.transform as RectTransform).InScreenSpaceRect().Rotate();

			// outer false aims the card's front face, not its frame, at the container's rect.
			cardPopupAnimationInstance.AnimateTo(worldTargetPos, rotation, UIAnimation.TimeInterpolation(0.2f), false);
		}

		/// <summary>
		/// If the handler is not loaded yet, the request is remembered and OnTechTreeLoaded does
		/// the flip.
		/// </summary>
		public void OpenTechTree()
		{
			if(techTreeHandler != null)
			{
				FlipToTechTree();
			}
			else
			{
				techTreeShowRequested = true;
			}
		}

		public void Share()
		{
			// The level bar and the fitter are switched off only while rendering and are restored
			// right after, so the image leaves out the level bar.
			LevelBarUI LBUI = cardPopupAnimationInstance.GetComponentsInChildren<LevelBarUI>(true).First();

			LBUI.gameObject.SetActive(false);

			CardUIFitter fitter = cardPopupAnimationInstance.GetComponent<CardUIFitter>();

			fitter.enabled = false;

			Sprite sprite = RenderUtils.RenderToSprite(cardPopupAnimationInstance.GetComponent<RectTransform>());

			LBUI.gameObject.SetActive(true);

			fitter.enabled = true;

			// The file name is fixed, so each share overwrites the previous image.
			string fileName = Path.Combine(Application.persistentDataPath, "MyCard.png");

			RenderUtils.SaveToFile(fileName, sprite.texture);

			OnDemandSingletonMonoBehaviour<ShareImageUtils>.Instance.ShareImage(fileName);

			DragonFireSound.PlaySoundEvent(this, "Play_DB_TT_SHARE");
		}

		public void Left()
		{
			// Browsing is blocked while a card loads or levels up, and when the deck is empty,
			// which would make the modulo below divide by zero.
			if(loadingCoroutine != null || levelUpCoroutine != null || deck.Count == 0)
			{
				return;
			}

			DragonFireSound.PlaySoundEvent(this, "Play_DB_TT_SWITCH_LEFT");

			// Adding deck.Count keeps the value non-negative so it wraps: position 0 in a deck of
			// 5 gives (0-1+5)%5 = 4, the last card.
			int index = (GetCardPosition() - 1 + deck.Count) % deck.Count;

			index = Mathf.Clamp(index, 0, deck.Count);

			Card newCard = deck[index];

			InitializationData data = initData.Clone(); 

			data.card = newCard;
			data.cardUI = null;
			// Right makes the new card enter from the left while the old one leaves to the right.
			data.direction = CardPopupAnimation.LoadDirection.Right;

			OnActivate(data);
		}

		public void Right()
		{
			if(loadingCoroutine != null || levelUpCoroutine != null || deck.Count == 0)
			{
				return;
			}

			DragonFireSound.PlaySoundEvent(this, "Play_DB_TT_SWITCH_RIGHT");

			// Position 4 in a deck of 5 gives 5%5 = 0, wrapping to the first card; a card not in
			// the deck (-1) also gives 0.
			int index = (GetCardPosition() + 1) % deck.Count;

			index = Mathf.Clamp(index, 0, deck.Count);

			Card newCard = deck[index];

			InitializationData data = initData.Clone(); 

			data.card = newCard;
			data.cardUI = null;
			// Left makes the new card enter from the right while the old one leaves to the left.
			data.direction = CardPopupAnimation.LoadDirection.Left;

			OnActivate(data);
		}

		public void Close()
		{
			Pop();
		}


		public override void Pop(object param)
		{
			if(timeSinceOpened > waitUntilClosable) // don't allow the player to hilariously spam the close button
			{
				DragonFireSound.PostEvent("Play_DB_TT_CLOSE_02", gameObject);

				if (levelUpCoroutine != null) // cool animation in progress, close it and trigger attribute changed event
				{
					StopCoroutine(levelUpCoroutine);
					// Sent here because UpdateInfo, which normally sends it at the end of a
					// level-up, will not run now.
					Messenger<Card>.Broadcast("CardAttributesChanged", activeCard.Card);
					levelUpCoroutine = null;
				}

				if (activeCard != null)
				{
					// The card goes back to the pool, so its orientation control is removed first
					// and activeCard is cleared so the popup no longer refers to a pooled object.
					Destroy(cardPopupAnimationInstance.cardOrientationControl);
					OnDemandSingletonMonoBehaviour<CardUIPrefabPool>.Instance.Reclaim(activeCard);
					activeCard = null;
				}

				base.Pop(param);
			}
		}

		// special case: we have to wait for the animation
		void OnPlayerLevelUP(int arg1)
		{
			// UpdateInfo turns input back on with EnableInput.
			DisableInput(100f);
		}
		void OnCardUpgraded(Card card)
		{
			// Only an upgrade of the shown card reopens its tech tree.
			if (card != activeCard.Card)
				return;

			OpenTechTree();
		}

		void OnTechTreeLoaded(TechTreeHandler handler)
		{ 
			// Stored in a static field, so every later popup can open the tech tree without
			// waiting for it to load.
			techTreeHandler = handler;

			if(techTreeShowRequested)
			{
				FlipToTechTree();
			}
		}

		void OnTechTreeOpened()
		{
			// Both canvases stay hidden while the tech tree covers the screen;
			// OnTechTreeStartCloseAnimation turns them back on.
			canvas.enabled = false;
			cardCanvas.enabled = false; // show tech tree
			state = State.TechTree;
		}

		void OnTechTreeClosed()
		{
			graphicRaycaster.enabled = true;
			state = State.Normal;
		}

		void OnTechTreeStartCloseAnimation()
		{
			animator.SetBool("In", true); // enable the back animation

			canvas.enabled = true; // show card popup
			cardCanvas.enabled = true;
			state = State.TechTreeAnimation;

			CheckLevelUp(); // checks changes in attributes, eg. empower
		}
		void OnTechTreeStartOpenAnimation()
		{
			animator.SetBool("In", false); // for this animation, disable the back fade
			state = State.TechTreeAnimation;

			//Level bar switching off
			activeCard.levelBar.AnimateLevelBar(false, 0f, .1f);
		}
		public void AnimationFinished()
		{
		}
		public override void OnFocus(bool focus)
		{
			// Base focus handling is skipped while the tech tree is active. The card canvas and
			// the animation instance still take the popup canvas layer, so they render together
			// with it.
			if (techTreeHandler == null || !techTreeHandler.isActive)
				base.OnFocus(focus);

			cardCanvas.gameObject.layer = canvas.gameObject.layer;

			if (cardPopupAnimationInstance != null)
				cardPopupAnimationInstance.gameObject.MoveToLayer(canvas.gameObject.layer);
		}

		public override void OnBackKeyPressed()
		{
			// ignore the application back key when animations are running
			// not the most elegant way to solve it..
			if (state == State.TechTreeAnimation)
				return;

			Close();
		}
	}
}
