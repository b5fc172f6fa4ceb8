/*
 * Defines a tutorial step whose exit requirement is a TutorialMessageRequirement built from
 * messageName with its flag set to true.
 */
using System;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class TutorialWaitForMessage : TutorialDef
	{
		public string messageName;
		
		protected override void ActivateInstantly()
		{
			TutorialMessageRequirement triggerRequirement = new TutorialMessageRequirement(messageName, true);
			exitRequirements.Add(triggerRequirement);
		}
	}
	
	public class TAWaitForMessage : TABehaviour<TutorialWaitForMessage>
	{
	}
}
