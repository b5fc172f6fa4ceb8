/*
 * Debug controls for forcing a battle result. BattleCheats stores cheat settings in PlayerPrefs.
 * BattleWinLoseCheatButton shows itself only when cheats are allowed and switched on, and its
 * handlers write override flags on the ScrollBattleConfig singleton.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public static class BattleCheats
    {
        public enum WinLoseCheatState
        {
            Disabled = 0,
            Enabled = 1
        }

        const string DeckLevelCheatPref = "DeckStarSimulation";
        const string WinLoseCheatPref = "WinLoseCheat";
        const string LevelCheatPref = "LevelStarSimulation";

        public static int LevelStarLevel
        {
            // Reads 0 when nothing has been stored.
            get { return PlayerPrefs.GetInt(LevelCheatPref, 0); }
            set { PlayerPrefs.SetInt(LevelCheatPref, value); }
        }

        public static WinLoseCheatState WinLose
        {
            // With no stored value GetInt returns 0, which is Disabled.
            get { return (WinLoseCheatState)PlayerPrefs.GetInt(WinLoseCheatPref); }
            set { PlayerPrefs.SetInt(WinLoseCheatPref, (int)value); }
        }
    }

    public class BattleWinLoseCheatButton : MonoBehaviour
    {
        void Start()
        {
            // Stays hidden unless the build is a debug build or has cheats enabled, the WinLose
            // setting is Enabled, and a ScrollBattleConfig instance exists.
            bool disabled = true;

            if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
            {
                if (BattleCheats.WinLose == BattleCheats.WinLoseCheatState.Enabled)
                {
                    disabled = SingletonMonoBehaviour<ScrollBattleConfig>.Instance == null;
                }
            }

            gameObject.SetActive(!disabled);
        }

        public void Win()
        {
            // Win and Lose differ only in winOverride and both set finish; like GotoBoss, they
            // need the ScrollBattleConfig instance that Start checked for.
            SingletonMonoBehaviour<ScrollBattleConfig>.Instance.winOverride = true;
            SingletonMonoBehaviour<ScrollBattleConfig>.Instance.finish = true;
        }

        public void Lose()
        {
            SingletonMonoBehaviour<ScrollBattleConfig>.Instance.winOverride = false;
            SingletonMonoBehaviour<ScrollBattleConfig>.Instance.finish = true;
        }

        public void GotoBoss()
        {
            SingletonMonoBehaviour<ScrollBattleConfig>.Instance.onlyBosses = true;
        }
    }
}
