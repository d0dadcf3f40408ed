using ShanghaiLib;
using Xunit;

namespace Shanghai.Tests
{
	public class MyRandomTests
	{
		// x = x * 1103515245 + 12345 (wrapping), then (x & 0x7fffffff) >> 3, worked out for seed 1.
		[Fact]
		public void SeedGivesTheLinearCongruentialSequence()
		{
			var random = new MyRandom(1);
			Assert.Equal(137940948, random.Next());
			Assert.Equal(204433583, random.Next());
			Assert.Equal(17687191, random.Next());
		}

		// Next(m) is (Next() + 1) % m: 137940949 % 6 = 1; an empty range gives 0.
		[Fact]
		public void BoundedNextShiftsByOneAndEmptyRangeGivesZero()
		{
			Assert.Equal(1, new MyRandom(1).Next(6));
			Assert.Equal(0, new MyRandom(1).Next(0));
			Assert.Equal(0, new MyRandom(1).Next(5, 5));
		}
	}
}
