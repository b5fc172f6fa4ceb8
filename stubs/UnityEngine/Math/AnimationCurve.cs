// Stand-in for UnityEngine.AnimationCurve, Keyframe and WrapMode: a curve of keys evaluated as cubic Hermite segments.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity also has Clamp, equal to Once; this stub leaves it out.
	/// </summary>
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8
	}

	/// <summary>
	/// Unity's Keyframe also carries weights and a weighted mode; here every segment is an
	/// unweighted Hermite curve.
	/// </summary>
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
			: this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public WrapMode preWrapMode = WrapMode.ClampForever;
		public WrapMode postWrapMode = WrapMode.ClampForever;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve()
			: this(new Keyframe[0])
		{
		}

		/// A copy of the keys; setting stores a copy sorted by time.
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				Keyframe[] sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				for (int i = 1; i < sorted.Length; i++)
				{
					Keyframe key = sorted[i];
					int j = i - 1;
					for (; j >= 0 && sorted[j].time > key.time; j--)
					{
						sorted[j + 1] = sorted[j];
					}
					sorted[j + 1] = key;
				}
				m_Keys = sorted;
			}
		}

		public int length
		{
			get { return m_Keys.Length; }
		}

		public Keyframe this[int index]
		{
			get { return m_Keys[index]; }
		}

		public float Evaluate(float time)
		{
			int count = m_Keys.Length;
			if (count == 0)
			{
				return 0f;
			}
			Keyframe first = m_Keys[0];
			Keyframe last = m_Keys[count - 1];
			if (count == 1)
			{
				return first.value;
			}
			float span = last.time - first.time;
			if (time < first.time)
			{
				time = Wrap(preWrapMode, time, first.time, span);
			}
			else if (time > last.time)
			{
				time = Wrap(postWrapMode, time, first.time, span);
			}
			if (time <= first.time)
			{
				return first.value;
			}
			if (time >= last.time)
			{
				return last.value;
			}
			int i = 1;
			while (m_Keys[i].time < time)
			{
				i++;
			}
			return Hermite(m_Keys[i - 1], m_Keys[i], time);
		}

		/// Loop and PingPong bring the time back into the keys' span; other modes hold the end value.
		static float Wrap(WrapMode mode, float time, float start, float span)
		{
			if (span <= 0f)
			{
				return time;
			}
			if (mode == WrapMode.Loop)
			{
				return start + Mathf.Repeat(time - start, span);
			}
			if (mode == WrapMode.PingPong)
			{
				return start + Mathf.PingPong(time - start, span);
			}
			return time;
		}

		static float Hermite(Keyframe a, Keyframe b, float time)
		{
			float dt = b.time - a.time;
			if (dt <= 0f)
			{
				return b.value;
			}
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
			{
				return a.value;
			}
			float s = (time - a.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value
				+ (s3 - 2f * s2 + s) * dt * a.outTangent
				+ (-2f * s3 + 3f * s2) * b.value
				+ (s3 - s2) * dt * b.inTangent;
		}
	}
}
