using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Part001
{
	[Collection("StandIn")]
	public class TweenUtilsTests
	{
		[Fact]
		public void CallDelayedFiresAfterItsTimeAndNotBefore()
		{
			string dir = Directory.CreateTempSubdirectory("part001").FullName;
			StandIn.Setup(dir, dir, 1024, 768);
			Holoville.HOTween.HOTween.Init(true);
			int calls = 0;

			CTweenUtils.CallDelayed(() => calls++, 1f);
			// Nine 0.1 s frames make 0.9 s, short of the 1 s delay. The tenth and eleventh frames
			// bring the total to 1.1 s.
			for (int i = 0; i < 9; ++i)
			{
				StandIn.Frame(0.1f);
			}
			Assert.Equal(0, calls);

			StandIn.Frame(0.1f);
			StandIn.Frame(0.1f);
			Assert.Equal(1, calls);

			StandIn.Frame(0.1f);
			Assert.Equal(1, calls);
		}
	}
}
