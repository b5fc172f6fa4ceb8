namespace PrivoTro.DragonFire.SinglePlayerEpisodes
{
    /// <summary>
    /// Marks an episode node that puts a playable level on the map route.
    /// </summary>
    public interface ILevelRouteNode
    {
    }
}
