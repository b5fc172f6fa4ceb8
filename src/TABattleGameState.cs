/*
 * Tutorial action that changes the battle logic's state stack: with push set it pushes gameState,
 * otherwise it pops the top state and gameState is ignored.
 */
using System;

namespace PrivoTro.DragonFire
{
	public class TABattleGameState : TABehaviour<TutorialBattleGameStateDef>
	{
	}

	[Serializable]
	public class TutorialBattleGameStateDef : TutorialDef
	{
		public GameState.State gameState;
		public bool push;

		protected override void ActivateInstantly()
		{
			if (push)
			{
				SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.PushState(gameState);
			}
			else
			{
				SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.PopState();
			}
		}
	}
}
