/*
 * Displays an in-game message from one of the player's message threads, then waits either for a
 * modal popup to close or for the thread to finish, depending on the message and settings.
 */
using System.Collections;

using UnityEngine;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialIngameMessageDef : TutorialDef, IConstructableFromJsonAuto
	{
		public int threadId = 1;
		public int messageId = 1;
		public bool onlyShowOnce;
		public bool waitForEndOfThread;

		private bool modal;
		private bool inputLockTemp;

		/// <summary>
		/// Marks a message as active before the trigger delay, so HasFinishedShowingThread cannot
		/// report done too early.
		/// </summary>
		public override IEnumerator WaitToTrigger(float delay)
		{
			ClientMetaGame.MetaPlayer.ingameMessages.isIngameMessageActive = true;
			return base.WaitToTrigger(delay);
		}
		protected override void ActivateInstantly()
		{
			// An unknown thread logs an error and adds no exit requirement.
			if (!ClientMetaGame.MetaPlayer.ingameMessages.messageThreads.ContainsKey(threadId))
			{
				Debug.LogError("The thread with ID: " + threadId + " was not available in the metaplayer.");
				return;
			}
			
			// Unless onlyShowOnce is set, the thread's sequence is reset to messageId so the
			// message shows again.
			if(!onlyShowOnce) {
				ClientMetaGame.MetaPlayer.ingameMessages.messageThreads[threadId].ResetSequence(messageId);
			}
			ClientMetaGame.MetaPlayer.ingameMessages.DisplayMessage(threadId, messageId);

			// Modal messages unlock input until OnModalIngameMessagePopupHidden arrives; Finish
			// restores the lock only in this case.
			if(ClientMetaGame.MetaPlayer.ingameMessages.IsMessageModal(threadId,messageId))
			{
				modal = true;
				inputLockTemp = TutorialInputLock.inputLocked;
				TutorialInputLock.inputLocked = false;
				var exitReq = new TutorialMessageRequirement("OnModalIngameMessagePopupHidden", true);
				exitRequirements.Add(exitReq);
			}
			else if (waitForEndOfThread)
			{
				var exitReq = new DelegateRequirement(HasFinishedShowingThread);
				exitRequirements.Add(exitReq);
			}
		}

		public bool HasFinishedShowingThread()
		{
			return !ClientMetaGame.MetaPlayer.ingameMessages.isIngameMessageActive;
		}

		public override void Finish()
		{
			base.Finish();
			if(modal)
			{
				TutorialInputLock.inputLocked = inputLockTemp;
			}
		}
	}
}
