using System.Linq;
using PrivoTro.DragonFire;
using Xunit;

namespace DragonFire.Tests
{
	public class PlayerRandomTests
	{
		private static int[] Draw(PlayerRandom random, int count)
		{
			// Each draw is in [0, 1000), so equal arrays of 20 draws mean equal sequences.
			return Enumerable.Range(0, count).Select(i => random.Rand(0, 1000)).ToArray();
		}

		[Fact]
		public void SameSeedsGiveTheSameSequence()
		{
			Assert.Equal(Draw(new PlayerRandom(1234, 99), 20), Draw(new PlayerRandom(1234, 99), 20));
			Assert.Equal(Draw(new PlayerRandom(1234, -1), 20), Draw(new PlayerRandom(1234, -1), 20));
		}

		[Fact]
		public void OtherSeedsGiveAnotherSequence()
		{
			Assert.NotEqual(Draw(new PlayerRandom(1234, -1), 20), Draw(new PlayerRandom(1235, -1), 20));
			// The second seed alone is enough to change the sequence.
			Assert.NotEqual(Draw(new PlayerRandom(1234, 1), 20), Draw(new PlayerRandom(1234, 2), 20));
		}

		[Fact]
		public void SeedsReadMidwayContinueTheSequenceElsewhere()
		{
			var local = new PlayerRandom(42, -1);
			Draw(local, 7);

			// What a click on a superpower sends to the other side.
			var remote = new PlayerRandom(0, -1);
			// The two seeds read after seven draws are the whole state: a generator given them
			// goes on exactly like the first, for Rand and RandF alike.
			remote.SetSeeds(local.GetValue(PlayerRandom.Values.Seed1), local.GetValue(PlayerRandom.Values.Seed2));

			Assert.Equal(Draw(local, 10), Draw(remote, 10));
			Assert.Equal(local.RandF(-3f, 3f), remote.RandF(-3f, 3f));
		}

		[Fact]
		public void DrawsStayInTheirRange()
		{
			var random = new PlayerRandom(7, -1);
			for (int i = 0; i < 200; i++)
			{
				// The upper bound is exclusive for Rand, so Rand(3, 6) gives 3, 4 or 5. RandF
				// stays within its closed range.
				Assert.InRange(random.Rand(3, 6), 3, 5);
				Assert.InRange(random.RandF(-2f, 2f), -2f, 2f);
			}
			// An empty range gives its lower bound.
			Assert.Equal(4, random.Rand(4, 4));
		}
	}
}
