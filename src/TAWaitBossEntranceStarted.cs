/*
 * Tutorial action that only waits. It stays active until the static bossEntranceStarted flag
 * equals the configured bossEntranceStarted, so false waits for the flag to be cleared.
 */
using System;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TAWaitBossEntranceStarted : TABehaviour<TutorialWaitBossEntranceStartedDef>
	{
	}

	[Serializable]
	public class TutorialWaitBossEntranceStartedDef : TutorialDef
	{
		public bool bossEntranceStarted;

		protected override void ActivateInstantly()
		{
			DelegateRequirement requirement = new DelegateRequirement(HasBossEntranceStarted);
			exitRequirements.Add(requirement);
		}

		private bool HasBossEntranceStarted()
		{
			if (bossEntranceStarted)
			{
				return BossEntranceAndDeath.bossEntranceStarted;
			}
			else
			{
				return !BossEntranceAndDeath.bossEntranceStarted;
			}
		}
	}
}
