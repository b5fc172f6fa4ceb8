/*
 * Fires once a set of spawners has all reported activation. On StartGame it fills the pending set
 * with either every spawner in SpawnAction.spawners or only the listed ones, and subscribes to
 * each spawner's OnActivated. Each activation removes that spawner from the set, and the trigger
 * fires when none are left.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire {

	[AddComponentMenu("Levels/Triggers/SpawnersActivatedTrigger")]
	public class SpawnersActivatedTrigger : LevelTrigger {

		public enum Type {
			All,
			List,
		}

		public Type type;

		public List<SpawnAction> spawners;

		private HashSet<SpawnAction> spawnersToBeActivated = new HashSet<SpawnAction>();

		protected override void Awake () {
			base.Awake();
			Messenger<int>.AddListener("StartGame", OnStart);
		}

		protected override void OnDestroy () {
			base.OnDestroy();
			Messenger<int>.RemoveListener("StartGame", OnStart);
		}

		private void OnStart(int arg1) {

			if (type == Type.All) {

				foreach (var s in SpawnAction.spawners) {
					spawnersToBeActivated.Add(s);
					s.OnActivated += OnSpawnerActivaded;
				}

			} else {
				
				foreach (var s in spawners) {
					spawnersToBeActivated.Add(s);
					s.OnActivated += OnSpawnerActivaded;
				}

			}

		}


		private void OnSpawnerActivaded(SpawnAction spawner) {

			spawnersToBeActivated.Remove(spawner);

			// An empty set never fires, because no activation arrives to reach this check.
			if (spawnersToBeActivated.Count <= 0) {
				Trigger();
			}

		}


	}

}
