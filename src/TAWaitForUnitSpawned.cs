using System;

namespace PrivoTro.DragonFire
{
#if false // TutorialFSMScripts.cs holds the fuller TutorialWaitForUnitSpawnedDef
	[System.Serializable]
	public class TutorialWaitForUnitSpawnedDef : TutorialDef
	{	
		
	}
#endif
	
	public class TAWaitForUnitSpawned : TABehaviour<TutorialWaitForUnitSpawnedDef>
	{
	}
}
