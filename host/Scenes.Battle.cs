using System.Collections.Generic;
using PrivoTro.DragonFire;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterBattle()
		{
			// Every factory below makes a new object on each call, so no two requests share an
			// instance.
			EngineHost.RegisterScene("PreBattlePopup", BuildPreBattlePopup);
			EngineHost.RegisterScene("BattleScene", BuildBattleScene);
			EngineHost.RegisterAsset("LocalPlayerPrefab", () => new GameObject("LocalPlayer").AddComponent<Player>().gameObject);
			EngineHost.RegisterAsset("AIPlayerPrefab", () => new GameObject("AIPlayer").AddComponent<AIPlayer>().gameObject);
			EngineHost.RegisterAsset("SoundSettings", BuildSoundSettings);
			// All three projectile names build the same bare Projectile; only the registered name
			// tells them apart.
			foreach (string projectile in new[] { "ArrowProjectile", "BulletProjectile", "SparkProjectile" })
			{
				EngineHost.RegisterAsset(projectile, () => new GameObject("Projectile").AddComponent<Projectile>().gameObject);
			}
			EngineHost.RegisterAsset("HPBar", BuildHPBar);
			// These effects are empty objects with nothing on them.
			foreach (string effect in new[] { "HealthBarBreakFXUI", "CharacterApparitionOnceFX", "GenericSpellsOncePowerFX", "SpellReticle" })
			{
				EngineHost.RegisterAsset(effect, () => new GameObject("Effect"));
			}
			EngineHost.RegisterAsset("HeroAttackOnceFX", () => new GameObject("HeroAttack").AddComponent<ZapBeam>().gameObject);
			EngineHost.RegisterAsset("HeroSummonBeamOnceFX", () => new GameObject("HeroSummonBeam").AddComponent<ParticleBeamVFX>().gameObject);
			EngineHost.RegisterAsset("PlaceholderCharacter", BuildPlaceholderCharacter);
			EngineHost.RegisterAsset("CharCardUI", BuildCard<CharacterCardUI>);
			// The "WithFiller" names get exactly the same card as the plain names.
			EngineHost.RegisterAsset("CharCardUIWithFiller", BuildCard<CharacterCardUI>);
			EngineHost.RegisterAsset("SpellCardUI", BuildCard<SpellCardUI>);
			EngineHost.RegisterAsset("SpellCardUIWithFiller", BuildCard<SpellCardUI>);
			EngineHost.RegisterAsset("IconContainer", () => Canvas("IconContainer").AddComponent<IconContainer>().gameObject);
			EngineHost.RegisterAsset("Village", () => new GameObject("Village"));
			// Only HeroPrefab is built with hero set; the named units below get the boss entrance
			// instead of the phone casts.
			EngineHost.RegisterAsset("HeroPrefab", () => BuildUnit(true));
			foreach (string unit in new[] { "KnightFanCharPF", "ArcherFanCharPF", "CowboyAdvCharPF", "BrawlerGenCharPF", "RobotSciCharPF", "MysticMysCharPF", "BatMysCharPF" })
			{
				EngineHost.RegisterAsset(unit, () => BuildUnit(false));
			}
		}

		/// <summary>
		/// The level about to be played, its stage, and the button that starts the battle.
		/// </summary>
		private static void BuildPreBattlePopup()
		{
			PreBattlePopup popup = Popup<PreBattlePopup>("PreBattlePopup");
			popup.titleText = Child<DragonFireText>(popup.gameObject, "Title");
			popup.stageLevel = Child<PreBattleStageLevel>(popup.gameObject, "StageLevel");
			// The level child points back at its popup.
			popup.stageLevel.prebattlePopup = popup;
			popup.stageLevel.levelText = Child<DragonFireText>(popup.stageLevel.gameObject, "LevelText");
			GameButton(popup.gameObject, "PlayButton", popup.PlayButton);
			// Closing goes through the same handler as the back key.
			GameButton(popup.gameObject, "CloseButton", popup.OnBackKeyPressed);
		}

		private static void BuildBattleScene()
		{
			EventSystemObject();

			GameObject area = new GameObject("BattleArea");
			BattleAreaBounds bounds = area.AddComponent<BattleAreaBounds>();
			GameObject cameraRoot = new GameObject("CameraRoot");
			cameraRoot.transform.SetParent(area.transform, false);
			GameObject cameraObject = new GameObject("BattleCamera");
			// The MainCamera tag is what Camera.main looks for.
			cameraObject.tag = "MainCamera";
			cameraObject.transform.SetParent(cameraRoot.transform, false);
			// The camera sits 10 up and 28 back from the camera root, pitched 20 degrees down
			// towards the field.
			cameraObject.transform.localPosition = new Vector3(0f, 10f, -28f);
			cameraObject.transform.localRotation = Quaternion.Euler(20f, 0f, 0f);
			bounds.battleCamera = cameraObject.AddComponent<Camera>();
			bounds.battleCamera.fieldOfView = 60f;
			bounds.battleAreaLeftBound = Wall(area, "LeftBound");
			bounds.battleAreaRightBound = Wall(area, "RightBound");
			bounds.battleAreaFrontBound = Wall(area, "FrontBound");
			bounds.battleAreaBackBound = Wall(area, "BackBound");
			bounds.floor = new GameObject("Floor").transform;
			bounds.floor.SetParent(area.transform, false);
			GameObject playerArea = new GameObject("PlayerArea");
			playerArea.transform.SetParent(area.transform, false);
			bounds.playerArea = playerArea.AddComponent<PlayerAreaVisual>();
			GameObject focus = new GameObject("CameraFocus");
			// The focus object stays inactive while its components are added, so their Awake runs
			// only once both are present and focusCamera is set.
			focus.SetActive(false);
			focus.AddComponent<CameraFocus>().focusCamera = bounds.battleCamera;
			focus.AddComponent<FocusOnMessageEvents>();
			focus.SetActive(true);

			GameObject field = new GameObject("BattleField");
			field.AddComponent<PhysicsHandler>();
			field.AddComponent<TargetAcquirer>();
			field.AddComponent<PowerVisualizer>();
			field.AddComponent<BattleUnitHealthbars>();
			// MultiPlayer and LocalPvp get PvPBattleConfig, AsyncPVP gets LocalPvpBattleConfig,
			// and every other mode gets neither.
			if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer || LevelLoader.gameSettings.Mode == GameMode.LocalPvp)
			{
				field.AddComponent<PvPBattleConfig>();
			}
			else if (LevelLoader.gameSettings.Mode == GameMode.AsyncPVP)
			{
				field.AddComponent<LocalPvpBattleConfig>();
			}
			// BattleField goes on after the mode config, so the config is already there when its
			// Awake runs. The fields set below are in place by Start, not by that Awake.
			BattleField battleField = field.AddComponent<BattleField>();
			battleField.battleCamera = bounds.battleCamera;
			GameObject pool = new GameObject("PrefabPool");
			pool.transform.SetParent(field.transform, false);
			battleField.prefabPool = pool.AddComponent<PrefabPool>();
			battleField.characterSpriteCache = field.AddComponent<CharacterSpriteCache>();
			battleField.battleAreaRoot = area.transform;
			// Players and units are parented under the field, not under the battle area.
			battleField.playersRoot = new GameObject("Players").transform;
			battleField.playersRoot.SetParent(field.transform, false);
			battleField.unitsRoot = new GameObject("Units").transform;
			battleField.unitsRoot.SetParent(field.transform, false);

			BuildBattleMenu();
		}

		/// <summary>
		/// A character: a body with a skeleton that stands, walks, attacks (its "Attack" event
		/// lands the blow), is hit, dies and spawns; a shadow; the collider and physics body. The
		/// hero also poses in its outfit and casts the cards played from its phone; the others, as
		/// a level's boss, make an entrance (its "BossName" event shows the boss's name).
		/// </summary>
		private static GameObject BuildUnit(bool hero)
		{
			GameObject go = new GameObject("Unit");
			GameObject visualRoot = new GameObject("VisualRoot");
			visualRoot.transform.SetParent(go.transform, false);
			GameObject body = new GameObject("Body");
			body.transform.SetParent(visualRoot.transform, false);
			Mesh mesh = new Mesh();
			// The body is 1 wide and 2 tall with its base at the origin. This matches sourceHeight
			// 2, sourceRadius 0.5 and the capsule height of 2.
			mesh.vertices = new[] { new Vector3(-0.5f, 0f, 0f), new Vector3(-0.5f, 2f, 0f), new Vector3(0.5f, 2f, 0f), new Vector3(0.5f, 0f, 0f) };
			body.AddComponent<MeshFilter>().mesh = mesh;
			body.AddComponent<MeshRenderer>();
			SkeletonAnimation skeleton = body.AddComponent<SkeletonAnimation>();
			skeleton.skeletonDataAsset = UnitSkeleton(hero);
			// This runs after the asset is set, so the skeleton is built from it.
			skeleton.Reset();
			GameObject shadow = new GameObject("Shadow");
			shadow.transform.SetParent(go.transform, false);
			shadow.AddComponent<SpriteRenderer>();

			UnitData data = go.AddComponent<UnitData>();
			data.visualRoot = visualRoot;
			data.body = body;
			data.shadow = shadow;
			// The animation data is read from the skeleton after Reset.
			data.data = new UnitSerializableData { sourceHeight = 2f, sourceRadius = 0.5f, animations = new AnimationData(skeleton) };
			go.AddComponent<CharacterAnimationHandler>().skeletonAnimation = skeleton;
			// If the body height changes, the capsule height, the mesh and sourceHeight have to
			// change with it.
			go.AddComponent<CapsuleCollider>().height = 2f;
			go.AddComponent<CharacterPhysics>();
			return go;
		}

		private static SkeletonDataAsset UnitSkeleton(bool hero)
		{
			SkeletonDataAsset asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			// The Head bone at 1.6 and the Projectile bone at 0.4 across and 1.2 up both lie
			// within this height of 2.
			asset.height = 2f;
			asset.bones = new[]
			{
				new BoneForm { name = "root" },
				new BoneForm { name = "Head", parent = "root", y = 1.6f },
				new BoneForm { name = "Projectile", parent = "root", x = 0.4f, y = 1.2f },
			};
			asset.slots = new[] { new SlotForm { name = "Head", bone = "Head", attachment = "Head" } };
			List<AnimationForm> animations = new List<AnimationForm>
			{
				new AnimationForm { name = "Idle_Side", duration = 1f },
				new AnimationForm { name = "Walk_Side", duration = 0.8f },
				new AnimationForm { name = "Attack_Side", duration = 0.6f, events = new[] { new EventKeyForm { name = "Attack", time = 0.3f } } },
				new AnimationForm { name = "GotHit_Side", duration = 0.3f },
				new AnimationForm { name = "Death", duration = 0.8f },
				new AnimationForm { name = "Spawn", duration = 0.5f },
			};
			if (hero)
			{
				animations.Add(new AnimationForm { name = "Idle_Outfit", duration = 1f });
				// The cast clips follow the same pattern: each event fires at 0.3 s, halfway
				// through a 0.6 s clip.
				animations.Add(new AnimationForm { name = "Cast_Spell_Phone", duration = 0.6f, events = new[] { new EventKeyForm { name = "CastSpell", time = 0.3f } } });
				// This adds Cast_Card_Phone_Front, _Up, _Side and _Side_Left. Side_Left is a
				// separate clip, not a mirror of Side.
				foreach (string direction in new[] { "Front", "Up", "Side", "Side_Left" })
				{
					animations.Add(new AnimationForm { name = "Cast_Card_Phone_" + direction, duration = 0.6f, events = new[] { new EventKeyForm { name = "CastCard", time = 0.3f } } });
				}
			}
			else
			{
				// BossName fires 0.5 s into a 1.5 s entrance, one third of the way through.
				animations.Add(new AnimationForm { name = "BossEntrance", duration = 1.5f, events = new[] { new EventKeyForm { name = "BossName", time = 0.5f } } });
			}
			asset.animations = animations.ToArray();
			return asset;
		}

		/// <summary>
		/// A card as the hand shows it: its art, mana cost and name, a character's power and
		/// health, and the hit box a finger grabs it by.
		/// </summary>
		private static GameObject BuildCard<T>() where T : CardUI
		{
			// The card and its hit box are both 200 by 280, so the grab area covers exactly the
			// card.
			GameObject go = new GameObject("Card", typeof(RectTransform));
			((RectTransform)go.transform).sizeDelta = new Vector2(200f, 280f);
			go.AddComponent<CanvasGroup>();
			T card = go.AddComponent<T>();
			card.frontFace = (RectTransform)Child(go, "FrontFace").transform;
			card.image = Child<Image>(card.frontFace.gameObject, "Image");
			card.mana = Child<DragonFireText>(card.frontFace.gameObject, "Mana");
			card.cardName = Child<DragonFireText>(card.frontFace.gameObject, "Name");
			card.description = Child<DragonFireText>(card.frontFace.gameObject, "Description");
			card.amountInDescription = Child<DragonFireText>(card.frontFace.gameObject, "AmountInDescription");
			card.amountCopies = Amount(card.frontFace.gameObject, "AmountCopies");
			// The level bar prefab is loaded again for every card built.
			card.levelBarPrefab = Resources.Load<GameObject>("UI/LevelBar").GetComponent<LevelBarUI>();
			// Only character cards get power, health and level; on a spell card these stay unset.
			CharacterCardUI character = card as CharacterCardUI;
			if (character != null)
			{
				character.power = Child<DragonFireText>(card.frontFace.gameObject, "Power");
				character.health = Child<DragonFireText>(card.frontFace.gameObject, "Health");
				character.powerAnimator = character.power.gameObject.AddComponent<NumericTextAnimator>();
				character.healthAnimator = character.health.gameObject.AddComponent<NumericTextAnimator>();
				character.levelAnimator = Child<NumericTextAnimator>(card.frontFace.gameObject, "Level");
			}
			card.bouncer = Child<Animator>(go, "Bouncer");
			// Only the front face is listed as visible. The hidden art that LockedCardFace adds
			// hangs off the card root instead.
			card.visibleRoots = new[] { card.frontFace };
			card.hitBox = Child(go, "HitBox");
			((RectTransform)card.hitBox.transform).sizeDelta = new Vector2(200f, 280f);
			card.hitBox.AddComponent<CanvasGroup>();
			card.hitBox.AddComponent<Image>();
			LockedCardFace(card);
			return go;
		}

		/// <summary>
		/// The ghost of a unit that follows a card dragged over the field.
		/// </summary>
		private static GameObject BuildPlaceholderCharacter()
		{
			GameObject go = new GameObject("PlaceholderCharacter");
			GameObject unit = new GameObject("Unit");
			unit.transform.SetParent(go.transform, false);
			CharacterSprite ghost = go.AddComponent<CharacterSprite>();
			// The sprite sits under the Unit child, while particles and shadow sit on the root
			// beside it.
			ghost.sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
			ghost.sprite.transform.SetParent(unit.transform, false);
			ghost.particles = new GameObject("Particles");
			ghost.particles.transform.SetParent(go.transform, false);
			ghost.shadow = new GameObject("Shadow");
			ghost.shadow.transform.SetParent(go.transform, false);
			ghost.animator = go.AddComponent<Animator>();
			// The dragging and spawning materials are separate instances, so changing one leaves
			// the other as it is.
			ghost.draggingMaterial = new Material(Shader.Find("Sprites/Default"));
			ghost.spawningMaterial = new Material(Shader.Find("Sprites/Default"));
			return go;
		}

		private static GameObject BuildHPBar()
		{
			GameObject go = Canvas("HPBar");
			((RectTransform)go.transform).sizeDelta = new Vector2(300f, 40f);
			HealthBar bar = go.AddComponent<HealthBar>();
			bar.bar = (RectTransform)Child(go, "Bar").transform;
			bar.barImage = Child<Image>(bar.bar.gameObject, "Fill");
			bar.levelBar = (RectTransform)Child(go, "LevelBar").transform;
			bar.level = Child<TextMeshProUGUI>(bar.levelBar.gameObject, "Level");
			bar.colorizedImages = new[] { bar.barImage };
			// The empty array means there are no glowing images, rather than a null for the health
			// bar to meet.
			bar.damageGlowingImages = new Image[0];
			return go;
		}

		private static SoundSettings BuildSoundSettings()
		{
			SoundSettings settings = ScriptableObject.CreateInstance<SoundSettings>();
			// The curve is 1 at both keys, 25 and 75. With clamped ends it reads 1 at every value.
			settings.unitVolumeOnField = new AnimationCurve(new Keyframe(25f, 1f), new Keyframe(75f, 1f));
			// Both keys have tangents of 1, so the curve is the straight line y = x from 0 to 1;
			// for example, 0.5 gives 0.5.
			settings.unitSpeedUpCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			return settings;
		}

		private static Transform Wall(GameObject area, string name)
		{
			GameObject wall = new GameObject(name);
			wall.transform.SetParent(area.transform, false);
			// Each wall stands at the area's origin and is scaled 4 high.
			wall.transform.localScale = new Vector3(1f, 4f, 1f);
			return wall.transform;
		}

		private static void BuildBattleMenu()
		{
			GameObject canvas = Canvas("BattleCanvas");
			// An overlay canvas sits on the screen: one unit is one pixel from its bottom left.
			canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			BattleMenuState menu = canvas.AddComponent<BattleMenuState>();
			// The menu id is the same name the battle scene is registered under.
			menu.id = "BattleScene";
			menu.battleTimer = Child<Text>(canvas, "BattleTimer");
			menu.compatibilityWarning = Child<Text>(canvas, "CompatibilityWarning");
			menu.pauseButton = Button(canvas, "PauseButton", menu.Pause).gameObject;
			menu.opponentLeftMessage = Child<DragonFireText>(canvas, "OpponentLeftMessage");
			menu.opponentLeftBackground = Child<Image>(canvas, "OpponentLeftBackground");
			menu.playerBattleHealthBar = BattleHealthBar(canvas, "PlayerHealthBar", true);
			menu.opponentBattleHealthBar = BattleHealthBar(canvas, "OpponentHealthBar", false);
			menu.manaBarHandler = ManaBar(canvas);

			GameObject hand = Child(canvas, "HandDeck");
			RectTransform handRect = (RectTransform)hand.transform;
			// The hand sits 760 below the canvas centre and is 900 by 400, with the same 900 as
			// maxWidth.
			handRect.anchoredPosition = new Vector2(0f, -760f);
			handRect.sizeDelta = new Vector2(900f, 400f);
			HandDeck deck = hand.AddComponent<HandDeck>();
			hand.AddComponent<SoundPlayer>();
			deck.popupContainer = Child(canvas, "CardPopupContainer");
			// At scale 1 a 200-wide card spaced 220 apart leaves a 20 gap. At the active scale of
			// 1.2 the card is 240 wide and overlaps each neighbour by 10.
			deck.cardSpacing = 220f;
			deck.maxCardQueueTime = 1f;
			deck.circleCenterDist = 4f;
			deck.cardScale = 1f;
			deck.activeCardScale = 1.2f;
			deck.cardAnimInLen = 0.3f;
			deck.cardAnimOutLen = 0.3f;
			deck.maxWidth = 900f;
			canvas.AddComponent<IngameHUDLoader>().deck = deck;
			BuildMultiplayerScreens(canvas);
		}

		private static BattleHealthBarUI BattleHealthBar(GameObject canvas, string name, bool isPlayer)
		{
			GameObject go = Child(canvas, name);
			BattleHealthBarUI ui = go.AddComponent<BattleHealthBarUI>();
			ui.isPlayer = isPlayer;
			ui.playerName = Child<DragonFireText>(go, "PlayerName");
			ui.opponentName = Child<DragonFireText>(go, "OpponentName");
			GameObject portrait = Child(go, "Portrait");
			ui.mask = Child<Image>(portrait, "Mask");
			ui.character = Child<Image>(portrait, "Character");
			BattleHealthBar bar = Child<BattleHealthBar>(go, "Bar");
			ui.healthBar = bar;
			bar.healthBarFill = Child<Image>(bar.gameObject, "Fill");
			bar.playerHealthText = Child<DragonFireText>(bar.gameObject, "PlayerHealthText");
			bar.opponentHealthText = Child<DragonFireText>(bar.gameObject, "OpponentHealthText");
			// One mark a section: the hero's crate shows three before it breaks.
			for (int section = 0; section < 3; section++)
			{
				// This creates the marks SectionBreak0, SectionBreak1 and SectionBreak2.
				bar.closeX.Add(Child(bar.gameObject, "SectionBreak" + section));
			}
			return ui;
		}

		private static ManaBarHandler ManaBar(GameObject canvas)
		{
			GameObject go = Child(canvas, "ManaBar");
			ManaBarHandler mana = go.AddComponent<ManaBarHandler>();
			go.AddComponent<DebugManaIncreaseHandler>();
			mana.manaFiller = Child<Image>(go, "ManaFiller");
			mana.manaChargeFiller = Child<Image>(go, "ManaChargeFiller");
			mana.barsContainer = Child(go, "Bars").transform;
			// The bars container starts with a single Bar child.
			Child(mana.barsContainer.gameObject, "Bar");
			mana.manaText = Child<DragonFireText>(go, "ManaText");
			mana.maxManaText = Child<DragonFireText>(go, "MaxManaText");
			mana.manaBarFillingPaticles = Child<ParticleSystem>(go, "FillingParticles");
			mana.manaBarAccelerationFillingPaticles = Child<ParticleSystem>(go, "AccelerationFillingParticles");
			mana.manaBarCompleteExplosion = Child<ParticleSystem>(go, "CompleteExplosion");
			mana.manaBarEnergyGainExplosion = Child<ParticleSystem>(go, "EnergyGainExplosion");
			mana.accelerationManaBatteryVFX = Child<ParticleSystem>(go, "ManaBattery");
			return mana;
		}
	}
}
