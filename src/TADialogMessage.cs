/*
 * Tutorial action that spawns a speech-bubble canvas from the battle prefab pool and plays a list
 * of dialog entries through its CutsceneDialogController. It stays active until that controller
 * reports it is disposable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TADialogMessage : TABehaviour<TutorialDialogMessageDef>
	{
	}

	[Serializable]
	public class TutorialDialogMessageDef : TutorialDef
	{
		public List<CutsceneDialogController.CutsceneDialogData> dialogs = new List<CutsceneDialogController.CutsceneDialogData>();

		public Side playerSide;
		public int cardId;
		public string dialogId;

		private CutsceneDialogController bubbleManager;

		protected override void ActivateInstantly()
		{
			GameObject cutsceneDialogObject = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn("SpeechBubbleCanvas");
			bubbleManager = cutsceneDialogObject.GetComponent<CutsceneDialogController>();
			// When no dialogs were configured, one entry is built from cardId, dialogId and
			// playerSide. It is added to the list itself, so a later activation finds the list
			// non-empty and reuses that entry.
			if (this.dialogs.Count == 0)
			{
				CutsceneDialogController.CutsceneDialogData dialogData = new CutsceneDialogController.CutsceneDialogData();

				dialogData.cardId = cardId;
				dialogData.dialogId = dialogId;
				dialogData.playerSide = playerSide;
				this.dialogs.Add(dialogData);
			}

			bubbleManager.Activate(this.dialogs);
			// The exit check reads isDisposable on the controller spawned in this activation.
			DelegateRequirement requirement = new DelegateRequirement(HasFinishedDisplayingText);
			exitRequirements.Add(requirement);
		}

		private Team GetTeamForSide(Side side)
		{
			return (side == Side.Friendly) ? Team.PlayerA : Team.PlayerB;
		}

		private bool HasFinishedDisplayingText()
		{
			return bubbleManager.isDisposable;
		}
	}
}
