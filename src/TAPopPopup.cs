namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Closes the topmost menu state
	/// </summary>
	public class TAPopPopup : TABehaviour<TutorialPopPopupDef>
	{

	}
	
	[System.Serializable]
	public class TutorialPopPopupDef : TutorialDef
	{
		override protected void ActivateInstantly ()
		{
			// Pops whatever state is on top, whichever popup that is.
			MenuManager.instance.Pop (MenuManager.instance.GetTopmostState (), null);
		}
	}
}
