/*
 * Builds and owns the per-scene state of a battle. On awake it listens for the "StartGame" message
 * and adds an FPS counter. On Start it takes the camera from BattleAreaBounds, creates the active
 * BattleMetaData, and obtains a BattleHandler, either from the static creation hook or by adding
 * an online or local handler component according to game mode. LoadLevel readies the handler if it
 * already exists, and Start readies it if a level object is already present, so either order
 * works. StartGame later pools character prefabs from every player's deck, which needs the
 * handler's Logic.
 */
using System;

using UnityEngine;

/// <summary>
/// The user of battle services requires a BattleField component
/// </summary>
namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Scene singleton: the static properties below read
    /// SingletonMonoBehaviour&lt;BattleField&gt;.Instance rather than any particular object.
    /// </summary>
    public class BattleField : SingletonMonoBehaviour<BattleField>
    {
        /// <summary>
        /// Optional static hook. When set, Start uses it instead of choosing a handler by game
        /// mode. Its result has PreSetup called on it straight away, so it must return a handler.
        /// </summary>
        public static Func<BattleField, BattleHandler> BattleHandlerCreationRequest;
        public PrefabPool prefabPool;

        public CharacterSpriteCache characterSpriteCache;

        public Camera battleCamera;

        public Transform battleAreaRoot;
        public Transform playersRoot;
        public Transform unitsRoot;

        public BattleAreaBounds battleAreaBounds;
        /// <summary>
        /// Assigned only in Start, so it stays null before Start and after an early return there.
        /// </summary>
        public BattleHandler handler { get; private set; }

        // For sorting battlefields visible at the same time
        public static int battleId { get; private set; }

        // Level backgrounds should be parented under this object
        private GameObject levelObject = null;

        // Item for performing gestures over units
        public UnitGestures unitGestures;

        public FPSCounter fpsCounter { get; private set; }

        public static bool isInBattle
        {
            get { return SingletonMonoBehaviour<BattleField>.Instance != null; }
        }

        public bool isScrollingBattle
        {
            // Reads the singleton instance, not this object, so it throws if no BattleField
            // exists.
            get { return SingletonMonoBehaviour<BattleField>.Instance.handler is ScrollBattleHandler; }
        }

        public static bool WorldFlipped = false;

        public float attackRangeZDiffFactor = 1f;

        /// <summary>
        /// Forwards to the meta player; Start replaces that object with a fresh BattleMetaData for
        /// the loaded level.
        /// </summary>
        public BattleMetaData battleData { get { return ClientMetaGame.MetaPlayer.activeBattleData; } }

        /// <summary>
        /// The listener added here is removed in OnDestroy so a destroyed battlefield does not
        /// receive later StartGame messages.
        /// </summary>
        protected override void OnAwake()
        {
            // Some messages are common across the Battle Mode (e.g. StartGame starts battle logic execution)
            Messenger<int>.AddListener("StartGame", StartGame);

            // add the FPS counter component
            fpsCounter = gameObject.AddComponent<FPSCounter>();
        }

        private void Start()
        {
            // reset the fps counter
            fpsCounter.Reset();

            battleAreaBounds = BattleAreaBounds.Instance;

            // When the inspector camera differs from the bounds camera, the old camera's object is
            // disabled and the bounds camera is used from then on.
            if (battleCamera != battleAreaBounds.battleCamera)
            {
                if (battleCamera != null) {
                    battleCamera.gameObject.SetActive(false);
                }
                battleCamera = battleAreaBounds.battleCamera;
            }

            // create the item for performing gestures over units
            unitGestures = new UnitGestures();

            Messenger.Broadcast("BattleLevelAssetsLoaded");

            // Without asset management the method stops here: handler stays null, so LoadLevel
            // will not call SetReady and the pools are not built.
            if (!AssetManagement.HasInstance)
            {
                Debug.Log("Asset bundles not yet loaded");
                return;
            }

            Debug.Log("Loaded battle scene, handler " + typeof(BattleField).Name + " instantiated");

            WorldFlipped = false;

            // Created before the handler is chosen, because the game-mode check below reads it
            // through battleData.
            ClientMetaGame.MetaPlayer.activeBattleData = new BattleMetaData(LevelLoader.gameSettings.Mode, LevelLoader.LevelName);
            if (BattleHandlerCreationRequest != null) {
                handler = BattleHandlerCreationRequest(this);
            }
            else {
				if (battleData.gameMode == GameMode.MultiPlayer) {
                    // Only multiplayer requests the sleep manager, but OnDestroy releases it in
                    // every case.
                    SleepManager.Request(this);
					handler = gameObject.AddComponent<OnlineBattleHandler>();
				} else {
					handler = gameObject.AddComponent<LocalBattleHandler>();
				}
            }
            // call the creation callback for the handler (local or online)
            handler.PreSetup(this);

            SetupPrefabPools();

            // LoadLevel ran first and found a level object, so the handler it could not ready then
            // is readied now.
            if (levelObject != null)
            {
                handler.SetReady();
            }
            Messenger.Broadcast("BattleHandlerReady", MessengerMode.REQUIRE_LISTENER);

            SetupBattlefieldDebug();
        }

        private void SetupBattlefieldDebug()
        {
            // Activate grid system
            if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
            {
                if (PlayerPrefs.GetInt("BATTLEFIELD_GRID", 0) > 0)
                {
                    float gridOffset = 0.5f;
                    DebugVisualization.AddLineVisualization(gameObject, new Vector3(10, 0, 0), new Vector3(-10, 0, 0), Color.white);
                    DebugVisualization.AddLineVisualization(gameObject, new Vector3(0, 10, 0), new Vector3(0, -10, 0), Color.white);
                    // Each i draws one line at +0.5·i and one at -0.5·i on both axes. For i = 1 to
                    // 14 that gives lines at ±0.5 through ±7, which is 56 lines plus the two axes.
                    for(int i = 1; i < 15; ++i)
                    {
                        for(int j = 0; j < 2; ++j)
                        {
                            float sign = j == 0 ? gridOffset : -gridOffset;

                            DebugVisualization.AddLineVisualization(gameObject, new Vector3(10, i * sign, 0), new Vector3(-10, i * sign, 0), Color.white);
                            DebugVisualization.AddLineVisualization(gameObject, new Vector3(i * sign, 10, 0), new Vector3(i * sign, -10, 0), Color.white);
                        }
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Messenger<int>.RemoveListener("StartGame", StartGame);

            SleepManager.Release(this);

            DragonFireSound.PostEvent("Resume_Battle", gameObject);
        }

        /// <summary>
        /// levelId is ignored; the message only triggers character pooling once players and decks
        /// exist.
        /// </summary>
        public void StartGame(int levelId)
        {
            SetupPoolForCharacterPrefabs();
        }

        // this projects a screen point onto the battlefield's XZ plane.
        public Vector3 ScreenPointToBattleFieldXZPlane(Vector2 sp, bool clampToBattleAreaBounds)
        {
            Ray ray = battleCamera.ScreenPointToRay(sp);

            // t is the distance along the ray to the y = 0 plane. For example, origin y = 10 and
            // direction y = -0.5 give t = 20.
            float t = -ray.origin.y / ray.direction.y;

            Vector3 result = ray.origin + t * ray.direction;
            
            if (clampToBattleAreaBounds)
            {
                // z is clamped first because the allowed x range depends on depth.
                // GetBattleAreaBounds returns that range as (min, max) for the clamped z.
                result.z = Mathf.Clamp(result.z, battleAreaBounds.frontBound, battleAreaBounds.backBound);

                Vector2 bounds = battleAreaBounds.GetBattleAreaBounds(result.z);

                result.x = Mathf.Clamp(result.x, bounds.x, bounds.y);
            }

            return result;
        }

        // the level is what used to be called battle
        public void LoadLevel(Level level)
        {
            // Static counter bumped on every call, even when no environment is loaded, so it keeps
            // counting across battlefield instances.
            ++battleId;

            // An environment is instantiated only when one is named, no level object exists yet,
            // and its name differs from the level id.
            if (!string.IsNullOrEmpty(level.environment) && 
                levelObject == null &&
                level.environment != level.LevelId)
            {
                GameObject loadedObject = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(level.environment, false);

                if (loadedObject == null)
                {
                    Debug.LogError("Failed to instantiate: " + level.environment);
                }
                else
                {
                    levelObject = GameObject.Instantiate(loadedObject);
                    // Placed just below the y = 0 plane that screen points are projected onto.
                    levelObject.transform.position = new Vector3(0, -0.0001f, 0);
                }
            }

            // Falls back to a scene object tagged "LevelBackgrounds"; if none exists levelObject
            // stays null, and a later Start will not call SetReady.
            if (levelObject == null)
            {
                // use either the newly created or a premade backround plane
                levelObject = GameObject.FindGameObjectWithTag("LevelBackgrounds");
            }

            if (!string.IsNullOrEmpty(level.ambience))
            {
                // The ambience event is posted on the camera's object.
                DragonFireSound.PostEvent(level.ambience, battleCamera.gameObject);
            }

            // Start already ran and built the handler, so the level being loaded is what completes
            // readiness.
            if (handler != null)
            {
                handler.SetReady();
            }
        }

        public GameObject GetLevel()
        {
            return levelObject;
        }

        private void SetupPrefabPools()
        {
            // Table of asset name and pool size; each entry is prewarmed in the prefab pool once,
            // from Start.
            var prefabList = new[]
            {
                new { assetName = "BloodSplatterSmallPowerFX", poolSize = 10 },
                new { assetName = "BloodSplatterMediumPowerFX", poolSize = 10 },
                new { assetName = "BloodSplatterPowerFX", poolSize = 10 },
                new { assetName = "FloatingText", poolSize = 6 },
                new { assetName = "HPBar", poolSize = 10 },
                new { assetName = "CardReadyHaloFXUI", poolSize = 5 },
                new { assetName = "CardReadyParticlesFXUI", poolSize = 5 },
                new { assetName = "CardGlow", poolSize = 6 },
                new { assetName = "ChargedPowerMeter", poolSize = 4 },
                new { assetName = "IconContainer", poolSize = 5 },
                new { assetName = "SlowdownIconEffect", poolSize = 5 },
                new { assetName = "AttackBoostIconEffect", poolSize = 5 },
                new { assetName = "BattlefieldPortrait2", poolSize = 6 },
                new { assetName = "CardPoofOncePowerFX", poolSize = 6 },
                new { assetName = "PlaceholderCharacter", poolSize = 4 },
                new { assetName = "HeroSummonBeamOnceFX", poolSize = 4 },
                new { assetName = "CharacterApparitionOnceFX", poolSize = 4 },
                new { assetName = "HeroSpellcastOnceFX", poolSize = 3 },
                new { assetName = "HeroAttackOnceFX", poolSize = 3 },
                new { assetName = "LightningTargetHitOnceFX", poolSize = 4 },
                new { assetName = "ChargeActivateOncePowerFX", poolSize = 6 },
                new { assetName = "HealthBarBreakFXUI", poolSize = 4 },
                new { assetName = "CratePoofFX", poolSize = 2 },
            };

            foreach (var item in prefabList)
            {
                prefabPool.SetupPool(item.assetName, item.poolSize);
            }
        }

        /// <summary>
        /// Needs handler.Logic, so it only works after Start has created the handler. For each
        /// card, every unit index gets a pool of size 1 for its in-game asset. Indexes with an
        /// empty asset name are skipped.
        /// </summary>
        public void SetupPoolForCharacterPrefabs()
        {
            foreach (var p in handler.Logic.players)
            {
                foreach (Card card in p.Value.GetDeck())
                {
                    for (int i = 0; i < card.config.unitCount; ++i)
                    {
                        string prefabName = card.config.GetIngameAsset(i);

                        if (String.IsNullOrEmpty(prefabName))
                        {
                            continue;
                        }

                        prefabPool.SetupPool(prefabName, 1);
                    }
                }
            }
        }
    }
}
