using System;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialWaitForUnitSpawnedDef : TutorialDef
	{	
		
	}
	
	public class TAWaitForUnitSpawned : TABehaviour<TutorialWaitForUnitSpawnedDef>
	{
	}
}
