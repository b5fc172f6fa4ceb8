/*
 * Waits for game settings from the GameSettingsLoaded message and, once no menu transition or
 * level loading is active, hands them to LevelLoader to load the battle level.
 */
using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
    public class LoadListener : MonoBehaviour
    {
        private GameSettings settings;

        void Awake()
        {
            Messenger<GameSettings>.AddListener("GameSettingsLoaded", GameSettingsLoaded);
        }

        void OnDestroy()
        {
            Messenger<GameSettings>.RemoveListener("GameSettingsLoaded", GameSettingsLoaded);
        }

        void Update()
        {
            // LoadListener serves now only as marginal to load the battle level
            if (settings != null && !MenuManager.IsDoingTransition(false) && !MenuManager.isLevelLoadingActive)
            {
                // The settings stay stored after this call, so the check is made again on every
                // later frame.
                LevelLoader.LoadBattleLevel(settings);
            }
        }

        private void GameSettingsLoaded(GameSettings settings)
        {
            this.settings = settings;
        }
    }
}
