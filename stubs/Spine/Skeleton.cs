// Stand-in for Spine's Skeleton: the live bones and slots built from a SkeletonData, with its skin, colour and flip.
namespace Spine
{
	public class Skeleton
	{
		public SkeletonData data;
		internal readonly ExposedList<Bone> bones = new ExposedList<Bone>();
		internal readonly ExposedList<Slot> slots = new ExposedList<Slot>();
		internal Skin skin;
		internal float r = 1f, g = 1f, b = 1f, a = 1f;
		internal float time;
		internal bool flipX;

		public SkeletonData Data { get { return data; } }

		public ExposedList<Bone> Bones { get { return bones; } }

		public Skin Skin { get { return skin; } }

		public bool FlipX { get { return flipX; } set { flipX = value; } }

		public Skeleton(SkeletonData data)
		{
			this.data = data;
			foreach (BoneData boneData in data.bones)
			{
				Bone parent = boneData.parent == null ? null : bones.Items[data.FindBoneIndex(boneData.parent.name)];
				bones.Add(new Bone(boneData, this, parent));
			}
			foreach (SlotData slotData in data.slots)
			{
				slots.Add(new Slot(slotData, bones.Items[data.FindBoneIndex(slotData.boneData.name)]));
			}
			for (int i = 0; i < slots.Count; i++)
			{
				string name = slots.Items[i].data.attachmentName;
				slots.Items[i].Attachment = name == null ? null : GetAttachment(i, name);
			}
			UpdateWorldTransform();
		}

		public void UpdateWorldTransform()
		{
			foreach (Bone bone in bones)
			{
				bone.UpdateWorldTransform();
			}
		}

		public void Update(float delta)
		{
			time += delta;
		}

		public Bone FindBone(string boneName)
		{
			int index = data.FindBoneIndex(boneName);
			return index < 0 ? null : bones.Items[index];
		}

		public int FindBoneIndex(string boneName)
		{
			return data.FindBoneIndex(boneName);
		}

		public Slot FindSlot(string slotName)
		{
			int index = data.FindSlotIndex(slotName);
			return index < 0 ? null : slots.Items[index];
		}

		public int FindSlotIndex(string slotName)
		{
			return data.FindSlotIndex(slotName);
		}

		/// <summary>
		/// Each slot keeps the name it shows (or its setup name) and takes that attachment from the
		/// new skin, or from the default skin when the new skin has none by that name.
		/// </summary>
		public void SetSkin(Skin newSkin)
		{
			for (int i = 0; i < slots.Count; i++)
			{
				Slot slot = slots.Items[i];
				string name = slot.Attachment != null ? slot.Attachment.Name : slot.data.attachmentName;
				if (name != null)
				{
					Attachment attachment = newSkin == null ? null : newSkin.GetAttachment(i, name);
					slot.Attachment = attachment ?? (data.defaultSkin == null ? null : data.defaultSkin.GetAttachment(i, name));
				}
			}
			skin = newSkin;
		}

		/// <summary>
		/// Looks in the given skin first and then in the default skin.
		/// </summary>
		public Attachment GetAttachment(Skin fromSkin, string slotName, string attachmentName)
		{
			int index = data.FindSlotIndex(slotName);
			if (index < 0)
			{
				return null;
			}
			Attachment attachment = fromSkin == null ? null : fromSkin.GetAttachment(index, attachmentName);
			return attachment ?? GetAttachment(index, attachmentName);
		}

		internal Attachment GetAttachment(int slotIndex, string attachmentName)
		{
			Attachment attachment = skin == null ? null : skin.GetAttachment(slotIndex, attachmentName);
			if (attachment == null && data.defaultSkin != null)
			{
				attachment = data.defaultSkin.GetAttachment(slotIndex, attachmentName);
			}
			return attachment;
		}
	}
}
