/*
 * Shows a waiting overlay while a PvP match waits for the other player and hides it once both have
 * joined, using static start-state events. OnExit leaves the match by disconnecting from Photon
 * and loading "MapScene".
 */
using UnityEngine;
using ExitGames.Client.Photon;

namespace PrivoTro.DragonFire
{
    public class MultiplayerWaitScreen : MonoBehaviour
    {
        public RectTransform waitScreenRoot;

        void Awake()
        {
            if (GameManagers.Loaded)
            {
                // The overlay starts visible only in multiplayer mode, and this is decided only
                // when GameManagers are loaded.
                this.waitScreenRoot.gameObject.SetActive(LevelLoader.gameSettings.Mode == GameMode.MultiPlayer);
            }
        }

        void OnEnable()
        {
            PvPGameStateStarting.OnWaitingForOtherPlayer += display;
            PvPGameStateStarting.OnBothPlayersJoined += hide;
        }

        void hide()
        {
            waitScreenRoot.gameObject.SetActive(false);
        }

        void display()
        {
            waitScreenRoot.gameObject.SetActive(true);
        }

        void OnDisable()
        {
            PvPGameStateStarting.OnWaitingForOtherPlayer -= display;
            PvPGameStateStarting.OnBothPlayersJoined -= hide;
        }

        public void OnExit()
        {
            PhotonNetwork.Disconnect();
            LevelLoader.LoadScene("MapScene");
        }
    }
}
