// Stand-in for Spine's AnimationState: tracks of playing animations that Update advances, firing the keyed events, Complete at the end of each pass and End when an entry stops.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class AnimationStateData
	{
		public SkeletonData SkeletonData { get; private set; }

		public AnimationStateData(SkeletonData skeletonData)
		{
			SkeletonData = skeletonData;
		}
	}

	public class TrackEntry
	{
		internal readonly Animation animation;
		internal readonly bool loop;
		internal float lastTime = -1f;
		internal bool completed, ended;
		public float time;
		public float endTime;

		public Animation Animation { get { return animation; } }

		public float Time { get { return time; } set { time = value; } }

		internal TrackEntry(Animation animation, bool loop)
		{
			this.animation = animation;
			this.loop = loop;
			endTime = animation.duration;
		}
	}

	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);

		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		private readonly List<TrackEntry> tracks = new List<TrackEntry>();
		private readonly List<TrackEntry> finished = new List<TrackEntry>();

		public AnimationStateData Data { get; private set; }

		public AnimationState(AnimationStateData data)
		{
			Data = data;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		/// <summary>
		/// The entry that was playing on the track gets End while it is still current; the new one
		/// gets Start once it is.
		/// </summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Animation animation = Data.SkeletonData.FindAnimation(animationName);
			if (animation == null)
			{
				throw new ArgumentException("Animation not found: " + animationName, "animationName");
			}
			TrackEntry entry = new TrackEntry(animation, loop);
			while (tracks.Count <= trackIndex)
			{
				tracks.Add(null);
			}
			EndEntry(trackIndex, tracks[trackIndex]);
			tracks[trackIndex] = entry;
			if (Start != null)
			{
				Start(this, trackIndex);
			}
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			TrackEntry entry = GetCurrent(trackIndex);
			EndEntry(trackIndex, entry);
			if (entry != null && tracks[trackIndex] == entry)
			{
				tracks[trackIndex] = null;
			}
		}

		private void EndEntry(int trackIndex, TrackEntry entry)
		{
			if (entry != null && !entry.ended)
			{
				entry.ended = true;
				if (End != null)
				{
					End(this, trackIndex);
				}
			}
		}

		/// <summary>
		/// Advances every track. A handler may replace or clear the entry it is told about; the
		/// rest of that entry's step is then skipped.
		/// </summary>
		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry entry = tracks[i];
				if (entry == null)
				{
					continue;
				}
				float previous = entry.time;
				entry.time += delta;
				if (!FireKeyedEvents(i, entry) || !FireComplete(i, entry, previous))
				{
					continue;
				}
				if (!entry.loop && entry.time >= entry.endTime)
				{
					finished.Add(entry);
					ClearTrack(i);
				}
			}
		}

		private bool FireKeyedEvents(int trackIndex, TrackEntry entry)
		{
			float from = entry.lastTime, to = entry.time, duration = entry.animation.duration;
			entry.lastTime = entry.time;
			if (entry.loop && duration > 0f)
			{
				to %= duration;
				if (from > 0f)
				{
					from %= duration;
				}
			}
			ExposedList<Event> fired = new ExposedList<Event>();
			foreach (Timeline timeline in entry.animation.timelines)
			{
				EventTimeline events = timeline as EventTimeline;
				if (events != null)
				{
					events.Apply(null, from, to, fired, 1f);
				}
			}
			foreach (Event e in fired)
			{
				if (Event != null)
				{
					Event(this, trackIndex, e);
				}
				if (tracks[trackIndex] != entry)
				{
					return false;
				}
			}
			return true;
		}

		private bool FireComplete(int trackIndex, TrackEntry entry, float previous)
		{
			float end = entry.endTime;
			int loopCount;
			if (entry.loop)
			{
				if (end <= 0f || (int)(previous / end) >= (int)(entry.time / end))
				{
					return true;
				}
				loopCount = (int)(entry.time / end);
			}
			else
			{
				if (entry.completed || entry.time < end)
				{
					return true;
				}
				entry.completed = true;
				loopCount = 1;
			}
			if (Complete != null)
			{
				Complete(this, trackIndex, loopCount);
			}
			return tracks[trackIndex] == entry;
		}

		/// <summary>
		/// Poses the skeleton with each track's animation at its current time. An entry that ran
		/// to its end in the last Update still leaves its final pose.
		/// </summary>
		public void Apply(Skeleton skeleton)
		{
			foreach (TrackEntry entry in finished)
			{
				entry.animation.Apply(skeleton, entry.endTime, entry.endTime, false, null);
			}
			finished.Clear();
			foreach (TrackEntry entry in tracks)
			{
				if (entry != null)
				{
					entry.animation.Apply(skeleton, entry.time, entry.time, entry.loop, null);
				}
			}
		}
	}
}
