/*
 * Shows the player's level, a progress bar toward the next level and an "xp/needed" text. These
 * are set directly on creation and on level-up messages, and animated over animationDuration
 * seconds when experience is gained. fillAmount and xpAmount hold the values last shown, so a new
 * animation starts where the previous one stopped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class PlayerExperienceDisplay : MonoBehaviour
    {
        public DragonFireText targetDisplayText;
        public DragonFireText experienceText;
        public Image targetFill;
        /// <summary>
        /// When true, every update path returns early, so the display keeps its scene values.
        /// </summary>
        public bool ignoreLevelUpMessage;
        private Coroutine coroutineFill;
        private Coroutine coroutineText;
        private float fillAmount;
        private int xpAmount;
        public float animationDuration = 1.0f;
        

        private void Awake()
        {
            Messenger<int>.AddListener("CardPopupExperienceGained", OnExperienceGained);
            Messenger.AddListener("NewKidLevelUp", RefreshInventoryAmount);
            // Fills the display at once, so it is correct before any message arrives.
            RefreshInventoryAmount();
        }

        private void OnDestroy()
        {
            Messenger<int>.RemoveListener("CardPopupExperienceGained", OnExperienceGained);
            Messenger.RemoveListener("NewKidLevelUp", RefreshInventoryAmount);
        }
        
        private void RefreshInventoryAmount()
        {
            // With no player yet there is nothing to show, and the stored values stay unchanged.
            if (ClientMetaGame.MetaPlayer == null)
                return;
            if (ignoreLevelUpMessage)
                return;
                
            int xp = ClientMetaGame.MetaPlayer.Experience;
            int level = ClientMetaGame.MetaPlayer.Level;
            
            if (targetDisplayText != null)
                targetDisplayText.Text = string.Empty + level;
            
            if (targetFill != null)
            {
                // The stored value becomes the start point of the next gain animation.
                fillAmount = PlayerConfig.experienceConfig.GetPlayerProgressToNextLevel(level, xp);
                targetFill.fillAmount = fillAmount;
            }

            if (experienceText != null)
            {
                int xpNeeded = PlayerConfig.experienceConfig.GetExperienceNeededToAdvance(level);
                xpAmount = PlayerConfig.experienceConfig.GetPlayerProgressToNextLevelAmount(level, xp);
                experienceText.Text = xpAmount + "/" + xpNeeded;
            }
        }

        private void OnExperienceGained(int experienceGained)
        {
            if (ignoreLevelUpMessage)
                return;
                
            int level = ClientMetaGame.MetaPlayer.Level;
            int xp = ClientMetaGame.MetaPlayer.Experience;

            // Player values are read after the gain. If the gain crosses a level, the target is
            // the progress within the new level, so the bar can animate downward.
            float to = PlayerConfig.experienceConfig.GetPlayerProgressToNextLevel(level, xp);
            
            // A stopped fill leaves fillAmount at its mid-way value, which becomes the new start.
            if(coroutineFill != null)
                StopCoroutine(coroutineFill);
            coroutineFill = StartCoroutine(OnExperienceGainingFill(fillAmount, to));

            int xpNeeded = PlayerConfig.experienceConfig.GetExperienceNeededToAdvance(level);
            int xpToShow = PlayerConfig.experienceConfig.GetPlayerProgressToNextLevelAmount(level, xp);
            
            if(coroutineText != null)
                StopCoroutine(coroutineText);
            // Starts from the count last shown, by either the refresh or an interrupted animation.
            coroutineText = StartCoroutine(OnExperienceGainingText(xpAmount, xpToShow, xpNeeded));
        }

        IEnumerator OnExperienceGainingFill(float from, float to)
        {
            float initialTime = Time.time;
            float prog = 0f;

            // The loop writes the exact target value on the frame prog reaches 1 and then ends;
            // Clamp01 stops prog from going past 1.
            while (prog < 1)
            {
                prog = Mathf.Clamp01((Time.time - initialTime)  / animationDuration );
                // For example, with animationDuration 1 and a fill from 0.2 to 0.6, the bar shows
                // 0.4 after 0.5 s.
                targetFill.fillAmount = fillAmount = Mathf.Lerp(from, to, prog);
                yield return null;
            }
        }
        
        IEnumerator OnExperienceGainingText(float from, float to, int xpNeeded)
        {
            float initialTime = Time.time;
            float prog = 0f;

            while (prog < 1)
            {
                prog = Mathf.Clamp01((Time.time - initialTime) / animationDuration);
                // The cast truncates. From 10 to 25 at prog 0.5 gives 17.5, shown as 17; the final
                // frame at prog 1 shows 25 exactly.
                xpAmount = (int)Mathf.Lerp(from, to, prog);
                experienceText.Text = xpAmount + "/" + xpNeeded;
                yield return null;
            }
        }
    }
}
