using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Ends the scroll level when triggered: the level counts as finished, and the battle states
	/// then give the win (or the result a win override asks for).
	/// </summary>
	[AddComponentMenu("Levels/Actions/FinishAction")]
	public class FinishAction : LevelAction
	{
		protected override void Run(ILevelTrigger trigger)
		{
			SingletonMonoBehaviour<ScrollBattleConfig>.Instance.finish = true;
		}
	}
}
