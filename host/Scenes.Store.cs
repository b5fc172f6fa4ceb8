using System.Collections.Generic;
using PrivoTro.DragonFire;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterStore()
		{
			EngineHost.RegisterScene("DailyShopScene", BuildDailyShopScene);
			EngineHost.RegisterScene("CardPackStoreScene", BuildCardPackStoreScene);
			EngineHost.RegisterAsset("CardPackStoreRow", BuildCardPackStoreRow);
			EngineHost.RegisterScene("CardPackPopupScene", BuildCardPackPopupScene);
			EngineHost.RegisterAsset("UI/CardPackCard", BuildCardPackCard);
			EngineHost.RegisterAsset("CardPackGodRaysFXUI", BuildGodRays);
			EngineHost.RegisterAsset("CardNormalSparklesFXUI", () => new GameObject("Effect"));
			EngineHost.RegisterAsset("RevealCardGlow", () => new GameObject("Glow", typeof(RectTransform)));
			RegisterShop();
		}

		/// <summary>
		/// The village's shop: the top bar, the daily offers, the time until they change, the
		/// button that refreshes them and the button on to the card pack store.
		/// </summary>
		private static void BuildDailyShopScene()
		{
			EventSystemObject();
			GameObject canvas = Canvas("DailyShopScene");
			DailyShopUIMenuState state = canvas.AddComponent<DailyShopUIMenuState>();
			state.id = "DailyShopState";
			canvas.AddComponent<TopMenuConfig>().topMenu = BuildTopMenu(canvas);
			DailyShop shop = Child<DailyShop>(canvas, "DailyShop");
			shop.menuState = state;
			Serialized(shop, "itemList", Child(shop.gameObject, "ItemList").transform);
			Serialized(shop, "itemPrefab", Resources.Load<GameObject>("UI/DailyShopItem").GetComponent<DailyShopItem>());
			shop.buyPopup = BuyPopup(canvas);
			Child<DragonFireText>(canvas, "DailyShopItemTimer").gameObject.AddComponent<DailyShopItemTimer>();
			GameButton(canvas, "DailyShopRefreshButton", shop.Refresh);
			state.packShopButton = GameButton(canvas, "CardPackStoreButton", shop.OpenPackStore);
		}

		/// <summary>
		/// The card pack store over the shop: a row for each of its categories (packs, coins,
		/// cash) in a scroll view, shown once the three are loaded, the rewarded-ad pack's button
		/// and cooldown, the wallet's button (hidden until the wallet is shown) and the button back.
		/// </summary>
		private static void BuildCardPackStoreScene()
		{
			EventSystemObject();
			GameObject canvas = Canvas("CardPackStoreScene");
			CardPackStoreHandler store = canvas.AddComponent<CardPackStoreHandler>();
			store.id = "CardPackStoreScene";
			canvas.AddComponent<TopMenuConfig>().topMenu = BuildTopMenu(canvas);
			ScrollRect scroll = Child<ScrollRect>(canvas, "Rows");
			scroll.viewport = (RectTransform)scroll.transform;
			scroll.content = (RectTransform)Child(scroll.gameObject, "Content").transform;
			store.cardRowsRoot = scroll.content;
			store.scroller = scroll.gameObject.AddComponent<ScrollRectTool>();
			store.loadingRoot = (RectTransform)Child(canvas, "Loading").transform;
			store.watchAdButton = GameButton(canvas, "WatchAdButton", store.OnWatchVideoAdClick).gameObject;
			store.cardPackAdsTimer = Child<DragonFireText>(canvas, "CardPackAdsTimer");
			store.walletInfoButton = GameButton(canvas, "WalletInfoButton", store.OnWalletInfoPressed).gameObject;
			store.walletInfoButton.SetActive(false);
			GameButton(canvas, "StoreBackButton", store.HandleBack);
		}

		/// <summary>
		/// A row of the card pack store: its name and its tiles, a pack tile for packs and a
		/// card tile for coins and cash.
		/// </summary>
		private static GameObject BuildCardPackStoreRow()
		{
			GameObject go = new GameObject("CardPackStoreRow", typeof(RectTransform));
			CardPackStoreRow row = go.AddComponent<CardPackStoreRow>();
			row.rowName = Child<DragonFireText>(go, "RowName");
			row.itemsRoot = (RectTransform)Child(go, "Items").transform;
			CardPackStorePack pack = StoreTile<CardPackStorePack>("CardPackStorePack");
			pack.productName = Child<DragonFireText>(pack.gameObject, "ProductName");
			CardPackStoreCard card = StoreTile<CardPackStoreCard>("CardPackStoreCard");
			row.productMappings = new[]
			{
				new CardPackStoreRow.StoreProductMapping { category = StoreConstants.Category.CardPacks, productTemplate = pack },
				new CardPackStoreRow.StoreProductMapping { category = StoreConstants.Category.SoftCurrency, productTemplate = card },
				new CardPackStoreRow.StoreProductMapping { category = StoreConstants.Category.HardCurrency, productTemplate = card },
			};
			return go;
		}

		/// <summary>
		/// A store tile: its picture, description and price button.
		/// </summary>
		private static T StoreTile<T>(string name) where T : CardPackStoreProduct
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			T tile = go.AddComponent<T>();
			tile.productImage = Child<Image>(go, "ProductImage");
			tile.productDescription = Child<DragonFireText>(go, "ProductDescription");
			tile.priceObj = Child<ProductPriceComponent>(go, "Price");
			tile.priceObj.coinButton = PriceButton(tile.priceObj.gameObject, "CoinPriceButton");
			tile.priceObj.hardCurrencyButton = PriceButton(tile.priceObj.gameObject, "CashPriceButton");
			tile.priceObj.iapButton = PriceButton(tile.priceObj.gameObject, "InAppPriceButton");
			tile.priceObj.OnButtonClicked.AddPersistentListener(tile, "Buy");
			return tile;
		}

		/// <summary>
		/// The pack opening over the store: the pack's skeleton (shown, torn open, moved aside,
		/// dealing up to five cards), the row of the pack's cards that a touch turns one by one,
		/// and the background whose touch collects them once all are shown.
		/// </summary>
		private static void BuildCardPackPopupScene()
		{
			EventSystemObject();
			CardPackPopup popup = Popup<CardPackPopup>("CardPackPopupScene");
			GameObject canvas = popup.gameObject;
			canvas.GetComponent<Canvas>().worldCamera = new GameObject("CardPackCamera").AddComponent<Camera>();
			canvas.AddComponent<TouchEventsRegister>();
			Child<Image>(canvas, "Background").gameObject.AddComponent<ClickBackground>().cardPackPopup = popup;
			popup.cardItemPrefab = Resources.Load<GameObject>("UI/CardPackCard").GetComponent<SwipeElement>();

			GameObject pack = Child(canvas, "PackOpening");
			PackOpeningController controller = pack.AddComponent<PackOpeningController>();
			popup.packController = controller;
			controller.skeletonAnimation = Child<SkeletonAnimation>(pack, "Pack");
			controller.skeletonAnimation.gameObject.AddComponent<MeshRenderer>();
			controller.skeletonAnimation.skeletonDataAsset = PackSkeleton();
			controller.skeletonAnimation.initialSkinName = "PackSkin";
			controller.bagBone = UtilityBone(controller.skeletonAnimation.gameObject, "Bag");
			controller.bagBoneTransform = controller.bagBone.transform;
			controller.allCardsBone = UtilityBone(controller.skeletonAnimation.gameObject, "Cards");
			CardPackBoneController bones = pack.AddComponent<CardPackBoneController>();
			bones.allCardsBoneFollow = controller.allCardsBone;
			bones.allCardsBoneOverride = UtilityBone(controller.skeletonAnimation.gameObject, "CardsOverride");
			for (int i = 1; i <= 5; i++)
			{
				UtilityBone(bones.allCardsBoneFollow.gameObject, "Card" + i);
				UtilityBone(bones.allCardsBoneOverride.gameObject, "Card" + i);
			}
			bones.scaleLerpCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			bones.positionLerpCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			bones.replaceSpinePercentage = 0.5f;
			SwipeController swipe = Child<SwipeController>(canvas, "Cards");
			swipe.swipeControllerData = swipe.gameObject.AddComponent<SwipeControllerData>();
			swipe.swipeControllerData.zoomCurve = new AnimationCurve(new Keyframe(0f, 0f));
			swipe.swipeControllerData.offsetCurve = new AnimationCurve(new Keyframe(0f, 0f));
			controller.realCardsParent = swipe.transform;
			controller.outsideCanvasCardsParent = new GameObject("CardsOutsideCanvas").transform;
		}

		/// <summary>
		/// The pack's skeleton: its four parts, the pack, its tear, its inside and five card
		/// slots, and the pack skin holding the tear's and the inside's art.
		/// </summary>
		private static SkeletonDataAsset PackSkeleton()
		{
			SkeletonDataAsset data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			List<SlotForm> slots = new List<SlotForm> { new SlotForm { name = "Pack" }, new SlotForm { name = "Pack_Tear" }, new SlotForm { name = "Pack_Inside" } };
			List<AttachmentForm> art = new List<AttachmentForm>
			{
				new AttachmentForm { slot = "Pack_Tear", name = "Pack_Tear_Skin", type = AttachmentType.mesh },
				new AttachmentForm { slot = "Pack_Inside", name = "Pack_Inside_Skin" },
			};
			for (int i = 1; i <= 5; i++)
			{
				slots.Add(new SlotForm { name = "Card" + i, attachment = "Card" + i + "_Skin" });
				art.Add(new AttachmentForm { slot = "Card" + i, name = "Card" + i + "_Skin", width = 200f, height = 280f });
			}
			data.slots = slots.ToArray();
			data.skins = new[] { new SkinForm { name = "PackSkin", attachments = art.ToArray() } };
			data.animations = new[] { new AnimationForm { name = "Part1" }, new AnimationForm { name = "Part2" }, new AnimationForm { name = "Part3" }, new AnimationForm { name = "Part4" } };
			return data;
		}

		private static SkeletonUtilityBone UtilityBone(GameObject parent, string name)
		{
			SkeletonUtilityBone bone = new GameObject(name).AddComponent<SkeletonUtilityBone>();
			bone.transform.SetParent(parent.transform, false);
			bone.boneName = name;
			return bone;
		}

		/// <summary>
		/// A card of the opened pack in the swipe row: its back, the place its card or item is
		/// shown, its rarity and the amount owned.
		/// </summary>
		private static GameObject BuildCardPackCard()
		{
			GameObject go = new GameObject("CardPackCard", typeof(RectTransform));
			((RectTransform)go.transform).sizeDelta = new Vector2(400f, 560f);
			go.AddComponent<SwipeElement>();
			CardFlipController card = Child<CardFlipController>(go, "Card");
			card.gameObject.AddComponent<Animator>();
			card.background = Child<Image>(card.gameObject, "CardBack").gameObject;
			card.content = (RectTransform)Child(card.gameObject, "Content").transform;
			card.rarityText = Child<DragonFireText>(card.gameObject, "RarityText");
			card.ownedAmountText = Child<DragonFireText>(card.gameObject, "OwnedAmountText");
			return go;
		}

		/// <summary>
		/// The rays over the pack while it is torn: their masked picture, the magic particles
		/// along the tear and the flares.
		/// </summary>
		private static GameObject BuildGodRays()
		{
			GameObject go = new GameObject("GodRays");
			GodRaysMask rays = go.AddComponent<GodRaysMask>();
			rays.GodRaysRenderer = go.AddComponent<MeshRenderer>();
			rays.GodRaysRenderer.sharedMaterial = new Material(Shader.Find("GodRays"));
			rays.magicParticles = new GameObject("MagicParticles").AddComponent<ParticleSystem>();
			rays.magicParticles.transform.SetParent(go.transform, false);
			rays.flares = new Transform[3];
			for (int i = 0; i < rays.flares.Length; i++)
			{
				rays.flares[i] = new GameObject("Flare" + i).transform;
				rays.flares[i].SetParent(go.transform, false);
			}
			return go;
		}
	}
}
