using System.Collections;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// The phone's statistics app: the statistics are read from the server each time it opens,
    /// then each visible statistic of PhoneUIStatsAdapter shows its name and amount.
    /// </summary>
    public class PhoneUIStatsView : PhoneUIView
    {
        public ScrollList statsList;

        public override PhoneUIMenuState.View view
        {
            get { return PhoneUIMenuState.View.Stats; }
        }

        protected override string titleKey
        {
            get { return "DF_PHONE_UI_STATS"; }
        }

        public override void Init(object param = null)
        {
            base.Init(param);
            StopAllCoroutines();
            StartCoroutine(ShowStats());
        }

        private IEnumerator ShowStats()
        {
            PhoneUIStatistics statistics = Singleton<PhoneUIData>.Instance.statistics;
            statsList.Clear();
            statsList.SetState(ScrollList.ListState.Loading);
            statistics.Refresh();
            while (!statistics.loaded)
            {
                yield return null;
            }

            foreach (PhoneUIStatsAdapter.Stat stat in PhoneUIStatsAdapter.Stats())
            {
                if (stat.visible)
                {
                    statsList.AddListEntry(new Pair<string, string>(LocalizationManager.Instance.GetText(stat.OASIS), stat.amount.ToString()));
                }
            }
        }
    }
}
