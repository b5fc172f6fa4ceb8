using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Reuses objects: Get hands out a kept one or a new one, Release keeps it for the next Get.
	/// Released objects are kept as they are; callers clear them.
	/// </summary>
	public class ObjectPool<T> where T : new()
	{
		private readonly Stack<T> pool = new Stack<T>();

		public T Get()
		{
			return pool.Count > 0 ? pool.Pop() : new T();
		}

		public void Release(T item)
		{
			pool.Push(item);
		}
	}
}
