/*
 * Holds the player's per-product purchase count and popup time.
 */
namespace PrivoTro.DragonFire
{
public class ProductPlayerData
{
    // purchase
    public int purchaseCounter;
    // popup
    public uint popupTime;
}
}
