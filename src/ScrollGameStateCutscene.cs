/*
 * Holds play during a cutscene until the CutsceneCompleted message arrives, then pops itself.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class ScrollGameStateCutscene : GameState
	{
		public ScrollGameStateCutscene(BattleLogic logic) : base(logic)
		{
		}

		public override State CurrentState
		{
			get
			{
				return State.Cutscene;
			}
		}

		public override void StateStart()
		{
			Messenger.AddListener("CutsceneCompleted", CutsceneCompleted);
		}

		void CutsceneCompleted()
		{
			// The message is ignored unless the cutscene is the active state, so a late message
			// cannot pop a different state.
			if(SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.ActiveState.CurrentState != State.Cutscene)
			return;

			Logic.PopState();
		}

		public override void StateEnd()
		{
			Messenger.RemoveListener("CutsceneCompleted", CutsceneCompleted);
		}

		public override void Tick(float delta)
		{
		}

		public override bool UnitsWaiting()
		{
			return true;
		}
	}
}
