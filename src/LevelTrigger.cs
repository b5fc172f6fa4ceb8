/*
 * Base for level triggers that fire once and then call their attached actions. Trigger sets
 * Triggered and calls each entry's action with that entry's delay, and later calls do nothing
 * until Reset clears the flag. Actions are either LevelAction components set in the inspector or
 * ILevelAction objects added at runtime through AddTrigger, which is how composite triggers
 * subscribe to their sub-triggers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire {

	[ExecuteInEditMode]
	public abstract class LevelTrigger : LevelBehaviour, ILevelTrigger {

		/// <summary>
		/// Awake adds every instance whose object belongs to a scene. OnDestroy
		/// removes it again.
		/// </summary>
		public static List<LevelTrigger> triggers = new List<LevelTrigger>();

		[System.Serializable]
		public class Entry {
			public LevelAction action;
			public ILevelAction iaction;
			public float delay;
		}

		[SerializeField]
		public List<Entry> levelActions = new List<Entry>();

		public LevelTrigger() {
		}

		bool ILevelTrigger.Triggered {
			get{ return Triggered; }
		}

		protected virtual void Awake() {

			// Triggers whose object does not belong to a scene are not tracked
			if (!string.IsNullOrEmpty(gameObject.scene.name) && !triggers.Contains(this)) {
				triggers.Add(this);
			}

		}

		protected virtual void OnDestroy() {
			triggers.Remove(this);
		}

		[ContextMenu("Trigger")]
		public virtual void Trigger() {
			
			// jos ei oo jo käynnissä
			if (!Triggered) {
				
				Triggered = true;

				foreach (var entry in levelActions) {
					
					if (entry != null) {
						
						var act = entry.action;
						
						// An inactive or disabled LevelAction falls back to iaction, and if
						// neither is usable the entry is skipped.
						if (act != null && act.isActiveAndEnabled) {
							act.OnAction(entry.delay, this);
						} 
						else if (entry.iaction != null) {
							entry.iaction.OnAction(entry.delay, this);
						}
						
					}
					
				}
				
			} // if triggered

		}

		public virtual void AddTrigger (ILevelAction levelAction, int delay = 0) {
			
			foreach (var entry in levelActions) {
				
				if (entry != null) {
					
					// An action that is already listed, in either field, is not added a second
					// time.
					if ((object)entry.action == (object)levelAction || entry.iaction == levelAction) {
						return;
					}
					
				}
				
			}
			
			// Runtime additions always go into iaction, with the delay given as whole units.
			levelActions.Add(new Entry() {
				iaction = levelAction,
				delay = delay,
			});
			
		}

		protected virtual bool Triggered {get;set;}


		public virtual void Reset () {
			Triggered = false;
		}

	}

}
