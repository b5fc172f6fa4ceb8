/*
 * Static access points shared app-wide: the Facebook manager is created on first use, the friend
 * manager when the class is initialized.
 */
namespace PrivoTro.DragonFire
{
	public class SocialManager
	{
		private static FacebookManager _mFacebookManager;
		public static FacebookManager Facebook
		{
			get
			{
				if (_mFacebookManager == null)
				{
					_mFacebookManager = new FacebookManager();
				}

				return _mFacebookManager;
			}
		}

		private static FriendManager _mFriendManager = new FriendManager();
		public static FriendManager FriendManager
		{
			get { return _mFriendManager;}
		}
	}
}
