/*
 * Context-menu helper that writes boss ids into the cutscene actions found under this object.
 * GetAllActions collects every TABehaviour on the object and its children, and
 * OverrideActionValues then hands each collected action to ParseAction, so actions must be
 * gathered or assigned first. ParseAction picks the field and id by action type, and for several
 * types by whether the action's GameObject name marks it as the level boss.
 */
using UnityEngine;
using PrivoTro.DragonFire;

// класс описывает методы и поля для работы хекльпера настройки кат сцен боссов
namespace PrivoTro.DragonFire {
	public class DefaultBossEntranceHelper : MonoBehaviour {

		public TABehaviour[] actions;

		public int bossId;
		public int levelBossId;

		[ContextMenu("Get all actions")]
		public void GetAllActions() {
			actions = gameObject.GetComponentsInChildren<TABehaviour>();
		}

		[ContextMenu("Setup actions")]
		public void OverrideActionValues() {

			for (int i = 0; i < actions.Length; i++) {
				ParseAction(actions[i]);
			}

		}


		private void ParseAction(TABehaviour action) {

			if (action is TAWaitForUnitSpawned) {
				TAWaitForUnitSpawned wfus = action as TAWaitForUnitSpawned;
				// Names containing "LevelBoss" or "BossLevel" get levelBossId, and any other name
				// gets bossId.
				wfus.actionDef.unitid = IsLevelBoss(action) ? levelBossId : bossId;

			}

			else if (action is TACharacterFocusIn) {
				TACharacterFocusIn wfus = action as TACharacterFocusIn;
				wfus.actionDef.cardId = IsLevelBoss(action) ? levelBossId : bossId;
			}

			else if (action is TASpawnUnit) {
				TASpawnUnit wfus = action as TASpawnUnit;
				wfus.actionDef.cardId = IsLevelBoss(action) ? levelBossId : bossId;
			}


			else if (action is TADisplaySummonBeam) {
				TADisplaySummonBeam wfus = action as TADisplaySummonBeam;
				// The from and target names receive the decimal text of the ids, so a bossId of 12
				// becomes "12".
				wfus.actionDef.from.name = bossId.ToString();
				wfus.actionDef.target.name = levelBossId.ToString();
			}


			else if (action is TAOverrideCharacterState) {
				TAOverrideCharacterState wfus = action as TAOverrideCharacterState;
				// Only names containing "Boss" are changed; both level-boss markers contain
				// "Boss", so other actions keep their card id.
				if (IsLevelBoss(action) || IsBoss(action)) {
					wfus.actionDef.cardId = IsLevelBoss(action) ? levelBossId : bossId;
				}
			}

			else if (action is TAPauseResumeUnitAnimation) {
				TAPauseResumeUnitAnimation wfus = action as TAPauseResumeUnitAnimation;
				wfus.actionDef.cardId = levelBossId;
			}

			else if (action is TASetPowerActive) {
				TASetPowerActive wfus = action as TASetPowerActive;
				wfus.actionDef.unitId = levelBossId;
			}
			else if (action is TAOpponentsRunAway) {
				TAOpponentsRunAway wfus = action as TAOpponentsRunAway;
				wfus.actionDef.cardId = bossId;
			}

			else if (action is TADestroyCharacter) {
				TADestroyCharacter wfus = action as TADestroyCharacter;
				wfus.actionDef.cardId = bossId;
			}

		}

		private bool IsLevelBoss(TABehaviour action) {
			// Contains is case-sensitive, so "levelboss" would not match.
			return action.gameObject.name.Contains("LevelBoss") || action.gameObject.name.Contains("BossLevel");
		}
		private bool IsBoss(TABehaviour action) {
			return action.gameObject.name.Contains("Boss");
		}
	}
}
