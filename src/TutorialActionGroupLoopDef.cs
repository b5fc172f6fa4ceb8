/*
 * Tutorial action that asks its action group to restart the list containing this action. It uses
 * the group from InitFromJSON when set, otherwise the referenced TAActionGroup's def.
 */
using System;

using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TAActionGroupLoop : TABehaviour<TutorialActionGroupLoopDef>
	{
	}

	[Serializable]
	public class TutorialActionGroupLoopDef : TutorialDef, IConstructableFromJsonActionGroup
	{
		public TAActionGroup actionGroup;
		public TutorialActionGroupDef group;

		public void InitFromJSON(string json, TutorialActionGroupDef group)
		{
			this.group = group;
		}


		protected override void ActivateInstantly()
		{
			if (group == null)
			{
				actionGroup.actionDef.Loop(this);
			}
			else
			{
				group.Loop(this);
			}
		}
	}
}
