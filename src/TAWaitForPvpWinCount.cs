/*
 * Defines a tutorial step that finishes once the PVP player's win count reaches the count given by
 * the card pack reward.
 */
using System;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class TutorialWaitForPvpWinCountDef : TutorialDef
	{
		protected override void ActivateInstantly()
		{
			DelegateRequirement triggerRequirement = new DelegateRequirement(HasWinCount);
			this.exitRequirements.Add(triggerRequirement);
		}
		
		private bool HasWinCount()
		{
			// Both values are read at call time rather than stored when the step is activated.
			return PVP.Instance.player.data.winCount >= PVP.Instance.cardPackReward.GetWinCount();
		}
	}
	
	
	public class TAWaitForPvpWinCount : TABehaviour<TutorialWaitForPvpWinCountDef>
	{
	}
}
