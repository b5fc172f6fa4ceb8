/*
 * Exposes a selector's radius as a float through GetRadius.
 */
namespace PrivoTro.DragonFire.PowerSystem
{
    public interface ISelectorWithRadius
    {
        float GetRadius();
    }
}
