/*
 * Section header row for the season reward list. Data of true shows the collected-rewards text,
 * false shows the next-rewards text, and any non-bool data changes nothing.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PvPSeasonRewardTitle : ScrollListEntry
    {
        public DragonFireText title;

        public override void Init(object data)
        {
            if (data is bool)
            {
                bool collectedRewards = (bool)data;
                if (collectedRewards)
                {
                    title.Text = LocalizationManager.Instance.GetText("DF_COLLECTED_REWARDS", false);
                }
                else
                {
                    title.Text = LocalizationManager.Instance.GetText("DF_NEXT_REWARDS", false);
                }
            }
        }
    }
}
