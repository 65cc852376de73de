using System;
using Dralavia.Utils;
using Xunit;

namespace Tests.Part001
{
	/// <summary>
	/// A weighted set read from its data form (as the "IntSet" globals are) draws, through the
	/// IRandomProvider its users hold, each value with the chance of its weight.
	/// </summary>
	[Collection("StandIn")]
	public class WeightedSetTests
	{
		[Fact]
		public void DrawsEachValueByItsWeight()
		{
			IRandomProvider<int> provider = CWeightedIntSet.Parse("1:25,2:75,3:0");
			UnityEngine.Random.InitState(1234);

			int[] counts = new int[4];
			const int DRAWS = 8000;
			for (int i = 0; i < DRAWS; ++i)
			{
				counts[provider.GetRandomValue()]++;
			}

			Assert.Equal(0, counts[3]);
			Assert.InRange(counts[1], DRAWS * 0.22, DRAWS * 0.28);
			Assert.InRange(counts[2], DRAWS * 0.72, DRAWS * 0.78);
		}
	}
}
