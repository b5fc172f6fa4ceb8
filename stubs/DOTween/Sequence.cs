// Stand-in for DOTween's Sequence: tweens and callbacks placed on a timeline, played, looped and eased as one tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		private sealed class Item
		{
			public float start;
			public Tween tween;
			public TweenCallback callback;
		}

		private readonly List<Item> items = new List<Item>();
		private float lastStart;
		private float timelinePosition = -1f;
		private int lastLoop;

		internal Sequence()
		{
			easeType = Ease.Linear;
		}

		public Sequence Append(Tween t)
		{
			return Insert(duration, t);
		}

		public Sequence Join(Tween t)
		{
			return Insert(lastStart, t);
		}

		public Sequence Insert(float atPosition, Tween t)
		{
			if (t == null || !t.active || t.sequenceParent != null || t == this)
			{
				return this;
			}
			t.sequenceParent = this;
			if (t.loops < 0)
			{
				t.loops = 1;
			}
			Add(new Item { start = atPosition, tween = t });
			duration = Math.Max(duration, atPosition + t.FullDuration);
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			lastStart = duration;
			duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			return InsertCallback(duration, callback);
		}

		public Sequence InsertCallback(float atPosition, TweenCallback callback)
		{
			Add(new Item { start = atPosition, callback = callback });
			duration = Math.Max(duration, atPosition);
			return this;
		}

		private void Add(Item item)
		{
			int index = items.Count;
			while (index > 0 && items[index - 1].start > item.start)
			{
				index--;
			}
			items.Insert(index, item);
			lastStart = item.start;
		}

		internal override void Apply(float eased, int loop)
		{
			if (loop != lastLoop)
			{
				bool wasBackward = loopType == LoopType.Yoyo && lastLoop % 2 == 1;
				MoveTo(wasBackward ? 0f : duration, true);
				if (loopType != LoopType.Yoyo)
				{
					MoveTo(0f, false);
					timelinePosition = -1f;
				}
				lastLoop = loop;
			}
			MoveTo(eased * duration, true);
		}

		/// Moves the timeline, rendering every nested tween the move passes through and firing the callbacks it crosses, in timeline order.
		private void MoveTo(float to, bool withCallbacks)
		{
			float from = timelinePosition;
			timelinePosition = to;
			bool forward = to >= from;
			int n = items.Count;
			for (int k = 0; k < n && active; k++)
			{
				Item item = items[forward ? k : n - 1 - k];
				if (item.tween == null)
				{
					bool crossed = forward ? item.start > from && item.start <= to : item.start < from && item.start >= to;
					if (withCallbacks && crossed)
					{
						Fire(item.callback);
					}
					continue;
				}
				Tween t = item.tween;
				float local = Mathf.Clamp(to - item.start, 0f, t.FullDuration);
				if (local != t.position || (forward && to >= item.start && !t.isComplete))
				{
					t.Goto(local, withCallbacks);
				}
			}
		}

		internal override bool TargetMissing()
		{
			foreach (Item item in items)
			{
				if (item.tween != null && item.tween.TargetMissing())
				{
					return true;
				}
			}
			return false;
		}

		internal override void KillNow()
		{
			if (!active)
			{
				return;
			}
			base.KillNow();
			foreach (Item item in items)
			{
				item.tween?.KillNow();
			}
		}
	}
}
