namespace PrivoTro.DragonFire
{
    /// <summary>
    /// The phone's news app: the news InGameNewsManager holds, or those of the news configuration
    /// the phone was opened with.
    /// </summary>
    public class PhoneUIInGameNewsView : PhoneUIView
    {
        public InGameNews inGameNews;

        public override PhoneUIMenuState.View view
        {
            get { return PhoneUIMenuState.View.InGameNews; }
        }

        protected override string titleKey
        {
            get { return "DF_PHONE_UI_NEWS"; }
        }

        public override void Init(object param = null)
        {
            base.Init(param);
            InGameNewsConfiguration configuration = param as InGameNewsConfiguration;
            if (configuration != null)
            {
                inGameNews.Init(configuration);
            }
            else
            {
                inGameNews.Init();
            }
        }
    }
}
