/*
 * Defines a tutorial step that listens for level node clicks and finishes once a clicked slot's
 * number equals levelNumber.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class TutorialWaitLevelClickedDef : TutorialDef
	{
		public int levelNumber;
		
		private bool ready;
		
		protected override void ActivateInstantly()
		{
			Messenger<LevelSlot>.AddListener("OnLevelNodeClicked", LevelClickedHandler);
			
			DelegateRequirement requirement = new DelegateRequirement(IsReady);
			this.exitRequirements.Add(requirement);
		}
		
		private bool IsReady()
		{
			return ready;
		}
		
		public override void Finish ()
		{
			base.Finish ();
			// The listener added on activation is removed here, so clicks after the step ends no
			// longer reach this handler.
			Messenger<LevelSlot>.RemoveListener("OnLevelNodeClicked", LevelClickedHandler);
		}
		
		private void LevelClickedHandler(LevelSlot level)
		{
			// Clicks on other levels are ignored, and once ready is set it stays true.
			if ( level.levelNumberInt == levelNumber )
			{
				ready = true;
			}
		}
	}
}
