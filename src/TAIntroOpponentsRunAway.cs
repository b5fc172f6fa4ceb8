using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Switches the battle so it advances to the next level
	/// </summary>
	public class TAIntroOpponentsRunAway : TABehaviour<TutorialIntroOpponentsRunAwayDef>
	{
	}

	[System.Serializable]
	public class TutorialIntroOpponentsRunAwayDef : TutorialDef
	{
		/// <summary>
		/// This cardId is not read here; every activation simply switches the battle to the
		/// advance-level state.
		/// </summary>
		[Tooltip("if 0 or below, all unit will escape")]
		public int cardId;

		protected override void ActivateInstantly()
		{
			// Ends the current level from tutorial script, regardless of which units are still
			// alive.
			SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.SwitchState(GameState.State.AdvanceLevel);
		}
	}
}
