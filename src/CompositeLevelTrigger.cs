/*
 * Base for triggers that combine other triggers. Awake registers this object as an action on each
 * listed sub-trigger, so a sub-trigger firing calls OnAction, which runs the subclass's Updated
 * check only when the caller is one of the listed entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire {

	public abstract class CompositeLevelTrigger : LevelTrigger, ILevelAction {

		[System.Serializable]
		public class Entry {

			public LevelTrigger trigger;

			public override int GetHashCode () {
				
				if (trigger != null) {
					return trigger.GetHashCode();
				}

				return 0;

			}

			public override bool Equals (object obj) {
				
				Entry other = obj as Entry;

				if (other == null) {
					return false;
				}


				return other.trigger == trigger;

			}


		}

		public List<Entry> subTriggers;

		protected abstract void Updated ();

		protected override void Awake () {
			base.Awake();

			foreach (var entry in subTriggers) {

				if (entry != null && entry.trigger) {
					entry.trigger.AddTrigger(this);
				}

			}
		}

		public void OnAction (float delay, ILevelTrigger trigger) {

			for (int i = 0; i < subTriggers.Count; i++) {

				var e = subTriggers[i];
				// Casting to object compares references and skips Unity's overloaded equality.
				if (e != null && (object)e.trigger == (object)trigger) {
					Updated();
					break;
				}
			}

		}
	}

}
