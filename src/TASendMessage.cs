namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Sends a Message using the Messenger system in Unity. Done as a TABehaviour so you can do stuff in a sequential manner
	/// </summary>
	public class TASendMessage : TABehaviour<TutorialMessageDef>
	{
	}

	[System.Serializable]
	public class TutorialMessageDef : TutorialDef
	{
		public string message;

		override protected void ActivateInstantly()
		{
			// Broadcast with no arguments; listeners match on the message string.
			Messenger.Broadcast(message);
		}
	}
}
