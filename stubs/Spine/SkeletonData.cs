// Stand-in for Spine's skeleton setup data: SkeletonData with its bones, slots, skins, events and animations, found by name.
namespace Spine
{
	public class SkeletonData
	{
		internal readonly ExposedList<BoneData> bones = new ExposedList<BoneData>();
		internal readonly ExposedList<SlotData> slots = new ExposedList<SlotData>();
		internal readonly ExposedList<Skin> skins = new ExposedList<Skin>();
		internal readonly ExposedList<EventData> events = new ExposedList<EventData>();
		public ExposedList<Animation> animations = new ExposedList<Animation>();
		internal Skin defaultSkin;
		internal float height;

		public ExposedList<Animation> Animations { get { return animations; } }

		public float Height { get { return height; } }

		/// <summary>
		/// Here a null name is looked up like any other, while Spine's finders throw
		/// ArgumentNullException.
		/// </summary>
		internal int FindBoneIndex(string boneName)
		{
			for (int i = 0; i < bones.Count; i++)
			{
				if (bones.Items[i].name == boneName)
				{
					return i;
				}
			}
			return -1;
		}

		internal int FindSlotIndex(string slotName)
		{
			for (int i = 0; i < slots.Count; i++)
			{
				if (slots.Items[i].name == slotName)
				{
					return i;
				}
			}
			return -1;
		}

		public Skin FindSkin(string skinName)
		{
			foreach (Skin skin in skins)
			{
				if (skin.Name == skinName)
				{
					return skin;
				}
			}
			return null;
		}

		public EventData FindEvent(string eventDataName)
		{
			foreach (EventData data in events)
			{
				if (data.name == eventDataName)
				{
					return data;
				}
			}
			return null;
		}

		public Animation FindAnimation(string animationName)
		{
			foreach (Animation animation in animations)
			{
				if (animation.name == animationName)
				{
					return animation;
				}
			}
			return null;
		}
	}

	public class BoneData
	{
		internal string name;
		internal BoneData parent;
		internal float x, y, rotation, scaleX = 1f, scaleY = 1f;
	}

	public class SlotData
	{
		internal string name;
		internal BoneData boneData;
		internal string attachmentName;
	}

	public class EventData
	{
		public string name;

		public string Name { get { return name; } }

		public string String { get; set; }
	}

	public class Event
	{
		public EventData Data { get; private set; }

		public Event(EventData data)
		{
			Data = data;
		}
	}
}
