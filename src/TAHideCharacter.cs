/*
 * Tutorial action that shows or hides the body of every battle unit whose character name starts
 * with the configured card's character name, on both teams.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TAHideCharacter : TABehaviour<TutorialHideCharacterDef>
	{
	}

	[Serializable]
	public class TutorialHideCharacterDef : TutorialDef
	{
		public Side playerSide;
		public int cardId;
		public bool hide;

		protected override void ActivateInstantly()
		{
			CardConfig card = CardConfigs.GetCardById(cardId);

			BattleLogic logic = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic;
			bool allTeams = true;
			string characterName = card.characterName;
			// Prefix matching lets one card id affect several units whose names share that start.
			// A null character name matches nothing, so no unit changes.
			foreach (KeyValuePair<int, Unit> pair in logic.units)
			{
				Unit unit = pair.Value;
				// characterName may be null for some tutorial cards
				if (characterName != null && unit.card.config.characterName.StartsWith(characterName))
				{
					if (allTeams || unit.team == logic.LocalTeam)
					{
						unit.HideBody(hide, false);
					}
				}
			}
		}

		private Team GetTeamForSide(Side side)
		{
			return (side == Side.Friendly) ? Team.PlayerA : Team.PlayerB;
		}
	}
}
