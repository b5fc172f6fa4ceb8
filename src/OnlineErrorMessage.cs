namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The last error a backend request reported, with the server's message, for the error popups.
	/// </summary>
	public static class OnlineErrorMessage
	{
		private static RDVService.Error lastError = RDVService.Error.NoError;
		private static string lastMessage = string.Empty;

		public static void SetLastErrorMessage(RDVService.Error error, string message)
		{
			lastError = error;
			lastMessage = message ?? string.Empty;
		}

		public static RDVService.Error GetLastError()
		{
			return lastError;
		}

		public static string GetLastMessage()
		{
			return lastMessage;
		}

		public static void Reset()
		{
			lastError = RDVService.Error.NoError;
			lastMessage = string.Empty;
		}
	}
}
