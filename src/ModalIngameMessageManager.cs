using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    ///     Manages modal ingame messages, like Sam's memory dialog system.
    /// </summary>
    /// <remarks>
    /// Another, less important, difference is it dims the background
    ///  when a message is shown, while Message Group Manager does not.
    /// </remarks>
    public class ModalIngameMessageManager : MonoBehaviour
    {
        public ModalIngameMessagePopup messagePopupPrefabTemplate;

        public Canvas parentCanvas;

        private ModalIngameMessagePopup messagePopupPrefabInstance;

        private void OnEnable()
        {
            Messenger.AddListener("DisplayModalIngamePopup", DisplayMessagePopup);
            Messenger.AddListener("HideModalIngamePopup", HideMessagePopup);
        }

        private void OnDisable()
        {
            Messenger.RemoveListener("DisplayModalIngamePopup", DisplayMessagePopup);
            Messenger.RemoveListener("HideModalIngamePopup", HideMessagePopup);
        }

        private void Awake()
        {
            parentCanvas.enabled = false;
        }
        //  ======== PRESENTATION LOGIC ========  
        private void DisplayMessagePopup()
        {
            // Only one popup instance can exist, and the instance is never cleared here, so a
            // second display request is refused for good.
            if (messagePopupPrefabInstance != null)
            {
                Debug.LogError("A message is already displayed");
                return;
            }

            parentCanvas.enabled = true;

            messagePopupPrefabInstance = Instantiate(messagePopupPrefabTemplate);
            messagePopupPrefabInstance.transform.SetParent(parentCanvas.transform,false);
        }
        //  ========  UI EVENT FUNCTIONS ========  
        private void HideMessagePopup()
        {
            messagePopupPrefabInstance.SetClosingEnabled(true, OnPopupClosed);
        }

        private void OnPopupClosed()
        {
            parentCanvas.enabled = false;
            Messenger.Broadcast("OnModalIngameMessagePopupHidden");
        // Clears the active flag directly, because the modal path does not raise
        // OnMessageGroupEmpty.
        ClientMetaGame.MetaPlayer.ingameMessages.isIngameMessageActive = false;
        }
    }
}
