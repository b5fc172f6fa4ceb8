/*
 * Defines a tutorial step that finishes when a named menu state is entered or left, as chosen by
 * the operation field. Its behaviour class adds nothing beyond the generic TABehaviour base.
 */
using System;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class TutorialWaitForMenuStateDef : TutorialDef, IConstructableFromJsonAuto
	{	
		public enum MenuStateOperation {enter, exit};
		
		public MenuStateOperation operation;
		public string menuStateId;
		public string enterLevelId = String.Empty;
		
		protected override void ActivateInstantly()
		{
			// register the handler to wait for a state event
			TriggerRequirement triggerRequirement = null;
			// Only the enter case passes enterLevelId; the exit requirement is built from the menu
			// state id alone.
			if ( operation == MenuStateOperation.enter) 
			{
				triggerRequirement = new HaveEnteredMenuStateRequirement(menuStateId, enterLevelId);
			} 
			else if ( operation == MenuStateOperation.exit ) 
			{
				triggerRequirement = new HaveLeftMenuStateRequirement(menuStateId);
			}
			
			this.exitRequirements.Add(triggerRequirement);
		}
	}
	
	public class TAWaitForMenuState : TABehaviour<TutorialWaitForMenuStateDef>
	{
	}
}
