/*
 * Makes opponent-team units run away on activation: every opponent unit when cardId is 0 or below,
 * otherwise only units whose card config id matches. Each chosen unit gets pathfinding overridden,
 * the Invincible tag, changed body settings, a raised max speed and the RunAway state.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Makes the specified opponent units, or all of them, run away while invincible
	/// </summary>
	public class TAOpponentsRunAway : TABehaviour<TutorialSetOpponentRunAwayDef>
	{
	}

	[System.Serializable]
	public class TutorialSetOpponentRunAwayDef : TutorialDef
	{
		[Tooltip("if 0 or below, all unit will escape")]
		public int cardId;
		
		protected override void ActivateInstantly()
		{
			bool isAll = this.cardId <= 0;
			foreach (Unit unit in SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.units.Values)
			{
				// Only units on the opponent player's team are considered, so friendly units are
				// never changed.
				if (unit.team == SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.OpponentPlayer.Team)
				{
					if (isAll || unit.card.config.Id == this.cardId)
					{
						// Ensure its not killed early.
						unit.overridePathfinding = true;
						unit.AddTag(StringHash.Invincible);
						unit.RunAway();
                        unit.unitBody.kinematic = false;
						unit.unitBody.totem = false;
						unit.ScrollLevelMaxSpeed(3);
						unit.unitBody.enablePlaneCollisions = false;
						unit.SetState(Unit.State.RunAway, false);
					}
				}
			}
		}
	}
}
