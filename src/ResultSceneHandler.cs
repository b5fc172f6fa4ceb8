/*
 * On start, shows the battle outcome text and plays the victory or defeat sound. If there are no
 * results, only the font is set and no sound plays.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class ResultSceneHandler : MonoBehaviour
    {
        public Text battleResult;

        void Start()
        {
            battleResult.font = LocalizationManager.Instance.UnityFont;
            BattleResults results = ClientMetaGame.MetaPlayer.activeBattleData.results;
            if (results == null)
                return;
            bool victory = results.victory;
            // A named winner takes priority over the win or lose text. The sound still follows the
            // victory flag.
            if (results.winnerName != null)
                battleResult.text = results.winnerName + LocalizationManager.Instance.GetText("DF_RESULT_SCRREN_WINS");
            else
                battleResult.text = LocalizationManager.Instance.GetText((!victory) ? "DF_RESULT_SCRREN_LOSE" : "DF_RESULT_SCRREN_WIN");
            GetComponent<SoundPlayer>().PlaySoundEvent((!victory) ? "Play_Defeat" : "Play_Victory");
        }
    }
}
