/*
 * Drives the loading of a scrolling battle from its level scene. Start picks the level name, asks
 * the meta server to load it, waits for level loading to end, adds the battle scene, and waits for
 * its BattleAreaBounds singleton before starting the battle with the battle camera disabled. The
 * StartGame message turns the camera back on, and GameSettingsLoaded stores settings in
 * LevelLoader. When a ScrollBattleConfig exists, Start gathers every required card's assets and
 * sound banks and starts the bundle loader; those banks are unloaded on destroy unless the
 * application is quitting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PrivoTro.DragonFire {
    public class ScrollBattleLoader : MonoBehaviour {

        [Tooltip("Use field to override the level name")]
        public string overrideLevelName;
        private bool applicationIsQuitting;

        private HashSet<string> assets = new HashSet<string>();
        private HashSet<string> soundBanks = new HashSet<string>();

        public void Awake() {
            Messenger<int>.AddListener ("StartGame", OnGameStart);
            Messenger<GameSettings>.AddListener ("GameSettingsLoaded", OnGameSettings);
        }

        IEnumerator Start() {
            // An empty or null override falls back to the name of the scene this object belongs
            // to.
            LevelLoader.LevelName = !string.IsNullOrEmpty(this.overrideLevelName) ? overrideLevelName : this.gameObject.scene.name;

            MetaServer.Instance.LoadLevel(LevelLoader.LevelName);
            DragonFireSound.PlaySoundEvent(this, "BattleStart_Sounds_reset");
            while (MenuManager.isLevelLoadingActive)
            {
                yield return null;
            }
            LevelLoader.LoadSceneAdditive ("BattleScene", false);

            // Polls once a frame until the battle scene's BattleAreaBounds singleton exists,
            // because the next line dereferences it.
            while (SingletonMonoBehaviour<BattleAreaBounds>.Instance == null) {
                yield return null;
            }
            SingletonMonoBehaviour<BattleAreaBounds>.Instance.battleCamera.enabled = false;
            OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.StartBattle();
            if (SingletonMonoBehaviour<ScrollBattleConfig>.Instance != null) {
                float battleDelay = 2.0f;
                yield return new WaitForSeconds(battleDelay);

                foreach (CardRequirementInfo cardInfo in SingletonMonoBehaviour<ScrollBattleConfig>.Instance.requiredCards) {
                    CardConfig cardConfig = CardConfigs.GetCardById(cardInfo.cardId);
                    if (cardConfig != null) {
                        // The assets and soundBanks sets are filled in place, and being sets they
                        // hold each name once even when cards share banks.
                        cardConfig.GetAllRequiredBattleAssets(assets, soundBanks, cardInfo.isBoss);
                    }
                }
                AssetBundleLoader.requiredSoundBanks.UnionWith(soundBanks);
                MenuManager.instance.assetBundleLoader.Load();
            }
        }

        protected virtual void OnApplicationQuit()
        {
            applicationIsQuitting = true;
        }

        protected void OnDestroy()
        {
            Messenger<int>.RemoveListener("StartGame", OnGameStart);
            Messenger<GameSettings>.RemoveListener("GameSettingsLoaded", OnGameSettings);
            // Skipped while quitting, once OnApplicationQuit has set the flag.
            if (!applicationIsQuitting)
            {
                foreach (string soundBankName in soundBanks)
                {
                    SoundBankCache.Unload(soundBankName, true);
                }
            }
        }

        private void OnGameStart(int arg1) {
            SingletonMonoBehaviour<BattleAreaBounds>.Instance.battleCamera.enabled = true;
        }

        private void OnGameSettings(GameSettings settings)
        {
            LevelLoader.gameSettings = settings;
        }
    }
}
