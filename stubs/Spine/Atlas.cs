// Stand-in for Spine's atlas pieces: a page holding the renderer's material and a named region on it.
namespace Spine
{
	public class AtlasPage
	{
		public string name;
		public object rendererObject;
	}

	public class AtlasRegion
	{
		public string name;
		public AtlasPage page;
	}
}
