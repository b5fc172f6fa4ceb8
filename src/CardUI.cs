/*
 * Renders one card in the UI. With no Card it shows a face-down slot and the unlock hints; with a
 * Card it shows the art, name, mana, level and description. SetLoading shows a placeholder until
 * SetCardData fills the content in. High-resolution art loads in a coroutine on the
 * AssetManagement singleton; when its bundles are ready, the coroutine re-runs SetCardData and
 * reapplies any stored amount. Instances listen for "CardAttributesChanged" and redraw when the
 * message names their Card. Pooled instances get that listener from the pool, and OnReclaim
 * removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public abstract class CardUI : MonoBehaviour
	{
		/// <summary>
		/// Set by the pool. While true, attribute-change messages are ignored.
		/// </summary>
		bool inPool;
		/// <summary>
		/// When true, Start skips registering the listener, because the pool's Get calls
		/// OnInstantiate each time the instance is handed out.
		/// </summary>
		bool isPooledObject;
		/// <summary>
		/// Lets onCardLoadedCallback fire only once between reclaims. OnReclaim resets it.
		/// </summary>
		bool loaded;
		bool lowResImage;
		bool simplified;

		public GameObject hitBox;
		public Image image;
		public DragonFireText mana;
		public DragonFireText LevelTop;
		public DragonFireText cardName;
		public DragonFireText description;
		public DragonFireText amountInDescription;
		public CardUIAmount amountCopies;
		public Animator bouncer;
		public RectTransform frontFace;
		public LevelBarUI levelBarPrefab;
		public Image hiddenCardImage;
		public Image hiddenCardCornerImage;
		public RectTransform[] visibleRoots;
		public RectTransform loadingRoot;
		public CanvasGroup canvasGroup;

		public GameObject unlockConditionEpisode;
		public DragonFireText unlockConditionEpisodeText;
		public GameObject unlockConditionLevel;
		public DragonFireText unlockConditionLevelText;
		public GameObject unlockConditionNotFound;

		public delegate void CardUICallback(CardUI cardUI);
		public CardUICallback onCardLoadedCallback;
		public CardUICallback onReclaimCallback;

		/// <summary>
		/// True only while the shown sprite is the full-resolution image named by config.Image.
		/// OnReclaim uses it to decide whether to unload.
		/// </summary>
		bool highResLoaded { get { return config != null && image != null && image.sprite != null && image.sprite.name.Equals(config.Image); } }
		/// <summary>
		/// The simplified flag wins over the low-resolution flag. Returns an empty string when no
		/// config is set.
		/// </summary>
		public string RequiredImageName
		{
			get
			{
				if (config == null) return string.Empty;
				if (simplified) return config.ImageSimplified;
				return lowResImage ? config.ImageLowRes : config.Image;
			}
		}

		public Card Card { get; set; }

		public CardConfig config { get; private set; }

		public bool loading { get; private set; }

		/// <summary>
		/// Created on first access from the prefab, parented without keeping world position, and
		/// placed at CardUISize.levelBarRect.position. The cached visibility flag is applied so a
		/// bar created late matches it. Returns null when no prefab is assigned.
		/// </summary>
		public LevelBarUI levelBar
		{
			get
			{
				if (_levelBar == null && levelBarPrefab != null)
				{
					_levelBar = Instantiate(levelBarPrefab);
					_levelBar.transform.SetParent(transform, false);
					_levelBar.transform.localPosition = (Vector3)SingletonScriptableObject<CardUISize>.Instance.levelBarRect.position;
					_levelBar.transform.localScale = Vector3.one;
					_levelBar.Visible = _levelBarVisible;
					_levelBar.Init(this);
				}
				return _levelBar;
			}
		}

		bool _levelBarVisible;
		public bool levelBarVisible
		{
			get { return _levelBarVisible; }
			set
			{
				_levelBarVisible = value;
				// Reading levelBar here creates the bar if it does not exist yet.
				if (levelBar != null) levelBar.Visible = value;
			}
		}

		void Awake()
		{
			inPool = false;
			canvasGroup = GetComponent<CanvasGroup>();
		}

		void Start()
		{
			if (!isPooledObject)
				OnInstantiate();
		}

		public void OnInstantiate()
		{
			Messenger<Card>.AddListener("CardAttributesChanged", OnCardAttributesChanged);
		}

		/// <summary>
		/// Resets per-use state so the instance can be reused. amount is cleared so a later
		/// high-resolution load does not reapply an amount from the previous use.
		/// </summary>
		public void OnReclaim()
		{
			loaded = false;
			if (highResLoaded)
				UnloadHighResolutionImage();
			Messenger<Card>.RemoveListener("CardAttributesChanged", OnCardAttributesChanged);
			if (onReclaimCallback != null) onReclaimCallback(this);
			canvasGroup.alpha = 1f;
			canvasGroup.blocksRaycasts = true;
			hitBox.SetActive(true);
			amount = null;
		}

		void OnDestroy()
		{
			// Destruction runs the same cleanup, so the message listener is always removed.
			OnReclaim();
		}

		/// <summary>
		/// Stores the card, the config and the resolution choice, then swaps the art for the
		/// loading root. SetCardData later clears loading and restores the visuals.
		/// </summary>
		public void SetLoading(Card card, CardConfig config, bool lowRes = true)
		{
			loading = true;

			this.Card = card;
			this.config = config;
			this.lowResImage = lowRes;
			if (loadingRoot != null)
				loadingRoot.gameObject.SetActive(true);
			image.gameObject.SetActive(false);
			levelBar.levelBarFull.gameObject.SetActive(false);
			levelBar.levelBarProgress.gameObject.SetActive(false);
			if (hiddenCardImage != null)
				hiddenCardImage.gameObject.SetActive(false);
			if (hiddenCardCornerImage != null)
				hiddenCardCornerImage.gameObject.SetActive(false);
		}

		public void SetInPool(bool inPool)
		{
			this.inPool = inPool;
		}

		public void SetIsPooledObject(bool isPooledObj)
		{
			isPooledObject = isPooledObj;
		}

		/// <summary>
		/// Either branch leaves the level bar visibility and the loaded callback handled at the
		/// end. Only the branch with a Card stores the resolution and simplified flags that later
		/// redraws reuse.
		/// </summary>
		public virtual void SetCardData(Card card, CardConfig config, bool loadLowResolution = false, bool simplified = false)
		{
			loading = false;

			this.Card = card;
			this.config = config;
			description.gameObject.SetActive(true);

			if (amountCopies != null)
				amountCopies.gameObject.SetActive(false);

			if (amountInDescription != null)
				amountInDescription.gameObject.SetActive(false);

			if (loadingRoot != null)
				loadingRoot.gameObject.SetActive(false);

			image.gameObject.SetActive(true);

			if (card == null)
			{
				// Sprite names are built from the theme. For example, theme "Forest" on a spell
				// gives "SlotForestBg" and "SlotForestSpell"; a character card uses its
				// CharacterType name in place of "Spell".
				string theme = "Slot" + config.theme;
				string bgAssetName = theme + "Bg";
				string cornerAssetName = theme + (config.Type == CardType.Spell ? "Spell" : config.CharacterConfig.CharacterType.ToString());
				hiddenCardImage.gameObject.SetActive(true);
				hiddenCardCornerImage.gameObject.SetActive(true);
				hiddenCardImage.sprite = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(bgAssetName);
				hiddenCardCornerImage.sprite = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(cornerAssetName);

				foreach (RectTransform root in visibleRoots)
					root.gameObject.SetActive(false);

				levelBar.levelBarFull.gameObject.SetActive(false);
				levelBar.levelBarProgress.gameObject.SetActive(false);

				bool unlocked = config.requirements.IsUnlocked(ClientMetaGame.MetaPlayer);
				// The not-found marker shows when the requirements are met but no card is owned.
				// Otherwise only the missing episode and level hints appear, and a null from
				// GetMissingRequirement hides the level hint.
				unlockConditionNotFound.SetActive(unlocked);
				if (!unlocked)
				{
					bool episodeComplete = config.requirements.HasEpisodeUnlocked(ClientMetaGame.MetaPlayer);
					unlockConditionEpisode.SetActive(!episodeComplete);
					if (!episodeComplete)
						unlockConditionEpisodeText.Text = LocalizationManager.Instance.GetText("DF_EPISODE") + config.requirements.minEpisodeCompleted;
					string levelReq = config.requirements.GetMissingRequirement(ClientMetaGame.MetaPlayer);
					unlockConditionLevel.gameObject.SetActive(levelReq != null);
					if (levelReq != null)
						unlockConditionLevelText.Text = levelReq;
				}
				else
				{
					// With unlocked true, both calls evaluate to false and hide the hints.
					unlockConditionEpisode.SetActive(!unlocked);
					unlockConditionLevel.SetActive(!unlocked);
				}
			}
			else
			{
				if (hiddenCardImage != null)
					hiddenCardImage.gameObject.SetActive(false);
				if (hiddenCardCornerImage != null)
					hiddenCardCornerImage.gameObject.SetActive(false);

				foreach (RectTransform root in visibleRoots)
					root.gameObject.SetActive(true);

				// Kept so OnCardAttributesChanged and LoadHighResImage redraw in the same mode.
				lowResImage = loadLowResolution;
				this.simplified = simplified;

				AssignCardGraphic(card, loadLowResolution);
				cardName.Text = LocalizationManager.Instance.GetCardNameText(card.config);

				mana.Text = card.config.ManaCost.ToString();
				// The level shown is starLevel + 1: starLevel 2 gives "LVL 3", and a card with no
				// tech tree shows 1.
				SetLevelTexts(card.techTree != null ? card.techTree.starLevel + 1 : 1);

				if (!simplified)
				{
					description.gameObject.SetActive(LocalizationManager.Instance.HasCardDescriptionText(card.config));
					description.Text = card.description;
				}
				else
				{
					description.gameObject.SetActive(false);
				}


				hitBox.name = "Hitbox" + card.characterName;
			}

			// The self-assignment pushes the cached visibility to the level bar after the branches
			// above toggled its parts.
			levelBarVisible = levelBarVisible;

			if (onCardLoadedCallback != null && !loaded)
			{
				loaded = true;
				onCardLoadedCallback(this);
			}
		}

		/// <summary>
		/// The value is stored so LoadHighResImage can reapply it after SetCardData resets the
		/// amount widgets. A card with description text that is not simplified shows the amount in
		/// place of the description; otherwise the CardUIAmount badge is used.
		/// </summary>
		public void SetAmount(float amount)
		{
			this.amount = amount;
			bool hasCardInfo = LocalizationManager.Instance.HasCardDescriptionText(config);
			if (hasCardInfo && !simplified)
			{
				description.gameObject.SetActive(false);
				amountInDescription.gameObject.SetActive(true);
				amountCopies.gameObject.SetActive(false);
				amountInDescription.Text = CardItemUtil.AmountString(amount);
			}
			else
			{
				description.gameObject.SetActive(false);
				amountInDescription.gameObject.SetActive(false);
				amountCopies.gameObject.SetActive(true);
				amountCopies.Init(amount);
			}
		}

		protected virtual void SetLevelTexts(int levelAmount)
		{
			if (LevelTop != null)
				LevelTop.Text = "LVL " + levelAmount;
		}

		/// <summary>
		/// A material takes priority: the CardLayers component is added on demand and given the
		/// foil state read from the Card property. A sprite alone clears the material. With
		/// neither, the image is cleared and an error is logged.
		/// </summary>
		protected virtual void AssignCardGraphic(Card card, bool lowRes)
		{
			CardAsset cardAsset = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.CardAssets.GetCardAsset(card.config, lowRes, false, simplified);
			bool foiled = Card.foiled;

			if (cardAsset.Material != null)
			{
				image.material = cardAsset.Material;
				CardLayers cl = image.GetOrAddComponent<CardLayers>();
				cl.SetFoiled(image, foiled);
			}
			else if (cardAsset.Sprite != null)
			{
				image.sprite = cardAsset.Sprite;
				image.material = null;
			}
			else
			{
				image.sprite = null;
				image.material = null;
				Debug.LogError("Unassigned card graphics for " + card.config.NameKey);
			}
		}

		void OnCardAttributesChanged(Card card)
		{
			// Cards in the pool and messages about other cards are ignored. The redraw keeps the
			// current resolution and simplified modes.
			if (inPool || Card != card)
				return;

			SetCardData(Card, Card.config, lowResImage, simplified);
		}

		/// <summary>
		/// Non-null while a high-resolution load is pending. LoadHighResImage checks it after
		/// yielding, so clearing it in UnloadHighResolutionImage makes a pending load discard its
		/// result.
		/// </summary>
		public Coroutine loadHighResCoroutine;

		/// <summary>
		/// The coroutine runs on AssetManagement, so it has to be stopped there. Graphics are
		/// unloaded for this card's material in this object's scene, and the optional restore
		/// redraws at low resolution.
		/// </summary>
		public void UnloadHighResolutionImage(bool restoreLowResImage = false)
		{
			if (loadHighResCoroutine != null)
			{
				OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.StopCoroutine(loadHighResCoroutine);
				loadHighResCoroutine = null;
			}

			CardPopupUtility.UnloadGraphics(Card.config.Material, gameObject.scene.name);

			if (restoreLowResImage)
				SetCardData(Card, Card.config, true);
		}

		public void LoadHighResolutionImage()
		{
			// Restarts any earlier load. The coroutine lives on the singleton, so it keeps running
			// even if this object is disabled.
			if (loadHighResCoroutine != null)
				OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.StopCoroutine(loadHighResCoroutine);
			loadHighResCoroutine = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.StartCoroutine(LoadHighResImage());
		}

		public void RefreshTextComponents()
		{
			description.Dftc.Refresh();
			cardName.Dftc.Refresh();
			if (levelBar.levelBarText != null)
				levelBar.levelBarText.Dftc.Refresh();
		}

		internal void SetSelected(bool selected)
		{
			canvasGroup.alpha = selected ? CardBrowser.selectedCardOpacity : 1f;
		}

		/// <summary>
		/// Plays the effect on the description only when the "PowerLocked" stat exists and changed.
		/// </summary>
		public virtual IEnumerator LevelUp(CardStats cardStats)
		{
			CardStat stat = null;
			if (cardStats.TryGetValue("PowerLocked", out stat) && stat.HasChanged)
				LevelUpAnimation.LevelUpEffect(description.transform);

			yield break;
		}

		/// <summary>
		/// Null until SetAmount is called.
		/// </summary>
		float? amount;
		public LevelBarUI _levelBar;

		Coroutine levelBarAnimation;

		/// <summary>
		/// The card is captured first. After the bundles are prepared, the result applies only if
		/// this object still exists, the load was not cancelled and the same card is still shown.
		/// It then redraws at full resolution, broadcasts the image name and reapplies any stored
		/// amount. Without an asset config, only the handle is cleared.
		/// </summary>
		IEnumerator LoadHighResImage()
		{
			Card card = Card;
			AssetConfig config = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(Card.config.Image);

			if (config != null)
			{
				yield return OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.PrepareBundlesForAssets(
					new string[] { Card.config.Image });

				if (this != null && loadHighResCoroutine != null && card == Card)
				{
					SetCardData(Card, Card.config, false, simplified);
					Messenger<string>.Broadcast("HighResolutionCardLoaded", Card.config.Image);

					if (amount != null)
						SetAmount((float)amount);
					loadHighResCoroutine = null;
				}
			}
			else
			{
				loadHighResCoroutine = null;
			}
		}
	}
}
