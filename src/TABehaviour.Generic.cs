/*
 * Turns an inspector-edited def into a runnable tutorial action via ShallowCopy and tags it with
 * this GameObject; the context menu test-runs a copy under the parent TutorialFSM.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public abstract class TABehaviour<T> : TABehaviour where T : TutorialDef
	{
		public T actionDef;

		public override TutorialDef GetAction()
		{
			TutorialDef action = actionDef.ShallowCopy();
			action.inspectorProxy = gameObject;
			return action;
		}

		[ContextMenu("Run Action")]
		public void RunAction()
		{
			TutorialFSM tutorialFsm = GetComponentInParent<TutorialFSM>();
			actionDef.ShallowCopy().TestRunAction(tutorialFsm);
		}
	}
}
