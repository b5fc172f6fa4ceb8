/*
 * Tutorial action that stays active until the meta player's tutorial status reports the cutscene
 * for the active level number as completed, which TASetCutsceneComplete records.
 */
using System;

namespace PrivoTro.DragonFire
{
	public class TAWaitForCutsceneProgressCompleted : TABehaviour<TutorialWaitForCutsceneProgressCompletedDef>
	{
	}

	[Serializable]
	public class TutorialWaitForCutsceneProgressCompletedDef : TutorialDef
	{
		protected override void ActivateInstantly()
		{
			DelegateRequirement requirement = new DelegateRequirement(CheckProgress);
			exitRequirements.Add(requirement);
		}

		private bool CheckProgress()
		{
			return ClientMetaGame.MetaPlayer.tutorialStatus.HasCompletedCutscene(LevelLoader.gameSettings.activeLevelTotalNumber);
		}
	}
}
