/*
 * Defines a tutorial step that finishes once the meta player's deck sticker amount reaches the
 * configured amount. With the default amount of zero, any non-negative count passes.
 */
using System;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class TutorialWaitForStickersCountDef : TutorialDef, IConstructableFromJsonAuto
	{
		public int amount = 0;
	
		protected override void ActivateInstantly()
		{
			DelegateRequirement triggerRequirement = new DelegateRequirement(HasEnoughStickersApplied);
			this.exitRequirements.Add(triggerRequirement);
		}
		
		private bool HasEnoughStickersApplied()
		{
			return ClientMetaGame.MetaPlayer.GetDeckStickerAmount() >= amount;	
		}
	}
	
	public class TAWaitForStickersCount : TABehaviour<TutorialWaitForStickersCountDef>
	{
	}
}
