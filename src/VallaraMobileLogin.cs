namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Queries the mobile account application installed on the device; the answers arrive through
	/// VallaraMobileEventManager. Without that application every query reports an error.
	/// </summary>
	public static class VallaraMobileLogin
	{
		public static void GetVallaraMobileAccounts(string applicationId)
		{
			VallaraMobileEventManager.OnAccountQueryError("no mobile account application for " + applicationId);
		}

		public static void GetLoginTicket(string accountId)
		{
			VallaraMobileEventManager.OnLoginError("no mobile account application for account " + accountId);
		}
	}
}
