/*
 * Replaces the top cards of the local player's hand with the configured cards and broadcasts each
 * card moved.
 */
using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialForceCardIntoHandDef : TutorialDef
	{
		public int[] cardId;

	    protected override void ActivateInstantly()
		{
			Player player = BattleField.Instance.handler.Logic.LocalPlayer;
			Hand hand = player.Hand;
			Deck deck = player.Deck;

			// One card leaves the top of the hand per configured id, so two ids send two cards
			// back to the deck; negative results are skipped.
			for(int i = 0; i < cardId.Length; i++) {
				int cardInHand = hand.GetFromTopAndRemove();
				if(cardInHand >= 0) {
					deck.Add(cardInHand);
					Messenger<int>.Broadcast("RemoveCardFromHand", cardInHand);
				}
			}
			
			foreach(int id in cardId) {
				hand.Add(id, false);
				deck.RemoveCard(id);
				Messenger<int>.Broadcast("AddCardToHand", id);
			}
	    }
	}
}
