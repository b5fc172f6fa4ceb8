/*
 * Tutorial action that puts a card into play at an offset from a scene object. Character cards
 * become units, either created directly by the battle handler or spawned through the player. Other
 * card types are played through the power handler with the player's hero as caster and no delay.
 */
using System;

using PrivoTro.DragonFire;
using PrivoTro.DragonFire.PowerSystem;

using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TASpawnUnitNearby : TABehaviour<TutorialSpawnUnitNearbyDef>
	{
	}

	[Serializable]
	public class TutorialSpawnUnitNearbyDef : TutorialDef
	{
		public Side playerSide;
		public int cardId;
		public OverlayElement spawnAtUnit;
		public Vector3 positionOffsetFromUnit;
		public bool spawnWithBeam;

		protected override void ActivateInstantly()
		{
			GameObject go = spawnAtUnit.GetObject();
			Vector3 position = go.transform.position + positionOffsetFromUnit;

			// playerSide selects both the Player, via the local player, and the Team used for
			// creation and lookup.
			Player player = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.GetPlayerForSide(playerSide);
			// The card is taken from the player's deck when present, otherwise built fresh from
			// its config.
			Card card = player.FindCardFromDeck(cardId);

			if (card == null)
			{
				CardConfig cardConfig = CardConfigs.GetCardById(cardId);
				card = new Card(cardConfig);
			}

			if (card != null)
			{
				if (card.config.Type == CardType.Character)
				{
					if (spawnWithBeam)
					{
						SingletonMonoBehaviour<BattleField>.Instance.handler.CreateUnit(card, GetTeamForSide(playerSide), position);
					}
					else
					{
						player.SpawnCard(card, position, true, true);
					}

					// The freshly placed unit is found again by card id and team so it can be
					// tagged.
					Unit unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.FindUnit(cardId, GetTeamForSide(playerSide));
					unit.AddTag("IgnoreDublicates");
				}
				else
				{
					PowerHandler powerHandler = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.powerHandler;
					powerHandler.ActivatePlayCard(card, position, player.Hero, player, 0f);
				}
			}
			else
			{
				Debug.LogWarning("Could not find card with ID: " + cardId);
			}
		}

		private Team GetTeamForSide(Side side)
		{
			return (side == Side.Friendly) ? Team.PlayerA : Team.PlayerB;
		}
	}
}
