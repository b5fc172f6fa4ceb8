// Stand-in for Spine's Slot: the attachment a slot currently shows on its bone.
namespace Spine
{
	public class Slot
	{
		internal readonly SlotData data;
		internal readonly Bone bone;

		public Attachment Attachment { get; set; }

		internal Slot(SlotData data, Bone bone)
		{
			this.data = data;
			this.bone = bone;
		}
	}
}
