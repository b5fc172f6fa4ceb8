namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Removes a current Child FSM from the fsm's children
	/// </summary>
	public class TARemoveFSM : TABehaviour<TutorialRemoveSubFsmDef>
	{
	}

	[System.Serializable]
	public class TutorialRemoveSubFsmDef : TutorialDef
	{
		public string id;
		
		override protected void ActivateInstantly()
		{
			// Only children of this step's own fsm are affected.
			fsm.RemoveChild(id);
		}
	}
}
