/*
 * Records played sound events into a static log shared by all instances and shows it in the scroll
 * view, with a Clear button above it. After a test battle unit is selected, only sounds played on
 * that unit's game object are recorded.
 */
using System;
using System.Text;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class SoundsEventsView : DebugView
	{
		public override string ViewName { get { return "Sound events"; } }

		static readonly DebugViewLogs logs = new DebugViewLogs(300);

		Unit selectedUnit;

		public override void Start()
		{
			base.Start();
			Messenger<Unit>.AddListener("TestBattleUnitSelected", OnUnitSelected);
			// Removing the handler before adding it means a repeated Start does not subscribe
			// twice, which would log each sound twice.
			DragonFireSound.OnSoundPlayed -= OnSoundPlayed;
			DragonFireSound.OnSoundPlayed += OnSoundPlayed;
		}

		public override void Destroy()
		{
			base.Destroy();
			Messenger<Unit>.RemoveListener("TestBattleUnitSelected", OnUnitSelected);
			DragonFireSound.OnSoundPlayed -= OnSoundPlayed;
		}

		void OnUnitSelected(Unit unit)
		{
			selectedUnit = unit;
		}

		void OnSoundPlayed(string eventName, GameObject gameObject)
		{
			// Only show sounds for the selected unit, or all when none is selected
			if (selectedUnit == null || gameObject == selectedUnit.gameObject) {
				var sb = new System.Text.StringBuilder();
				sb.Append(eventName);
				sb.Append(" on ");
				sb.Append(gameObject.name);
				sb.Append(gameObject.GetInstanceID());
				sb.Append(" at ");
				// Each entry reads as the event name, then the object's name followed directly by
				// its instance id, then the local time.
				sb.Append(DateTime.Now.ToString());

				var nameStr = sb.ToString();
				logs.Add(new DebugViewLog(new string[] { nameStr }));
				OnDemandSingletonMonoBehaviour<DebugViewManager>.Instance.Changed();
			}
		}

		public override void OnGUI()
		{
			if(GUILayout.Button("Clear")) {
				logs.Clear();
			}
			base.OnGUI();
		}

		public override void OnScrollViewGUI()
		{
			logs.OnScrollViewGUI();
		}
	}
}
