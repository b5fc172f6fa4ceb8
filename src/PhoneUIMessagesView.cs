namespace PrivoTro.DragonFire
{
    /// <summary>
    /// The phone's messages app: the threads the player has received, newest first; a thread
    /// touched ("PhoneUIOpenMessageThread") shows its messages under its title, and back returns
    /// to the threads.
    /// </summary>
    public class PhoneUIMessagesView : PhoneUIView
    {
        public PhoneUIMessageThreadList threadList;
        public PhoneUIMessageGroupList messageList;

        public override PhoneUIMenuState.View view
        {
            get { return PhoneUIMenuState.View.Messages; }
        }

        protected override string titleKey
        {
            get { return "DF_PHONE_UI_MESSAGES"; }
        }

        protected override void Awake()
        {
            // Because it listens from Awake until OnDestroy, the view opens a thread even when the
            // message comes while another view is shown.
            Messenger<IngameMessageThread>.AddListener("PhoneUIOpenMessageThread", OpenThread);
        }

        private void OnDestroy()
        {
            Messenger<IngameMessageThread>.RemoveListener("PhoneUIOpenMessageThread", OpenThread);
        }

        public override void Init(object param = null)
        {
            base.Init(param);
            // Init always returns to the thread list; Back relies on this to leave an open thread.
            messageList.gameObject.SetActive(false);
            threadList.gameObject.SetActive(true);
            threadList.Init();
        }

        private void OpenThread(IngameMessageThread thread)
        {
            threadList.gameObject.SetActive(false);
            messageList.gameObject.SetActive(true);
            messageList.Init(thread);
            SetTitle(thread.threadTitle);
        }

        public override void Back()
        {
            // Back from an open thread returns to the thread list. Only from the list does it
            // leave the app.
            if (messageList.gameObject.activeSelf)
            {
                Init();
            }
            else
            {
                base.Back();
            }
        }
    }
}
