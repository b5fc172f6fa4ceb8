/*
 * Lazily created singleton that freezes game time while the local PvP connection is poor. It
 * subscribes to connection state changes once, in its constructor. On entering LocalPoor it sets
 * Time.timeScale to 0 and fires the pause callbacks; on leaving LocalPoor it sets the scale back
 * to 1 and fires the unpause callbacks.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
    public class PvPPauseStateManager {
        private static PvPPauseStateManager _instance;
        public delegate void OnPvPPauseStateDelegate();
        public static OnPvPPauseStateDelegate OnPvPPauseCallbacks = delegate { };
        public static OnPvPPauseStateDelegate OnPvPUnpauseCallbacks = delegate { };
        public double timeAhead = 0;

        private PvPPauseStateManager () {
            PvPConnectionState.OnStateChangedCallbacks += this.ConnectionStateChangeHandler;
        }

        public static PvPPauseStateManager Instance 
        {
            get 
            {
                if (_instance == null) 
                    _instance = new PvPPauseStateManager ();
                return _instance;
            }
        }

        /// <summary>
        /// A change between two states that are both not LocalPoor does nothing. Unpause always
        /// sets the scale to 1, not to whatever it was before the pause.
        /// </summary>
        private void ConnectionStateChangeHandler(PvPConnectionState.ConnectionState prev, PvPConnectionState.ConnectionState next) {
            if (next == PvPConnectionState.ConnectionState.LocalPoor) {
                Pause ();
            } else if (prev == PvPConnectionState.ConnectionState.LocalPoor) {
                Unpause ();
            }
        }

        private void Pause() {
            Time.timeScale = 0;
            OnPvPPauseCallbacks ();
        }

        private void Unpause() {
            Time.timeScale = 1;
            OnPvPUnpauseCallbacks ();
        }
    }
}
