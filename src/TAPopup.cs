namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Opens a popup to a specified menu state
	/// </summary>
	public class TAPopup : TABehaviour<TutorialPopupDef>
	{

	}
	
	[System.Serializable]
	public class TutorialPopupDef : TutorialDef
	{
		public string popup;
		
		override protected void ActivateInstantly ()
		{
			// The fsm is passed with the push, pushed over the current topmost state.
			MenuManager.instance.Push(popup, MenuManager.instance.GetTopmostState(), null, false, fsm);
		}
	}
}
