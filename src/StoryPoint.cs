namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A place in the single player story: an episode and a node of that episode. An episode index
	/// of -1 means no place.
	/// </summary>
	public class StoryPoint
	{
		public int episodeIndex;
		public int nodeIndex;

		public StoryPoint(int episodeIndex, int nodeIndex)
		{
			this.episodeIndex = episodeIndex;
			this.nodeIndex = nodeIndex;
		}
	}
}
