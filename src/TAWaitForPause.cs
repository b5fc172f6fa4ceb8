/*
 * Defines a tutorial step that finishes when the game's pause state, read from Time.timeScale,
 * matches the pause field.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class TutorialWaitForPauseDef : TutorialDef
	{
		public bool pause = true;
		
		protected override void ActivateInstantly()
		{
			DelegateRequirement triggerRequirement = new DelegateRequirement(GameIsPaused);
			this.exitRequirements.Add(triggerRequirement);
		}
		
		private bool GameIsPaused()
		{
			// A zero time scale counts as paused; for example, with pause false and timeScale 1
			// the check gives true.
			return Time.timeScale != 0 == !pause;
		}
	}
	
	public class TAWaitForPause : TABehaviour<TutorialWaitForPauseDef>
	{	
	}
}
