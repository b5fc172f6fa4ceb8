using System.Collections;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// The phone's Facebook app: log in, share the game's link, invite to the game and look for
    /// Facebook friends, each answered by the Facebook manager; below, the friends' ranking by
    /// experience, the player among them.
    /// </summary>
    public class PhoneUIFacebookView : PhoneUIView
    {
        public string shareLink;
        public string shareTitle;
        public string shareDescription;
        public string inviteLink;
        public string inviteImage;
        public ScrollList friendList;

        public override PhoneUIMenuState.View view
        {
            get { return PhoneUIMenuState.View.Facebook; }
        }

        protected override string titleKey
        {
            get { return "DF_PHONE_UI_FACEBOOK"; }
        }

        public override void Init(object param = null)
        {
            base.Init(param);
            StopAllCoroutines();
            StartCoroutine(ShowFriends());
        }

        /// <summary>
        /// The ranking's entries are asked for one by one until it has none further; an entry
        /// whose block is still loading is asked for again a moment later.
        /// </summary>
        private IEnumerator ShowFriends()
        {
            PhoneUILeaderboard leaderboard = Singleton<PhoneUIData>.Instance.friendLeaderboard;
            friendList.Clear();
            friendList.SetState(ScrollList.ListState.Loading);
            for (int rank = 0; ; )
            {
                OnlineLeaderBoardEntry entry = leaderboard.GetEntry(rank);
                if (entry != null)
                {
                    friendList.AddListEntry(entry);
                    rank++;
                }
                else if (leaderboard.initialized && rank >= leaderboard.totalPlayers)
                {
                    break;
                }
                else
                {
                    yield return new UnityEngine.WaitForSeconds(0.5f);
                }
            }
        }

        public void LoginButton()
        {
            SocialManager.Facebook.LoginWithReadPermission(result =>
            {
                if (Facebook.Unity.FB.IsLoggedIn)
                {
                    SocialManager.Facebook.GetFacebookProfile();
                    SocialManager.Facebook.GetFacebookFriends();
                }
            });
        }

        public void ShareButton()
        {
            SocialManager.Facebook.ShareLink(shareLink, shareTitle, shareDescription);
        }

        public void InviteButton()
        {
            SocialManager.Facebook.AppInvite(inviteLink, inviteImage);
        }

        public void FriendsButton()
        {
            SocialManager.Facebook.GetFacebookFriends();
        }
    }
}
