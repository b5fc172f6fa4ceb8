/*
 * Shows the player's current stage for a level as "n/max", or a completed banner once max is
 * reached. A level with no stored data counts as stage 0, so it shows "1/15". The stored stage is
 * clamped to 0..maxStage: stored 3 shows "4/15", and stored 15 or higher shows the completed text.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PreBattleStageLevel : MonoBehaviour
    {
        public PreBattlePopup prebattlePopup;
        public DragonFireText levelText;
        public int maxStage = 15;

        public void Init(LevelConfig lvlConfig)
        {
            int stage = 0;
            if (ClientMetaGame.MetaPlayer.levelData.ContainsKey(lvlConfig.IntId))
	        {
                stage = UnityEngine.Mathf.Clamp(ClientMetaGame.MetaPlayer.levelData[lvlConfig.IntId].stage, 0, maxStage);
            }
            var maxLvl = maxStage;
            if (stage < maxStage)
            {
                levelText.Text = (stage + 1) + "/" + maxLvl;
            }
            else
            {
                levelText.Text = LocalizationManager.Instance.GetText("DF_STAGE_LEVEL_BANNER_COMPLETED", false);
            }
        }
    }
}
