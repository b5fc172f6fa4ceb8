/*
 * Tutorial action that ends an action group. It uses the group given through InitFromJSON if set,
 * otherwise the def of the referenced TAActionGroup component; the json text is ignored.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TAActionGroupEnd : TABehaviour<TutorialActionGroupEndDef>
	{
	}

	[Serializable]
	public class TutorialActionGroupEndDef : TutorialDef, IConstructableFromJsonActionGroup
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
				actionGroup.actionDef.End();
			}
			else
			{
				group.End();
			}
		}
	}
}
