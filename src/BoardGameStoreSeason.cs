/*
 * Every frame, if a timer text is assigned, writes the PVP season's remaining time into it,
 * formatted by TimeStampToString.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class BoardGameStoreSeason : MonoBehaviour
    {
        [SerializeField]
        private DragonFireText timerText; 
           
        void Update()
        {
            if(timerText != null)
            {
                uint remainingTime = OnDemandSingletonMonoBehaviour<PVP>.Instance.season.data.GetRemainingTime();
                timerText.Text = TimeUtil.TimeStampToString(remainingTime);
            }
        }
    }
}
