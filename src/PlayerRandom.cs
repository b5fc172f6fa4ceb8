namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A player's or unit's own random sequence: a multiply-with-carry generator whose whole state
	/// is two seeds. Reading the seeds and setting them elsewhere makes both sides draw the same
	/// numbers from then on, so shared randomness needs only the two values sent.
	/// </summary>
	public class PlayerRandom
	{
		public enum Values
		{
			Seed1,
			Seed2
		}

		private uint z;
		private uint w;

		/// <summary>
		/// A seed2 of -1 derives the second seed from the first.
		/// </summary>
		public PlayerRandom(int seed1, int seed2)
		{
			SetSeeds(seed1, seed2);
		}

		public void SetSeeds(int seed1, int seed2)
		{
			if (seed2 == -1)
			{
				seed2 = unchecked(seed1 * 69069 + 12345);
			}
			// A zero half would stay zero forever, so it is replaced by a fixed value.
			z = seed1 == 0 ? 362436069u : unchecked((uint)seed1);
			w = seed2 == 0 ? 521288629u : unchecked((uint)seed2);
		}

		public int GetValue(Values value)
		{
			return unchecked((int)(value == Values.Seed1 ? z : w));
		}

		private uint Next()
		{
			z = 36969u * (z & 65535u) + (z >> 16);
			w = 18000u * (w & 65535u) + (w >> 16);
			return unchecked((z << 16) + w);
		}

		/// <summary>
		/// An int from min up to but not including max, as UnityEngine.Random.Range gives; min when
		/// the range is empty.
		/// </summary>
		public int Rand(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return min + (int)(Next() % (uint)(max - min));
		}

		/// <summary>
		/// A float from min to max.
		/// </summary>
		public float RandF(float min, float max)
		{
			return min + (float)(Next() / 4294967296.0) * (max - min);
		}
	}
}
