/*
 * Declares a card loader that adds no members beyond AsynchronousLoader and only chains to its
 * parameterless base constructor.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class AsynchronousCardLoader : AsynchronousLoader
	{
		public AsynchronousCardLoader() : base() {
		}
	}
}
