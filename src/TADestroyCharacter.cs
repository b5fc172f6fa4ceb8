/*
 * Tutorial action that looks up a unit by card id, optionally only among visible units, on the
 * team for playerSide. If a unit is found, it runs that unit's destroy handling; otherwise nothing
 * happens.
 */
using System;

using UnityEngine;

using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TADestroyCharacter : TABehaviour<TutorialDestroyCharacterDef>
	{
	}

	[Serializable]
	public class TutorialDestroyCharacterDef : TutorialDef
	{
		public Side playerSide;
		public int cardId;
		public bool onlyVisible;

		protected override void ActivateInstantly()
		{
			Unit unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.FindUnit(cardId, GetTeamForSide(playerSide), onlyVisible);
			if (unit != null)
			{
				unit.handler.HandleDestroy();
			}
		}

		/// <summary>
		/// Friendly maps to PlayerA and every other side to PlayerB.
		/// </summary>
		private Team GetTeamForSide(Side side)
		{
			return (side == Side.Friendly) ? Team.PlayerA : Team.PlayerB;
		}
	}
}
