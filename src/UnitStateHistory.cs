/*
 * Keeps the last ten states of one unit in a fixed ring buffer, each with a caller-given flag, and
 * lists them newest first to the log or an immediate-mode GUI.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class UnitStateHistory
	{

		public const int stateHistorySize = 10;
		public Unit unit;

		public Unit.State[] stateHistory = new Unit.State[stateHistorySize];
		public bool[] stateHistoryIsUpdate = new bool[stateHistorySize];
		public int nextStateIndex = 0;

		public UnitStateHistory(Unit unit) {
			this.unit = unit;
		}

		/// <summary>
		/// Overwrites the oldest slot once the buffer is full; with nextStateIndex 9 the write goes
		/// to slot 9 and the index wraps to 0.
		/// </summary>
		public void Update(Unit.State state, bool fromUpdate = true) {
			stateHistory[nextStateIndex] = state;
			stateHistoryIsUpdate[nextStateIndex] = fromUpdate;
			nextStateIndex = (nextStateIndex + 1) % stateHistorySize;
		}

		public void PrintDebug () {
			
			Debug.Log("Last states changes of " + unit);
			
			for (int i = 0; i < stateHistorySize; i ++) {

				int currentStateIndex = nextStateIndex - 1;
				// Adding stateHistorySize keeps the value non-negative: with nextStateIndex 0 and
				// i 0 this reads slot 9, where the tenth write landed.
				int stateIndex = (currentStateIndex - i + stateHistorySize) % stateHistorySize;	//to make it rotational
				Unit.State state = stateHistory[stateIndex];
				string stateDebug = (!stateHistoryIsUpdate[stateIndex] ? "U" : "F");

				Debug.Log(stateDebug + " " + state);
				
			}
		}

		public void OnGUI () {
			
			for (int i = 0; i < stateHistorySize; i ++) {
				
				int currentStateIndex = nextStateIndex - 1;
				int stateIndex = (currentStateIndex - i + stateHistorySize) % stateHistorySize;	//to make it rotational
				Unit.State state = stateHistory[stateIndex];
				string stateDebug = (!stateHistoryIsUpdate[stateIndex] ? "U" : "F");

				GUILayout.Label(stateDebug + " " + state);
				
			}
		}

		/// <summary>
		/// Both arrays are copied element by element, but the clone's nextStateIndex starts at 0.
		/// </summary>
		public UnitStateHistory Clone() {
			UnitStateHistory clonedStateHistory = new UnitStateHistory(this.unit);
			stateHistory.CopyTo(clonedStateHistory.stateHistory, 0);
			stateHistoryIsUpdate.CopyTo(clonedStateHistory.stateHistoryIsUpdate, 0);
			return clonedStateHistory;
		}
	}
}
