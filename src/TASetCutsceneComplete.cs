/*
 * Tutorial action that records the cutscene for the active level number as completed in the meta
 * player's tutorial status.
 */
using System;

namespace PrivoTro.DragonFire
{
	public class TASetCutsceneComplete : TABehaviour<TutorialSetCutsceneCompleteDef>
	{
	}

	[Serializable]
	public class TutorialSetCutsceneCompleteDef : TutorialDef
	{
		protected override void ActivateInstantly()
		{
			ClientMetaGame.MetaPlayer.tutorialStatus.SetCutsceneCompleted(LevelLoader.gameSettings.activeLevelTotalNumber);
		}
	}
}
