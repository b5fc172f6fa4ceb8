/*
 * Defines a tutorial step that finishes once the local player's mana reaches a target: the current
 * maximum when maxMana is set, otherwise the fixed mana value.
 */
using System;

namespace PrivoTro.DragonFire
{
	public class TAWaitForMana : TABehaviour<TutorialWaitForManaDef>
	{
	}
	
	[Serializable]
	public class TutorialWaitForManaDef : TutorialDef
	{
		public float mana = 0;
		public bool maxMana = true;
		
		protected override void ActivateInstantly()
		{
			DelegateRequirement triggerRequirement = new DelegateRequirement(HasEnoughMana);
			this.exitRequirements.Add(triggerRequirement);
		}
		
		private bool HasEnoughMana()
		{
			Mana playerMana = BattleField.Instance.handler.Logic.LocalPlayer.Mana;
			
			// With maxMana set, the mana field is ignored and the cap is read again at each check.
			if ( maxMana )
			{
				return playerMana.CurrentMana >= playerMana.CurrentMaxMana;
			}
			else
			{
				return playerMana.CurrentMana >= mana ;
			}
		}
	}
}
