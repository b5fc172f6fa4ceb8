/*
 * Tracks PvP connection quality as a lazily created singleton, classifying it into one of four
 * states from a buffer of recent remote-message latencies plus the Photon ping. Setup starts a
 * coroutine on the given MonoBehaviour that calls UpdateState every frame while the instance
 * exists, and the previousTimeStamp setter feeds latency samples in. Each state change invokes
 * OnStateChangedCallbacks with the old and new state. While the remote side looks poor, the Photon
 * ping interval is shortened to probe the local link, then restored.
 */
using System;
using System.Collections.Generic;
using Photon;
using UnityEngine;

namespace PrivoTro.DragonFire
{

public class PvPConnectionState
{
	private PvPConnectionState() { _instance = this; }
	private static PvPConnectionState _instance = null;
	public static PvPConnectionState Instance {
		get {
			if(_instance == null) {
				_instance = new PvPConnectionState();
			}
			return _instance;
		}
	}

	// Logic of PvP connectivity state

	public enum ConnectionState
	{
		Normal, LocalPoor, RemotePoor, RemoteUnreachable	
	}
	public ConnectionState state = ConnectionState.Normal;

	public delegate void StateChangedDelegate(ConnectionState prev, ConnectionState next);
	/// <summary>
	/// Starts as an empty handler so UpdateState can invoke it without a null check.
	/// </summary>
	public static StateChangedDelegate OnStateChangedCallbacks = (a, b) => {}; 

	public bool isRemoteUnreachable { get { return state == ConnectionState.RemoteUnreachable; } }

	public static double LastTimeLocalPoor = -1;
	public bool externalLatencyFlag;

	private double? _previousTimeStamp = null;
	public double? previousTimeStamp {
		get {
			if(!_previousTimeStamp.HasValue) {
				_previousTimeStamp = NetworkTime.time;
			}
			return _previousTimeStamp;
		}
		// Each assignment stamps the receive time and enqueues a (receive time, seconds elapsed
		// since the sent timestamp) sample, then drops samples older than BufferTimeLimit, so the
		// average covers about the last second.
		set {
			_previousTimeStamp = value;
			previousTimeStampReceiveTime = NetworkTime.time;
			
			latencyBuffer.Enqueue(new Pair<double, double>(NetworkTime.time, NetworkTime.GetTimePassedSince(value)));
			while(NetworkTime.GetTimePassedSince(latencyBuffer.Peek().first) > BufferTimeLimit) {
				latencyBuffer.Dequeue();
			}
		}
	}
	private double? _previousTimeStampReceiveTime = null;
	/// <summary>
	/// Lazily set to the current time, so the connection-lost timer starts from the first read if
	/// no timestamp has arrived yet.
	/// </summary>
	private double? previousTimeStampReceiveTime {
		get {
			if(!_previousTimeStampReceiveTime.HasValue) {
				_previousTimeStampReceiveTime = NetworkTime.time;
			}
			return _previousTimeStampReceiveTime;
		}
		set {
			_previousTimeStampReceiveTime = value;
		}
	}
	private const int DefaultPingInterval = 1000;
	private const int CheckLocalConnectionPingInterval = 100;
	private const float CheckLocalConnectionTimeout = 3f;
	private double checkLocalConnectionTimestamp = 0;
	
	const float BufferTimeLimit = 1.0f;
	Queue<Pair<double, double>> latencyBuffer = new Queue<Pair<double, double>>();
	
	private UnityEngine.MonoBehaviour interfaceBehaviour;
	private Coroutine updater;
	
	public void Setup(UnityEngine.MonoBehaviour interfaceBehaviour) {
		this.interfaceBehaviour = interfaceBehaviour;
		this.updater = interfaceBehaviour.StartCoroutine(this.Updater());
	}
	
	private System.Collections.IEnumerator Updater() {
		while(PvPConnectionState._instance != null) {
			UpdateState();
			yield return null;
		}
	}

	/// <summary>
	/// Taking the smaller of the buffered latency and the Photon ping means LocalPoor needs both to
	/// be high; when disconnected, 0 keeps the state out of LocalPoor.
	/// </summary>
	public float GetLocalLatency() {
		if(!PhotonNetwork.connected)
			return 0f;
		return Mathf.Min((float)GetGeneralLatency(), (float)PhotonNetwork.GetPing());
	}

	/// <summary>
	/// Returns milliseconds; an empty buffer gives 1000. Example: samples of 0.1 s and 0.2 s, with
	/// the last received 0.5 s ago, so 0.5 &gt; 0.2 adds a third term: (0.1 + 0.2 + 0.5) / 3 * 1000
	/// ≈ 267 ms.
	/// </summary>
	public double GetGeneralLatency() {
		if(latencyBuffer.Count < 1) {
			return 1000d;
		}
		double total = 0d;
		double count = 0d;
		var last = new Pair<double, double>(0, 0);
		foreach(var item in latencyBuffer) {
			total += item.second;
			count += 1;
			last = item;
		}
		if(NetworkTime.GetTimePassedSince(last.first) > last.second) { // if more time has passed since last remote timestamp than the latency of that message, weight the latency based on that time
			total += NetworkTime.GetTimePassedSince(last.first);
			count += 1;
		}
		return total / count * 1000;
	}

	private void UpdateState() {
		ConnectionState prev = this.state;
		
		// evaluate the state and see if it changed
		this.state = EvaluateState(this.state);
		if(this.state != prev) {
			// don't forget to notify
			OnStateChangedCallbacks(prev, this.state);
		}
	}
	
	private ConnectionState EvaluateState(ConnectionState prevState) {
		ConnectionState next = prevState;
		// Leaving a poor state raises the threshold for both comparisons below. For example, a
		// base of 200 with a multiplier of 0.5 gives 300.
		float hysteresis = 0f;
		// introduce a hysteres based on previous state
		switch(prevState) {
			case ConnectionState.LocalPoor:
				hysteresis = PVPConfigs.PVPPoorConnectionThresholdOffsetMultiplier * PVPConfigs.PVPPoorConnectionThreshold;
				LastTimeLocalPoor = NetworkTime.time;
				break;
			case ConnectionState.RemotePoor:
				// if remote poor, make it harder to enter LocalPoor
				hysteresis = PVPConfigs.PVPPoorConnectionThresholdOffsetMultiplier * PVPConfigs.PVPPoorConnectionThreshold;
				break;
		}
		
		float Threshold = PVPConfigs.PVPPoorConnectionThreshold + hysteresis;
		// Without network time the buffer is cut to one sample, so stale entries stop weighing on
		// the average.
		if (!NetworkTime.timeIsAvailable) {
			while (latencyBuffer.Count > 1) {
				latencyBuffer.Dequeue();
			}
		}

		if(GetGeneralLatency() < Threshold) {
			// normal state
			next = ConnectionState.Normal;
		} else if(GetLocalLatency() > Threshold) {
			// local connection is poor
			next = ConnectionState.LocalPoor;
		} else if(NetworkTime.timeIsAvailable) { // remote latency is bad, but local is still OK and we have previously received packet with timestamps
			next = ConnectionState.RemotePoor;
		}
		
		// Overrides any result above once no timestamp has been received for longer than the
		// configured limit.
		if(NetworkTime.GetTimePassedSince(previousTimeStampReceiveTime) > PVPConfigs.PVPConnectionLostTimeThreshold) {
			next = ConnectionState.RemoteUnreachable;
		}
		
		// Entering RemotePoor from Normal speeds pings to every 100 ms. Staying RemotePoor beyond
		// 3 s, or any other transition, restores the 1000 ms default.
		if(prevState == ConnectionState.Normal && next == ConnectionState.RemotePoor) {
			checkLocalConnectionTimestamp = NetworkTime.time;
			PhotonNetwork.networkingPeer.TimePingInterval = CheckLocalConnectionPingInterval;
		} else if (prevState == next && next == ConnectionState.RemotePoor) {
			if((NetworkTime.GetTimePassedSince(checkLocalConnectionTimestamp) > CheckLocalConnectionTimeout)) {
				CheckDefaultPing();
			}
		} else {
			CheckDefaultPing();
		}
		
		return next;
	}

	private void CheckDefaultPing()
	{
		if(PhotonNetwork.networkingPeer.TimePingInterval != DefaultPingInterval) {
			PhotonNetwork.networkingPeer.TimePingInterval = DefaultPingInterval;
		}
	}
	
	/// <summary>
	/// Nulling the instance also ends the Updater loop, and the next Instance access builds fresh
	/// state.
	/// </summary>
	public void Clear() {
		PvPConnectionState._instance = null;
		this.interfaceBehaviour.StopCoroutine(this.updater);
	}
}

}
