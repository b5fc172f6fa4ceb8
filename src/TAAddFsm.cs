/*
 * Tutorial action that, when activated, attaches subFSM as a child of the running tutorial FSM
 * under the key id.
 */
using System;

using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TAAddFSM : TABehaviour<TutorialAddSubFsmDef>
	{
	}

	[Serializable]
	public class TutorialAddSubFsmDef : TutorialDef
	{
		public string id;
		public TutorialFSM subFSM;
		protected override void ActivateInstantly()
		{
			fsm.AddChild(id, subFSM);
		}
	}
}
