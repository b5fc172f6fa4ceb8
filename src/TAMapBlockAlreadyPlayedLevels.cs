using PrivoTro.DragonFire.SinglePlayerEpisodes;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Forces the map to only allow playing the next level in the series
	/// </summary>
	public class TAMapBlockAlreadyPlayedLevels : TABehaviour<TutorialMapBlockAlreadyPlayedLevelsDef>
	{

	}
	
	[System.Serializable]
	public class TutorialMapBlockAlreadyPlayedLevelsDef : TutorialDef
	{
		public bool lockForReplay = true;

		override protected void ActivateInstantly ()
		{
			// Assumes the revealed node is a RevealLevelNode; any other node type makes the cast
			// null and the levelId read throws.
			string nextLevel = (SingletonMonoBehaviour<MapManager>.Instance.episodeHandler.GetActiveEpisodeRevealedNode() as RevealLevelNode).levelId;
			foreach (var slot in SingletonMonoBehaviour<MapManager>.Instance.episodeHandler.GetAllLevelSlots())
			{
				// Every slot except the next level is locked, or unlocked when lockForReplay is
				// false.
				if (slot.levelId != nextLevel)
					slot.SetLockedExternal(lockForReplay);
			}
		}
	}
}
