/*
 * Shows a whole-number countdown in multiplayer and local PvP battles. A "BattleCountdown" message
 * calls StartCountdown, which sets the range. Update then subtracts the battle logic's delta time
 * each frame, shows the ceiling of the remaining time and plays a sound each time that number
 * changes.
 */
using UnityEngine;
namespace PrivoTro.DragonFire
{
    public class CountdownTimer : MonoBehaviour
    {
        public DragonFireText countdownText;
        float countdownTo = -1;
        float countdownFrom = -1;
        int lastValue = int.MaxValue;



        void Start()
        {
            countdownText.SetActive(false);
            // In every other mode the object turns itself off, so Update never runs.
            gameObject.SetActive(LevelLoader.gameSettings.Mode == GameMode.MultiPlayer || LevelLoader.gameSettings.Mode == GameMode.LocalPvp);
            if (GameManagers.Loaded)
            {
                if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer || LevelLoader.gameSettings.Mode == GameMode.LocalPvp)
                {
                    Messenger<float,float>.AddListener("BattleCountdown", StartCountdown);
                }
            }
        }


        void OnDestroy()
        {
            if (GameManagers.Loaded)
            {
                if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer || LevelLoader.gameSettings.Mode == GameMode.LocalPvp)
                {
                    Messenger<float, float>.RemoveListener("BattleCountdown", StartCountdown);
                }
            }
        }

        void Update()
        {
            // Runs until countdownFrom falls to countdownTo, which is one below the requested end,
            // so the end number itself is still shown.
            if (countdownFrom > countdownTo)
            {
                countdownFrom -= SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.deltaTime;

                // Ceiling: 4.3 seconds left shows 5; 4.0 shows 4.
                int value = Mathf.CeilToInt(countdownFrom);
                if (value != lastValue && countdownFrom != -1)
                {
                    lastValue = value;
                    // Values 10 down to 4 play one tick each, 3 to 1 play the three-two-one sound
                    // and 0 plays the end sound; values above 10 are silent.
                    if (10 >= value && value > 3)
                    {
                        DragonFireSound.PlaySoundEvent(this, "Play_PvP_CountdownOnce");
                    }
                    else if (value > 0)
                    {
                        DragonFireSound.PlaySoundEvent(this, "Play_PvP_Countdown321");
                    }
                    else if (value == 0)
                    {
                        DragonFireSound.PlaySoundEvent(this, "Play_PvP_CountdownEnd");
                    }
                }
                countdownText.Text = lastValue.ToString();
            }
            else
            {
                if (countdownText.activeInHierarchy)
                {
                    countdownText.SetActive(false);
                }
            }
        }


        void StartCountdown(float from, float to)
        {
            DragonFireSound.PlaySoundEvent(this, "Play_PvP_CountdownStart");
            countdownFrom = from;
            // Example: with to = 0, counting stops at -1, so the time in (-1, 0] shows 0 and plays
            // the end sound.
            countdownTo = to - 1;
            countdownText.SetActive(true);
            // Truncation equals the ceiling for a whole-number start, so the first frame does not
            // replay a number's sound.
            lastValue = (int)countdownFrom;
            countdownText.Text = lastValue.ToString();
        }
    }
}
