/*
 * Contract for an object that can fade out before being destroyed.
 */
namespace PrivoTro.DragonFire
{
public interface IFadable
{
	void FadeOutBeforeDestroying();
}
}
