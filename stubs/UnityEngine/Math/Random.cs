// Stand-in for UnityEngine.Random: one global xorshift128 generator, seeded with 0 at start so runs repeat.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;

		static Random()
		{
			InitState(0);
		}

		/// Fills the state from the seed with splitmix64 steps, so nearby seeds give unrelated sequences.
		public static void InitState(int seed)
		{
			ulong x = (ulong)(uint)seed;
			s0 = Mix(ref x);
			s1 = Mix(ref x);
			s2 = Mix(ref x);
			s3 = Mix(ref x) | 1u;
		}

		static uint Mix(ref ulong x)
		{
			x += 0x9E3779B97F4A7C15UL;
			ulong z = x;
			z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
			z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
			return (uint)((z ^ (z >> 31)) >> 16);
		}

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		/// Uniform in [0, 1], both ends included.
		public static float value
		{
			get { return (Next() & 0x7FFFFFu) / 8388607f; }
		}

		/// Uniform in [min, max], both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// Uniform in [min, max): max is excluded (and when max < min, in (max, min]).
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			if (max > min)
			{
				return (int)(min + Next() % (uint)((long)max - min));
			}
			return (int)(min - Next() % (uint)((long)min - max));
		}
	}
}
