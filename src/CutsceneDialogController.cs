/*
 * Plays a list of localized messages as speech bubbles spawned from the battle field's prefab
 * pool, keeping at most the active and the previous bubble. Activate resolves a speaker unit from
 * the first message and spawns the first bubble. Update then polls bubble flags every frame: it
 * spawns the next message when the active bubble is ready, moves or hides bubbles while one waits
 * for a signal, and returns this object to the pool once both bubbles are disposable after the
 * last message.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public class CutsceneDialogController : MonoBehaviour
	{
		[System.Serializable]
		public class CutsceneDialogData
		{
			public Side				playerSide;
			public int				cardId;
			public string			dialogId;
		}

		public CutsceneSpeechBubble.Setting globalSettings;

		int							currentDialogIndex;
		CutsceneSpeechBubble		activeBubble;
		CutsceneSpeechBubble		previousBubble;
		Unit						globalSpeaker;
		List<CutsceneDialogData>	dialog;

		public bool isComplete
		{
			get { return !isNextMessage && activeBubble != null && activeBubble.isCompleted && ((previousBubble != null && previousBubble.isCompleted) || previousBubble == null); }
		}

		public bool isDisposable
		{
			get { return !isNextMessage && activeBubble != null && activeBubble.isDisposable && ((previousBubble != null && previousBubble.isDisposable) || previousBubble == null); }
		}

		/// <summary>
		/// Example: with 3 messages this is true at indices 0 and 1 and false at 2.
		/// </summary>
		bool isNextMessage
		{
			get { return currentDialogIndex < dialog.Count - 1; }
		}

		public void Activate(List<CutsceneDialogData> messages)
		{
			dialog = messages;
			currentDialogIndex = 0;

			var message = messages[currentDialogIndex];
			Activate(message);
		}
		
		/// <summary>
		/// The speaker unit is looked up only for the first message and is shared by every later
		/// bubble, while each bubble still names its own card as speaker.
		/// </summary>
		void Activate(CutsceneDialogData message)
		{
			previousBubble = activeBubble;

			if (currentDialogIndex == 0)
			{
				globalSpeaker = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.FindUnit(message.cardId, GetTeamForSide(message.playerSide), true);
			}

			var text = LocalizationManager.Instance.GetText(message.dialogId, false);
			activeBubble = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn("SpeechBubble", Vector3.zero).GetComponent<CutsceneSpeechBubble>();
			activeBubble.transform.SetParent(transform, false);
			activeBubble.Activate(new CutsceneSpeechBubble.Data {
				globalSpeaker = globalSpeaker,
				messageText = text,
				speaker = CardConfigs.GetCardById(message.cardId)
			}, globalSettings);
		}

		void Update()
		{
			if (isDisposable)
			{
				activeBubble = null;
				previousBubble = null;
				SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Reclaim(gameObject);
			}
			else if (!isNextMessage)
			{
				if (activeBubble != null && activeBubble.isWaitingForSignal)
				{
					if (previousBubble != null && previousBubble.isReadyForNewMessage)
					{
						previousBubble.HideWithDelay(0);
					}
					activeBubble.HideWithDelay(.1f);
				}
			}
			else if (activeBubble != null)
			{
				if (activeBubble.isReadyForNewMessage)
				{
					currentDialogIndex++;

					var message = dialog[currentDialogIndex];
					Activate(message);
				}
				else if (activeBubble.isWaitingForSignal)
				{
					if (previousBubble != null && previousBubble.isActive)
					{
						if (previousBubble.isCompleted)
						{
							activeBubble.MoveUp();
						}
						else if (previousBubble.isReadyForNewMessage)
						{
							previousBubble.MoveAndHide(0, 0);
						}
					}
					else
					{
						activeBubble.MoveUp();
					}
				}
			}
		}

		/// <summary>
		/// Friendly maps to PlayerA, and every other side maps to PlayerB.
		/// </summary>
		Team GetTeamForSide(Side side)
		{
			return (side == Side.Friendly) ? Team.PlayerA : Team.PlayerB;
		}

		/// <summary>
		/// Clicks go only to the active bubble; the previous bubble never receives them.
		/// </summary>
		public void OnClick()
		{
			if(activeBubble != null)
			{
				activeBubble.OnClick();
			}
		}
	}
}
