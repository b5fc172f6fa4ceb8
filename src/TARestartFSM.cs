/*
 * Resets a referenced tutorial FSM on activation, doing nothing when no FSM is assigned.
 */
namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Restarts another FSM
	/// </summary>
	public class TARestartFSM : TABehaviour<TutorialRestartFSMDef>
	{

	}

	[System.Serializable]
	public class TutorialRestartFSMDef : TutorialDef
	{
		public TutorialFSM resetFSM;
		
		override protected void ActivateInstantly()
		{
			if(resetFSM != null)
			{
				resetFSM.Reset();
			}
		}
	}
}
