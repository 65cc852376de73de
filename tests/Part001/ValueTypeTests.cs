using System;
using Xunit;

namespace Tests.Part001
{
	/// <summary>
	/// STimeSpan and SGridPos as the producers and the grid use them.
	/// </summary>
	public class ValueTypeTests
	{
		[Fact]
		public void TimeRemainingOfAProductionSplitsIntoDaysHoursMinutesSeconds()
		{
			// As CRProducerBase computes it: (begin + duration) - now.
			SDateTime begin = new SDateTime(1000000);
			STimeSpan duration = new STimeSpan(100000);
			SDateTime now = new SDateTime(1000000 + 6216);

			STimeSpan remain = (begin + duration) - now;

			// 100000 - 6216 = 93784 s, which is 86400 (1 day) + 7200 (2 h) + 180 (3 min) + 4.
			Assert.Equal(93784, remain.SecondsTotal);
			Assert.Equal(1, remain.Days());
			Assert.Equal(2, remain.Hours());
			Assert.Equal(3, remain.Minutes());
			Assert.Equal(4, remain.Seconds());
		}

		[Fact]
		public void GridPositionOffsetsAndInvalidPosition()
		{
			SGridPos origin = new SGridPos(10, 20);
			SGridPos cell = origin.GetRelativePosition(2, -3);

			Assert.Equal(new SGridPos(12, 17), cell);
			Assert.True(cell.IsValid());
			Assert.False(SGridPos.Invalid.IsValid());
			Assert.True(new SGridPos(-1, -1) == SGridPos.Invalid);
			// (-1, 20) is not equal to Invalid (-1, -1), yet it is still not valid: a negative x
			// alone is enough.
			Assert.True(origin.GetRelativePosition(-11, 0) != SGridPos.Invalid);
			Assert.False(origin.GetRelativePosition(-11, 0).IsValid());
		}
	}
}
