using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterTechTree()
		{
			EngineHost.RegisterScene("CardPopupScene", () => BuildCardPopupScene("CardPopupScene"));
			EngineHost.RegisterScene("TechTreeScene", () => BuildCardPopupScene("TechTreeScene"));
			EngineHost.RegisterScene("SimpleCardPopup", BuildSimpleCardPopup);
			EngineHost.RegisterAsset("CardUpgradeSlot", BuildCardUpgradeSlot);
			EngineHost.RegisterAsset("UI/LevelBar", BuildLevelBar);
		}

		/// <summary>
		/// One card looked at closely: the card (a copy of the animation template takes it from
		/// where it was touched), its title and text, stats and what the next upgrade adds, its
		/// copies toward the next star level, its place in the list swiped through, and the
		/// buttons to swipe, close and turn it over to its tech tree. The tech tree lies behind
		/// it on its own canvas: the star level, the evolve button, the notification of what is
		/// missing, and the button back to the card.
		/// </summary>
		private static void BuildCardPopupScene(string name)
		{
			GameObject canvas = Canvas(name);
			canvas.SetActive(false);
			canvas.GetComponent<Canvas>().worldCamera = new GameObject(name + "Camera").AddComponent<Camera>();
			Animator animator = canvas.AddComponent<Animator>();
			animator.runtimeAnimatorController = InAnimation();
			CardPopup popup = canvas.AddComponent<CardPopup>();
			popup.id = name;
			popup.parentStatesVisible = true;
			popup.cardCanvas = Child<Canvas>(canvas, "CardCanvas");
			popup.verticalCardContainer = Child<ScaleFitter>(canvas, "CardContainer");
			((RectTransform)popup.verticalCardContainer.transform).sizeDelta = new Vector2(600f, 840f);
			popup.cardPopupAnimation = Child<CardPopupAnimation>(popup.cardCanvas.gameObject, "CardAnimation");
			popup.cardPopupAnimation.cardPopupParticles = Child<CardPopupParticles>(popup.cardPopupAnimation.gameObject, "Particles");
			popup.cardPopupAnimation.cardPopupParticles.gameObject.SetActive(false);
			popup.cardAnimInCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			popup.cardInfo = Child<CardPopupInfo>(canvas, "Info");
			popup.cardInfo.titleText = Child<DragonFireText>(popup.cardInfo.gameObject, "Title");
			popup.cardInfo.specialText = Child<DragonFireText>(popup.cardInfo.gameObject, "Special");
			popup.cardStats = Child<CardPopupStats>(canvas, "Stats");
			popup.cardStats.statsText = Child<DragonFireText>(popup.cardStats.gameObject, "StatsText");
			popup.cardUpgrades = Child<CardPopupUpgrades>(canvas, "Upgrades");
			popup.cardUpgrades.upgradesRoot = popup.cardUpgrades.gameObject;
			popup.cardUpgrades.upgradesText = Child<DragonFireText>(popup.cardUpgrades.gameObject, "UpgradesText");
			popup.cardExperience = Child<CardPopupExperience>(canvas, "Experience");
			popup.cardExperience.duplicatesText = Child<DragonFireText>(popup.cardExperience.gameObject, "DuplicatesText");
			popup.cardExperience.fillImage = Child<Image>(popup.cardExperience.gameObject, "Fill");
			popup.cardCount = Child<CardPopupCardCount>(canvas, "Count");
			popup.cardCount.countText = Child<DragonFireText>(popup.cardCount.gameObject, "CountText");
			popup.leftButton = GameButton(canvas, "LeftButton", popup.Left);
			popup.rightButton = GameButton(canvas, "RightButton", popup.Right);
			popup.techtreeButton = (RectTransform)GameButton(canvas, "TechTreeButton", popup.OpenTechTree).transform;
			GameButton(canvas, "CloseButton", popup.Close);
			TechTreeCanvas(name + "TechTree");
			canvas.SetActive(true);
		}

		private static void TechTreeCanvas(string name)
		{
			GameObject canvas = Canvas(name);
			canvas.SetActive(false);
			canvas.AddComponent<Animator>().runtimeAnimatorController = InAnimation();
			TechTreeHandler handler = canvas.AddComponent<TechTreeHandler>();
			TechTreeAnimation animation = canvas.AddComponent<TechTreeAnimation>();
			animation.menu = (RectTransform)Child(canvas, "Menu").transform;
			handler.techTreeContainer = animation.techTreeContainer = (RectTransform)Child(canvas, "TechTreeContainer").transform;
			animation.techTree = (RectTransform)Child(animation.techTreeContainer.gameObject, "TechTree").transform;
			animation.techTree.sizeDelta = new Vector2(1800f, 900f);
			animation.horizontalGroup = animation.techTree.gameObject.AddComponent<HorizontalLayoutGroup>();
			handler.levelStar = Child<DragonFireText>(animation.techTree.gameObject, "LevelStar").transform;
			handler.slotFrameContainer = (RectTransform)Child(animation.techTree.gameObject, "SlotFrames").transform;
			handler.slotIconContainer = (RectTransform)Child(animation.techTree.gameObject, "SlotIcons").transform;
			handler.slotEffectTextContainer = (RectTransform)Child(animation.techTree.gameObject, "SlotEffectTexts").transform;
			handler.backgrounds = new[] { Child<Image>(animation.techTree.gameObject, "Background") };
			animation.techTreeImage = Child<Image>(canvas, "TechTreeImage");
			animation.techTreeImage.gameObject.SetActive(false);
			animation.cardFlipDuration = 0.5f;
			animation.cardAnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			GameButton(animation.menu.gameObject, "EvolveButton", canvas.AddComponent<TechTreeEvolve>().Evolve);
			GameButton(animation.menu.gameObject, "BackButton", handler.HandleBack);
			TechTreeNotification notification = Child<TechTreeNotification>(animation.menu.gameObject, "Notification");
			notification.descText = Child<DragonFireText>(notification.gameObject, "NotificationText");
			notification.displayTrans = Child(notification.gameObject, "Display").transform;
			notification.transitionAnim = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.3f, 1f), new Keyframe(2f, 1f), new Keyframe(2.3f, 0f));
			canvas.SetActive(true);
		}

		/// <summary>
		/// The bar under a card of the player's: its copies toward the next star level as "3/5"
		/// and a filling bar, or the full bar once it can evolve.
		/// </summary>
		private static GameObject BuildLevelBar()
		{
			GameObject go = new GameObject("LevelBar", typeof(RectTransform));
			LevelBarUI bar = go.AddComponent<LevelBarUI>();
			bar.levelBarProgress = (RectTransform)Child(go, "Progress").transform;
			bar.levelBarProgressFiller = Child<Image>(bar.levelBarProgress.gameObject, "ProgressFiller");
			bar.levelBarFull = (RectTransform)Child(go, "Full").transform;
			bar.levelBarFullFiller = Child<Image>(bar.levelBarFull.gameObject, "FullFiller");
			bar.levelBarText = Child<DragonFireText>(go, "LevelBarText");
			bar.levelBarTextAnimator = bar.levelBarText.gameObject.AddComponent<NumericTextAnimator>();
			bar.duration = 0.5f;
			bar.maxSubIntervalDuration = 0.2f;
			bar.animateToCurve = bar.fillCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			bar.pulseCurve = bar.firstPulseCurve = bar.lastPulseCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
			bar.pulseScaleSize = 1.2f;
			return go;
		}

		private static RuntimeAnimatorController InAnimation()
		{
			RuntimeAnimatorController controller = new RuntimeAnimatorController();
			controller.AddParameter("In", AnimatorControllerParameterType.Bool);
			controller.AddState("Shown", 0f);
			return controller;
		}

		/// <summary>
		/// One card shown over the screen, without its stats; a touch on it closes the popup. A
		/// wiggle and a banner under the card for the cards that come with one.
		/// </summary>
		private static void BuildSimpleCardPopup()
		{
			GameObject canvas = Canvas("SimpleCardPopup");
			canvas.SetActive(false);
			SimpleCardPopup popup = canvas.AddComponent<SimpleCardPopup>();
			popup.id = "SimpleCardPopup";
			popup.parentStatesVisible = true;
			popup.uiAnimation = canvas.AddComponent<UIPopupAnimation>();
			popup.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.3f, 1f));
			popup.wiggleController = Child<WiggleAnimationController>(canvas, "Wiggle");
			popup.banner = Child(canvas, "Banner");
			popup.bannerText = Child<DragonFireText>(popup.banner, "BannerText");
			canvas.SetActive(true);
		}

		/// <summary>
		/// The loot's list of cards that can be upgraded: a row per card in a scroll view, the
		/// title over them, or the text that says there is none.
		/// </summary>
		private static void UpgradeList(CardUpgradeHandler handler)
		{
			handler.gameObject.AddComponent<AsynchronousCardLoader>();
			handler.cardUpgradeItem = Resources.Load<GameObject>("CardUpgradeSlot").GetComponent<CardUpgradeSlot>();
			handler.levelUpText = Child<DragonFireText>(handler.gameObject, "LevelUpText");
			handler.noCardToLevelUpText = Child<DragonFireText>(handler.gameObject, "NoCardToLevelUpText");
			ScrollRect scroll = handler.cardList.gameObject.AddComponent<ScrollRect>();
			scroll.viewport = handler.cardList;
			scroll.content = handler.cardList;
			handler.scrollRectTool = handler.cardList.gameObject.AddComponent<ScrollRectTool>();
		}

		/// <summary>
		/// A row of the loot's upgrade list: the card in its container, tilting as the row moves;
		/// touched, the card opens in the card popup.
		/// </summary>
		private static GameObject BuildCardUpgradeSlot()
		{
			GameObject go = new GameObject("CardUpgradeSlot", typeof(RectTransform));
			CardUpgradeSlot row = go.AddComponent<CardUpgradeSlot>();
			row.rotationAnchor = (RectTransform)Child(go, "RotationAnchor").transform;
			row.slot = (RectTransform)Child(row.rotationAnchor.gameObject, "CardSlot").transform;
			row.image = Child<Image>(row.slot.gameObject, "Shadow");
			row.cardContainer = (RectTransform)Child(row.slot.gameObject, "CardContainer").transform;
			row.cardContainer.sizeDelta = new Vector2(200f, 280f);
			return go;
		}
	}
}
