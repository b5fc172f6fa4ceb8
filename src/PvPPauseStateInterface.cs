using System;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{

/// <summary>
/// <para>Pvp pause state interface.</para>
/// Network communication, latency predictions for the PvPPauseStateManager and generally just a set of extensions for the pause state to correctly work with Photon.
/// </summary>
public class PvPPauseStateInterface : UnityEngine.MonoBehaviour {
	public PhotonView photonView;
	private float currentGameTime { get { return BattleField.Instance.handler.Logic.gameTime; } }

	private PvPPauseStateManager pauseState;
	private PvPConnectionState connectionState;
	
	public float remoteGameTime = 0;
	
	public void Awake() {
		this.photonView = GetComponent<PhotonView>();
		connectionState = PvPConnectionState.Instance;
		pauseState = PvPPauseStateManager.Instance;


		// Only the owner of this view drives the connection state updater.
		if(photonView.isMine) {
			connectionState.Setup(this);
		}
	}
	
	void OnEnable() {
	} 
	void OnDisable() {
	}

	void OnDestroy() {
		// Only the owner set the shared state up, so only it clears it.
		if(connectionState != null && photonView.isMine) {
			connectionState.Clear();
		}
	}
	
	public void Update() {
		// Remote views refresh every frame, because remoteGameTime moves only when this view reads
		// updates.
		if(this.photonView != null && !this.photonView.isMine) {
			UpdateTimeAhead();
		}
	}
	
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(stream.isWriting) {
			stream.SendNext( currentGameTime );
		} else {
			// While the network queue is paused, incoming times are discarded.
			if(OnlineBattleHandler.LastTimeNetworkQueuePaused != -1) {
				return;
			}
			// Adds transit time and never moves backwards. A sent time of 10.0 stamped 0.08 s ago
			// gives 10.08, but it stays at 10.1 if already there.
			remoteGameTime = Math.Max((float)stream.ReceiveNext() + (float)NetworkTime.GetTimePassedSince(info.timestamp), remoteGameTime);
			if(!connectionState.previousTimeStamp.HasValue) {
				connectionState.previousTimeStamp = double.MinValue;
			}
			// The max keeps older packets from moving it back. The setter still runs, though,
			// adding a latency sample and refreshing the receive time.
			connectionState.previousTimeStamp = Math.Max(info.timestamp, connectionState.previousTimeStamp.Value);
			UpdateTimeAhead();
		}
	}

	public void UpdateTimeAhead() {
		if(pauseState != null) {
			// Positive means the local game is ahead of the remote one.
			float diff = currentGameTime - remoteGameTime;
			pauseState.timeAhead = diff;
		} 
	}
}

}
