/*
 * Subscribes to the scroll-view snap message for as long as the component exists. When the snapped
 * transform is the PvP target, it broadcasts a request for the hero to walk to a configured index.
 * Button handlers load the multiplayer connect scene or the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class BoardGameStoreManager : MonoBehaviour
	{
        /// <summary>
        /// Static price shared across instances; the PvP pack UI writes the player's unlock price
        /// into it and passes it to its refresh button.
        /// </summary>
        public static StoreProduct.ProductPrice cardPackUnlockPrice;

        public Transform pvpVisibleTarget;
        public int heroTargetWalkIndex;

        void Start()
        {
            Messenger<Transform>.AddListener("OnScrollViewSnap", ScolledToView);
		}

        private void OnDestroy()
        {
            Messenger<Transform>.RemoveListener("OnScrollViewSnap", ScolledToView);
        }

        void ScolledToView(Transform target)
        {
            if(pvpVisibleTarget == target) {
                Messenger<int>.Broadcast("AsyncHeroWalkToTarget", heroTargetWalkIndex);
            }
        }

        public void StartPVPBattle()
        {
            LevelLoader.LoadMultiplayerConnectScene();
        }

        public void Return()
        {
            LevelLoader.LoadMainMenu();
        }

    }
}
