using System;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class TutorialWaitForGameStateDef : TutorialDef, IConstructableFromJsonAuto
	{
		/// <summary>
		/// Default waits for entering the Battle state; the step exits once HaveEnteredGameState
		/// for this state is met.
		/// </summary>
		public GameState.State gameState = GameState.State.Battle;
		
		protected override void ActivateInstantly()
		{
			// register the handler to wait for a state event
			TriggerRequirement triggerRequirement = new HaveEnteredGameState(gameState);
			this.exitRequirements.Add(triggerRequirement);
		}
	}
}
