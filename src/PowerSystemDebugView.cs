/*
 * Shows the battle's active powers and a log of power-system messages in two collapsible sections.
 * Logs arrive through the DebugViewLog.OnLog event, which is hooked in Start and unhooked in
 * Destroy, and only entries tagged PowerSystem are kept. The log list is static, so every instance
 * shares it. OnGUI draws nothing unless a battlefield with a handler exists.
 */
using System.Collections.Generic;
using UnityEngine;
using PrivoTro.DragonFire.PowerSystem;

namespace PrivoTro.DragonFire
{
	public class PowerSystemDebugView : DebugView
	{
		static readonly List<DebugViewLog> logs = new List<DebugViewLog>();

		bool expandedActivePowerData;
		bool expandedLog;

		public override string ViewName { get { return "Power System"; } }

		public override void Start()
		{
			base.Start();
			DebugViewLog.OnLog += OnLog;
		}

		public override void Destroy()
		{
			base.Destroy();
			DebugViewLog.OnLog -= OnLog;
		}

		void OnLog(string tag, DebugViewLog log)
		{
			if (tag == "PowerSystem") {
				logs.Add(log);
			}
		}

		public override void OnGUI()
		{
			if (BattleField.Instance == null || BattleField.Instance.handler == null) {
				return;
			}

			base.OnGUI();
		}

		public override void OnScrollViewGUI()
		{
			GUILayout.BeginVertical();

			//
			// Active power data
			//
			expandedActivePowerData = GUILayout.Toggle(expandedActivePowerData, "Active Powers");
			if (expandedActivePowerData) {
				// The active powers are copied into a new dictionary before the loop, so it walks
				// that copy rather than the handler's own collection.
				var activePowers = new Dictionary<int, ActivePowerData>(BattleField.Instance.handler.Logic.powerHandler.activePowers);
				foreach (var kv in activePowers) {
					string txt = "Activated: " + kv.Value.activated + " " + kv.Value.power.uniqueId;
					string addionalNewLine = " ";
					if (kv.Value.simulatedSelection != null) {
						txt += " , Is AOE: " + kv.Value.isAOE + " , Is Aura: " + kv.Value.simulatedSelection.isAura;
					}

					// A missing caster id defaults to -1. When no character is found, validity is
					// taken from the simulated selection if one exists.
					var casterId = NamedValues.GetNamedValueValue<int>(kv.Value.namedValues, NamedValues.CasterId, -1);
					var caster = BattleField.Instance.handler.Logic.GetCharacter(casterId);
					if (caster != null) {
						txt += " , Is valid: " + kv.Value.power.Valid(caster, null);
					} else if (kv.Value.simulatedSelection != null) {
						txt += " , simulatedSelection is valid: " + kv.Value.simulatedSelection.IsValid();
					}

					GUILayout.Label(kv.Key.ToString() + " " + txt + " " + addionalNewLine);
				}
			}

			//
			// Log
			//
			expandedLog = GUILayout.Toggle(expandedLog, "PowerSystemLog");
			if (expandedLog) {
				if (GUILayout.Button("Clear")) {
					logs.Clear();
				}

				foreach(var log in logs) {
					log.OnGUI();
				}
			}

			GUILayout.EndVertical();
		}
	}
}
