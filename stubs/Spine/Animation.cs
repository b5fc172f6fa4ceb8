// Stand-in for Spine's Animation and its timelines: keyed bone translation and scale with linear or stepped curves, and keyed events.
using System;

namespace Spine
{
	public class Animation
	{
		public string name;
		public float duration;
		public ExposedList<Timeline> timelines;

		public string Name { get { return name; } }

		public float Duration { get { return duration; } }

		public Animation(string name, ExposedList<Timeline> timelines, float duration)
		{
			this.name = name;
			this.timelines = timelines;
			this.duration = duration;
		}

		/// <summary>
		/// Poses the skeleton at time and adds to events the events keyed after lastTime up to
		/// time. A looping animation wraps both times into its duration.
		/// </summary>
		public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events)
		{
			if (loop && duration > 0f)
			{
				time %= duration;
				if (lastTime > 0f)
				{
					lastTime %= duration;
				}
			}
			foreach (Timeline timeline in timelines)
			{
				timeline.Apply(skeleton, lastTime, time, events, 1f);
			}
		}
	}

	public abstract class CurveTimeline : Timeline
	{
		private readonly bool[] stepped;

		public int FrameCount { get { return stepped.Length + 1; } }

		protected CurveTimeline(int frameCount)
		{
			stepped = new bool[Math.Max(0, frameCount - 1)];
		}

		public void SetLinear(int frameIndex)
		{
			stepped[frameIndex] = false;
		}

		public void SetStepped(int frameIndex)
		{
			stepped[frameIndex] = true;
		}

		/// <summary>
		/// How far between frame frameIndex and the next one the value has moved, given the
		/// fraction of the time that has passed.
		/// </summary>
		protected float GetCurvePercent(int frameIndex, float percent)
		{
			return stepped[frameIndex] ? 0f : Math.Max(0f, Math.Min(1f, percent));
		}

		public abstract void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
	}

	/// <summary>
	/// Frames are stored as time, x, y triples. The keyed values are added to the bone's setup
	/// position.
	/// </summary>
	public class TranslateTimeline : CurveTimeline
	{
		internal int boneIndex;
		internal readonly float[] frames;

		public TranslateTimeline(int frameCount) : base(frameCount)
		{
			frames = new float[frameCount * 3];
		}

		internal void SetFrame(int frameIndex, float time, float x, float y)
		{
			frames[frameIndex * 3] = time;
			frames[frameIndex * 3 + 1] = x;
			frames[frameIndex * 3 + 2] = y;
		}

		/// <summary>
		/// The keyed x and y at time, or false before the first frame.
		/// </summary>
		protected bool Sample(float time, out float x, out float y)
		{
			x = y = 0f;
			if (frames.Length == 0 || time < frames[0])
			{
				return false;
			}
			int frame = 0;
			while (frame + 3 < frames.Length && frames[frame + 3] <= time)
			{
				frame += 3;
			}
			x = frames[frame + 1];
			y = frames[frame + 2];
			if (frame + 3 < frames.Length)
			{
				float percent = GetCurvePercent(frame / 3, (time - frames[frame]) / (frames[frame + 3] - frames[frame]));
				x += (frames[frame + 4] - x) * percent;
				y += (frames[frame + 5] - y) * percent;
			}
			return true;
		}

		public override void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha)
		{
			float x, y;
			if (Sample(time, out x, out y))
			{
				Bone bone = skeleton.bones.Items[boneIndex];
				bone.x += (bone.data.x + x - bone.x) * alpha;
				bone.y += (bone.data.y + y - bone.y) * alpha;
			}
		}
	}

	/// <summary>
	/// The keyed values multiply the bone's setup scale.
	/// </summary>
	public class ScaleTimeline : TranslateTimeline
	{
		public ScaleTimeline(int frameCount) : base(frameCount)
		{
		}

		public override void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha)
		{
			float x, y;
			if (Sample(time, out x, out y))
			{
				Bone bone = skeleton.bones.Items[boneIndex];
				bone.scaleX += (bone.data.scaleX * x - bone.scaleX) * alpha;
				bone.scaleY += (bone.data.scaleY * y - bone.scaleY) * alpha;
			}
		}
	}

	public class EventTimeline : Timeline
	{
		public float[] frames;
		private readonly Event[] events;

		public Event[] Events { get { return events; } }

		public EventTimeline(int frameCount)
		{
			frames = new float[frameCount];
			events = new Event[frameCount];
		}

		internal void SetFrame(int frameIndex, float time, Event e)
		{
			frames[frameIndex] = time;
			events[frameIndex] = e;
		}

		/// <summary>
		/// Adds the events keyed after lastTime up to and including time. When time has wrapped
		/// below lastTime, the rest of the previous loop and the start of the new one both count.
		/// </summary>
		public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
		{
			if (firedEvents == null)
			{
				return;
			}
			if (lastTime > time)
			{
				Apply(skeleton, lastTime, float.MaxValue, firedEvents, alpha);
				lastTime = -1f;
			}
			for (int i = 0; i < frames.Length; i++)
			{
				if (frames[i] > lastTime && frames[i] <= time)
				{
					firedEvents.Add(events[i]);
				}
			}
		}
	}
}
