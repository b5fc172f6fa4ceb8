/*
 * Tutorial action that marks the configured tutorial status event as completed for the meta
 * player.
 */
using System;

namespace PrivoTro.DragonFire
{
	public class TASetTutorialComplete : TABehaviour<TutorialSetTutorialCompleteDef>
	{
	}

	[Serializable]
	public class TutorialSetTutorialCompleteDef : TutorialDef
	{
		public TutorialStatus.Event @event;
		protected override void ActivateInstantly()
		{
			ClientMetaGame.MetaPlayer.tutorialStatus.SetTutorialCompleted(@event);
		}
	}
}
