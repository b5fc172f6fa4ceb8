/*
 * Lists the map views a caller can be in, with None meaning no view.
 */
namespace PrivoTro.DragonFire
{
	public enum MapMode
	{
		MainMenuView,
		EpisodeView,
		LevelNodeView,
		None
	}
}
