/*
 * Initializes the hand deck once the battle handler reports that it is ready. The listener for
 * "BattleHandlerReady" is added in Awake and dropped on the first message, so deck.Init runs at
 * most once.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class IngameHUDLoader : MonoBehaviour
    {
        private const string HAND_DECK = "HandDeckUI";
        public HandDeck deck;
        private RectTransform rectTransform;

        // Awake is called when the script instance is being loaded.
        void Awake()
        {
            Messenger.AddListener("BattleHandlerReady", BattleHandlerReady);
        }

        void OnDestroy()
        {
            // Removes the listener if the object is destroyed before the message ever arrives.
            Messenger.RemoveListener("BattleHandlerReady", BattleHandlerReady);
        }

        void BattleHandlerReady()
        {
            Messenger.RemoveListener("BattleHandlerReady", BattleHandlerReady);
            LoadHandDeck();
        }

        void LoadHandDeck()
        {
            deck.Init();
        }
    }
}
