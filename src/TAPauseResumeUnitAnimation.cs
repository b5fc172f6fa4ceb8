/*
 * Tutorial action that finds a unit by card id on the team for playerSide. It sets the unit's
 * animation multiplier override to 0 when freeze is set or 1 otherwise, and shows or hides its
 * body per hideBody.
 */
using System;

using UnityEngine;

using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TAPauseResumeUnitAnimation : TABehaviour<TutorialPauseResumeUnitAnimationDef>
	{
	}

	[Serializable]
	public class TutorialPauseResumeUnitAnimationDef : TutorialDef
	{
		public Side playerSide;
		public int cardId;
		public bool freeze;
		public bool hideBody;

		protected override void ActivateInstantly()
		{
			Unit unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.FindUnit(cardId, GetTeamForSide(playerSide), false);

			if (unit != null)
			{
				CharacterAnimationHandler animationHandler = unit.animationHandler;
				animationHandler.animationMultiplierOverride = (freeze) ? 0 : 1;
				unit.HideBody(hideBody, false);
			}
		}

		private Team GetTeamForSide(Side side)
		{
			return (side == Side.Friendly) ? Team.PlayerA : Team.PlayerB;
		}
	}
}
