/*
 * Defines a tutorial step that finishes when the meta player's tutorial status records the chosen
 * tutorial event as completed.
 */
using System;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class TutorialWaitForTutorialProgressDef : TutorialDef
	{
		public TutorialStatus.Event waitForStepComplete;
		
		protected override void ActivateInstantly()
		{
			DelegateRequirement triggerRequirement = new DelegateRequirement(CheckProgress);
			this.exitRequirements.Add(triggerRequirement);
		}
		
		private bool CheckProgress()
		{
			// None and Always count as already satisfied and skip the status lookup, so a step set
			// to either exits on its first check.
			if ( waitForStepComplete == TutorialStatus.Event.None || waitForStepComplete == TutorialStatus.Event.Always )
			{
				return true;
			}
			
			return ClientMetaGame.MetaPlayer.tutorialStatus.HasCompletedTutorial(waitForStepComplete);
		}
	}
	
	
	public class TAWaitForTutorialProgress : TABehaviour<TutorialWaitForTutorialProgressDef>
	{
	}
}
