/*
 * Plays out a fake matchmaking sequence in offline mode and then loads a battle. The coroutine
 * switches the game to LocalPvp and broadcasts two MatchMakingStatusChanged messages a few seconds
 * apart. It then builds the opponent from stored JSON and registers the opponent's cards for asset
 * loading before the level loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    // This is for testing server like flow in the offline game
    public class MockMultiplayerConnector:MonoBehaviour
    {
        private void Start()
        {
            StartCoroutine(MockConnectionSequence());
        }

        private IEnumerator MockConnectionSequence()
        {
            LevelLoader.gameSettings.Mode = GameMode.LocalPvp;
            
            // This code is the mock requesting opponent from connecter
            yield return new WaitForSeconds(1f);
            Messenger<MultiplayerConnector.MatchMakingState>.Broadcast("MatchMakingStatusChanged", MultiplayerConnector.MatchMakingState.RunRoomSearch);

            yield return new WaitForSeconds(2f);
            Messenger<MultiplayerConnector.MatchMakingState>.Broadcast("MatchMakingStatusChanged", MultiplayerConnector.MatchMakingState.MatchFound);

            yield return new WaitForSeconds(2f);
            var opponentMetaplayer = new MetaPlayer();
            opponentMetaplayer.FromJSON(LocalPvpBattleHandler.opponentMetaplayer);

            // An opponent without a Hero card gets one using the local player's Hero card id. The
            // local Hero card must exist, or the line below throws.
            if (opponentMetaplayer.FindCardByNameKey("Hero") == null)
            {
                var emptyBossCard = new CardSerializedData { cardId = ClientMetaGame.MetaPlayer.FindCardByNameKey("Hero").config.Id };
                opponentMetaplayer.Cards.Add(emptyBossCard.getCard());
            }

            // A set collapses duplicate cards, so each card id is passed to the loader only once.
            var cards = new HashSet<int>();
            foreach (Card card in opponentMetaplayer.Cards)
            {
                cards.Add(card.config.Id);
            }
            AssetBundleLoader.SetAdditionalCards(cards);
            AssetBundleLoader.SetAdditionalAssetsFromMetaPlayer(opponentMetaplayer);

            // Normal LoadBattle() flow from main menu
            LevelLoader.LoadBattleLevel("MP_LavaPool");
        }
    }
}
