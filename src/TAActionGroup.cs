/*
 * Turns a GameObject hierarchy into a TutorialActionGroupDef that runs several tracks in parallel.
 * Each active direct child becomes one track. The TABehaviour components on that child, or on its
 * active children if it has none, become the track's ordered actions. The def is built only while
 * actionDef is null and is then reused.
 */
using System.Collections.Generic;

using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TAActionGroup : TABehaviour<TutorialActionGroupDef>
	{
		[Tooltip("The action group ends if all subactions have ended")]
		public bool autoEnd;

		private List<Transform> subActions = new List<Transform>();

		public override TutorialDef GetAction()
		{
			foreach (Transform actionContainer in transform)
			{
				if (actionContainer.gameObject.activeInHierarchy)
				{
					subActions.Add(actionContainer);
				}
			}
			if (actionDef == null)
			{
				actionDef = new TutorialActionGroupDef();
				actionDef.subActions = new List<TutorialDef>[subActions.Count];
				actionDef.autoEnd = autoEnd;
				int i = 0;
				foreach (Transform actionContainer in subActions)
				{
					// Slot i of the def's array matches the i-th collected child, so track order
					// follows the child order in the hierarchy.
					GetActions(actionContainer, out actionDef.subActions[i]);
					i++;
				}
			}
			return actionDef;
		}

		private void GetActions(Transform container, out List<TutorialDef> queue)
		{
			queue = new List<TutorialDef>();
			TABehaviour[] tutorialActions = null;
			tutorialActions = container.GetComponents<TABehaviour>();
			//add ability to create own separate actions in an actiongroup
			if (tutorialActions.Length == 0)
			{
				// With no behaviours on the container itself, actions come from its active
				// children, one level deep only, in child order.
				List<TABehaviour> actions = new List<TABehaviour>();

				foreach (Transform child in container.transform)
				{
					if (child.gameObject.activeInHierarchy)
					{
						actions.AddRange(child.GetComponents<TABehaviour>());
					}
				}
				tutorialActions = actions.ToArray();
			}

			foreach (TABehaviour model in tutorialActions)
			{
				TutorialDef action = model.GetAction();

				queue.Add(action);
			}
		}
	}
}
