/*
 * Generic interface exposing a read-only Value of struct type T.
 */
namespace PrivoTro.DragonFire.Mem
{
	public interface MemKey<T> where T : struct
	{
		T Value
		{
			get;
		}
	}
}
