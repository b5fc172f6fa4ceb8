// Stand-in for the engine's UnityEngine.Assertions and UnityEngine.Rendering namespaces: the game names Assert (calling none of its checks) and imports Rendering.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}

namespace UnityEngine.Rendering
{
}
