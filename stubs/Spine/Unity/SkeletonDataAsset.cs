// Stand-in for Spine's SkeletonDataAsset: instead of exported skeleton files it holds a plain description (bones, slots, skins, events, animations) that a prefab builder fills, and builds the SkeletonData from it once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject
	{
		public float height;
		public BoneForm[] bones = new BoneForm[0];
		public SlotForm[] slots = new SlotForm[0];
		public SkinForm[] skins = new SkinForm[0];
		public EventForm[] events = new EventForm[0];
		public AnimationForm[] animations = new AnimationForm[0];

		private SkeletonData skeletonData;
		private AnimationStateData stateData;

		internal AnimationStateData GetAnimationStateData()
		{
			if (stateData == null)
			{
				stateData = new AnimationStateData(GetSkeletonData());
			}
			return stateData;
		}

		/// <summary>
		/// Without bones the skeleton gets a single "root" bone. Slots without a bone sit on the
		/// first bone, and a slot's setup attachment that the default skin lacks becomes a blank
		/// region there. Events keyed by an animation but not listed are added.
		/// </summary>
		internal SkeletonData GetSkeletonData()
		{
			if (skeletonData != null)
			{
				return skeletonData;
			}
			SkeletonData data = new SkeletonData();
			data.height = height;
			foreach (BoneForm form in bones.Length == 0 ? new[] { new BoneForm { name = "root" } } : bones)
			{
				int parent = form.parent == null ? -1 : data.FindBoneIndex(form.parent);
				data.bones.Add(new BoneData
				{
					name = form.name, parent = parent < 0 ? null : data.bones.Items[parent],
					x = form.x, y = form.y, rotation = form.rotation, scaleX = form.scaleX, scaleY = form.scaleY
				});
			}
			foreach (SlotForm form in slots)
			{
				int bone = form.bone == null ? -1 : data.FindBoneIndex(form.bone);
				data.slots.Add(new SlotData { name = form.name, boneData = data.bones.Items[Math.Max(0, bone)], attachmentName = form.attachment });
			}
			foreach (SkinForm form in skins)
			{
				Skin skin = new Skin(form.name);
				foreach (AttachmentForm attachment in form.attachments)
				{
					int slot = data.FindSlotIndex(attachment.slot);
					if (slot >= 0)
					{
						skin.AddAttachment(slot, attachment.name, attachment.Build());
					}
				}
				data.skins.Add(skin);
			}
			data.defaultSkin = data.FindSkin("default");
			if (data.defaultSkin == null)
			{
				data.defaultSkin = new Skin("default");
				data.skins.Add(data.defaultSkin);
			}
			for (int i = 0; i < data.slots.Count; i++)
			{
				string name = data.slots.Items[i].attachmentName;
				if (name != null && data.defaultSkin.GetAttachment(i, name) == null)
				{
					data.defaultSkin.AddAttachment(i, name, new AttachmentForm { name = name }.Build());
				}
			}
			foreach (EventForm form in events)
			{
				data.events.Add(new EventData { name = form.name, String = form.stringValue });
			}
			foreach (AnimationForm form in animations)
			{
				data.animations.Add(form.Build(data));
			}
			skeletonData = data;
			return data;
		}
	}

	[Serializable]
	public class BoneForm
	{
		public string name;
		public string parent;
		public float x, y, rotation, scaleX = 1f, scaleY = 1f;
	}

	[Serializable]
	public class SlotForm
	{
		public string name;
		public string bone;
		public string attachment;
	}

	[Serializable]
	public class SkinForm
	{
		public string name = "default";
		public AttachmentForm[] attachments = new AttachmentForm[0];
	}

	[Serializable]
	public class AttachmentForm
	{
		public string slot;
		public string name;
		public AttachmentType type;
		public float x, y, width = 1f, height = 1f;

		internal Attachment Build()
		{
			if (type == AttachmentType.mesh || type == AttachmentType.skinnedmesh)
			{
				float left = x - width / 2f, right = x + width / 2f, bottom = y - height / 2f, top = y + height / 2f;
				return new MeshAttachment(name) { vertices = new[] { left, bottom, left, top, right, top, right, bottom } };
			}
			RegionAttachment region = new RegionAttachment(name) { x = x, y = y, width = width, height = height };
			region.UpdateOffset();
			return region;
		}
	}

	[Serializable]
	public class EventForm
	{
		public string name;
		public string stringValue;
	}

	[Serializable]
	public class AnimationForm
	{
		public string name;
		public float duration = 1f;
		public EventKeyForm[] events = new EventKeyForm[0];
		public BoneKeyForm[] boneKeys = new BoneKeyForm[0];

		/// <summary>
		/// Keys of one bone and kind (translate or scale) form one timeline, in time order.
		/// </summary>
		internal Animation Build(SkeletonData data)
		{
			ExposedList<Timeline> timelines = new ExposedList<Timeline>();
			foreach (IGrouping<KeyValuePair<string, bool>, BoneKeyForm> group in boneKeys.GroupBy(k => new KeyValuePair<string, bool>(k.bone, k.scale)))
			{
				int bone = data.FindBoneIndex(group.Key.Key);
				if (bone < 0)
				{
					continue;
				}
				BoneKeyForm[] keys = group.OrderBy(k => k.time).ToArray();
				TranslateTimeline timeline = group.Key.Value ? new ScaleTimeline(keys.Length) : new TranslateTimeline(keys.Length);
				timeline.boneIndex = bone;
				for (int i = 0; i < keys.Length; i++)
				{
					timeline.SetFrame(i, keys[i].time, keys[i].x, keys[i].y);
				}
				timelines.Add(timeline);
			}
			if (events.Length > 0)
			{
				EventKeyForm[] keys = events.OrderBy(k => k.time).ToArray();
				EventTimeline timeline = new EventTimeline(keys.Length);
				for (int i = 0; i < keys.Length; i++)
				{
					EventData eventData = data.FindEvent(keys[i].name);
					if (eventData == null)
					{
						eventData = new EventData { name = keys[i].name };
						data.events.Add(eventData);
					}
					timeline.SetFrame(i, keys[i].time, new Event(eventData));
				}
				timelines.Add(timeline);
			}
			return new Animation(name, timelines, duration);
		}
	}

	[Serializable]
	public class EventKeyForm
	{
		public string name;
		public float time;
	}

	/// <summary>
	/// A translate key moves the bone by x, y from its setup position; a scale key (scale set)
	/// multiplies its setup scale by x, y.
	/// </summary>
	[Serializable]
	public class BoneKeyForm
	{
		public string bone;
		public float time;
		public float x, y;
		public bool scale;
	}
}
