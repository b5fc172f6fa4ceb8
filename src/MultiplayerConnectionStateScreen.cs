/*
 * Shows a screen while PvP play is paused and hides it on unpause, through static callbacks
 * subscribed in OnEnable and removed in OnDisable. In multiplayer mode with the NETWORK_LAG_SIM
 * preference above 0, it also writes local and general latency and the connection state into
 * labels every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class MultiplayerConnectionStateScreen : MonoBehaviour
    {
        public GameObject stateDisplayScreen;
        public Text localLatency;
        public Text remoteLatency;
        public Text stateDisplay;
        private PvPConnectionState connectionState;
        private bool viewEnabled;

        void Start()
        {
            // Decided once in Start; changing the preference later has no effect on this screen.
            viewEnabled = LevelLoader.gameSettings.Mode == GameMode.MultiPlayer && PlayerPrefs.GetInt("NETWORK_LAG_SIM", 0) > 0;
            stateDisplayScreen.gameObject.SetActive(false);
            this.localLatency.gameObject.SetActive(viewEnabled);
            this.remoteLatency.gameObject.SetActive(viewEnabled);
            this.stateDisplay.gameObject.SetActive(viewEnabled);
        }

        void OnEnable()
        {
            PvPPauseStateManager.OnPvPPauseCallbacks += display;
            PvPPauseStateManager.OnPvPUnpauseCallbacks += hide;
        }

		void Update()
		{
            if (viewEnabled)
            {
                if (this.connectionState == null)
                {
                    // Fetched lazily from the singleton on the first frame the labels are drawn.
                    this.connectionState = PvPConnectionState.Instance;
                }
                // Latency values are truncated to whole numbers.
                this.localLatency.text = ((int)this.connectionState.GetLocalLatency()).ToString();
                this.remoteLatency.text = ((int)this.connectionState.GetGeneralLatency()).ToString();
                this.stateDisplay.text = this.connectionState.state.ToString();
            }
		}

        void hide()
        {
            if (this.stateDisplayScreen != null)
            {
                stateDisplayScreen.gameObject.SetActive(false);
            }
        }

        void display()
        {
            if (this.stateDisplayScreen != null)
            {
                stateDisplayScreen.gameObject.SetActive(true);
            }
        }

        void OnDisable()
        {
            // Hidden before unsubscribing, so a pause screen does not stay up while no unpause
            // callback can reach it.
            this.hide();
            PvPPauseStateManager.OnPvPPauseCallbacks -= display;
            PvPPauseStateManager.OnPvPUnpauseCallbacks -= hide;
        }
    }
}
