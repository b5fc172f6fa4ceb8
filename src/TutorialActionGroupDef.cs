/*
 * Runs several ordered lists of tutorial actions in parallel, with one coroutine per list hosted
 * on the tutorial FSM. Each coroutine activates its actions one at a time, waits for each to reach
 * done, and holds while the FSM is paused. The group exits only after End, called by an end action
 * or, with autoEnd, once every list finishes. Loop restarts the list holding a given action, and
 * Reset or End stops all coroutines and resets every child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TutorialActionGroupDef : TutorialDef
	{
		public bool autoEnd;
		public List<TutorialDef>[] subActions;

		private bool ended;
		private bool preventLoop;

		public Dictionary<int, Coroutine> subProcesses = new Dictionary<int, Coroutine>();//When ending the group..end all the subprocesses
		public Dictionary<int, bool> subProcessesRunning = new Dictionary<int, bool>();//Track if subprocess is running for auto ending

		/// <summary>
		/// Child defs receive the group's fsm before activation because they reach the FSM through
		/// that field.
		/// </summary>
		public override bool Activate()
		{
			foreach (List<TutorialDef> actions in subActions)
			{
				foreach (TutorialDef action in actions)
				{
					action.fsm = fsm;
				}
			}

			return base.Activate();
		}


		public override void Reset()
		{
			base.Reset();
			ResetInternal();
		}

		private void ResetInternal()
		{
			if (subActions != null)
			{
				foreach (List<TutorialDef> actionList in subActions)
				{
					if (actionList != null)
					{
						foreach (TutorialDef action in actionList)
						{
							action.Reset();
						}
					}
				}
			}

			foreach (Coroutine cr in subProcesses.Values)
			{
				if (cr != null)
				{
					this.fsm.StopCoroutine(cr);
				}
			}
			subProcessesRunning.Clear();
			subProcesses.Clear();
			ended = false;
		}

		protected override void ActivateInstantly()
		{
			// Keys are list indices from 0 to n-1. Add throws on an existing key, so the
			// dictionaries must be cleared by Reset or End before another activation.
			for (int i = 0; i < subActions.Length; i++)
			{
				subProcessesRunning[i] = true;
				subProcesses.Add(i, fsm.StartCoroutine(actionProcess(subActions[i], i)));
			}
			exitRequirements.Add(new DelegateRequirement(checkEnd));
		}

		private bool checkEnd()
		{
			return ended;
		}

		private IEnumerator actionProcess(IEnumerable<TutorialDef> actions, int subprocessId)
		{
			RestoreProgress(actions);
			foreach (TutorialDef action in actions)
			{
				// A pause holds the action until the tutorial is no longer paused.
				while (fsm.paused)
				{
					yield return null;
				}
				// preventLoop is set by Loop and cleared once any action has to wait. A loop def
				// reached while it is set logs a warning and waits one frame, then is still
				// activated.
				if (preventLoop && action is TutorialActionGroupLoopDef)
				{
					Debug.LogWarning("Loop detected");
					yield return null;
				}
				action.Activate();
				while (action.state != TutorialActionState.done)
				{
					preventLoop = false;
					yield return null;
				}
			}
			subProcessesRunning[subprocessId] = false;
			if (autoEnd)
			{
				SetEndedIfAllSubprocessesEnded();
			}
		}

		private void SetEndedIfAllSubprocessesEnded()
		{
			// The flag ends true only when no entry is still marked running.
			bool areAllRunning = true;
			foreach (bool running in subProcessesRunning.Values)
			{
				if (running)
				{
					areAllRunning = false;
					break;
				}
			}
			if (areAllRunning)
			{
				End();
			}
		}

		public void End()
		{
			// Stops every subprocess and resets all child actions, then sets ended so checkEnd
			// lets the group exit.
			ResetInternal();
			ended = true;
		}

		public void Loop(TutorialDef loopDef)
		{
			for (int i = 0; i < subActions.Length; i++)
			{
				// Only the first list containing loopDef is restarted, from its first action; a
				// loopDef found in no list does nothing.
				if (subActions[i].Contains(loopDef))
				{
					fsm.StopCoroutine(subProcesses[i]);
					foreach (TutorialDef action in subActions[i])
					{
						action.Reset();
					}
					preventLoop = true;
					subProcessesRunning[i] = true;
					subProcesses[i] = fsm.StartCoroutine(actionProcess(subActions[i], i));
					break;
				}
			}
		}
	}
}
