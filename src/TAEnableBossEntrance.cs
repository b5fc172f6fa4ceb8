/*
 * Tutorial action that sets bossEntranceEnabled to enableBossEntrance, but only when the battle
 * logic is a ScrollBattleLogic; for other logic types it does nothing.
 */
using System;
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TAEnableBossEntrance : TABehaviour<TutorialEnableBossEntranceDef>
	{
	}

	[Serializable]
	public class TutorialEnableBossEntranceDef : TutorialDef
	{
		public bool enableBossEntrance;

		protected override void ActivateInstantly()
		{
			BattleLogic logic = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic;
			if (logic is ScrollBattleLogic)
			{
				(logic as ScrollBattleLogic).bossEntranceEnabled = enableBossEntrance;
			}
		}
	}
}
