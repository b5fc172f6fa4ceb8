/*
 * Tutorial action that broadcasts FocusOutUnit. When waitToComplete is set it stays active until a
 * FocusOutCompleted message arrives; otherwise it adds no wait.
 */
using System;

using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TAFocusOut : TABehaviour<TutorialFocusOutDef>
	{
	}

	[Serializable]
	public class TutorialFocusOutDef : TutorialDef
	{
		public bool waitToComplete;

		protected override void ActivateInstantly()
		{
			Messenger.Broadcast("FocusOutUnit");

			if (waitToComplete)
			{
				TutorialMessageRequirement completeRequirement = new TutorialMessageRequirement("FocusOutCompleted");
				exitRequirements.Add(completeRequirement);
			}
		}
	}
}
