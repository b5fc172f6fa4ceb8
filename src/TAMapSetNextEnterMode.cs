namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Sets the map mode used the next time the map is entered
	/// </summary>
	public class TAMapSetNextEnterMode : TABehaviour<TutorialMapSetNextEnterModeDef>
	{
	}

	[System.Serializable]
	public class TutorialMapSetNextEnterModeDef : TutorialDef
	{
		public MapMode setMapMode = MapMode.None;

		override protected void ActivateInstantly()
		{
			// None leaves whatever mode was already queued for the next map entry.
			if (setMapMode != MapMode.None) {
				MapManager.SetMapModeForNextMapEntering(setMapMode);
			}
		}
	}
}
