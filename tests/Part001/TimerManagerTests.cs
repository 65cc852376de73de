using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Part001
{
	/// <summary>
	/// CTimerManager as the loadup uses it: a wait registered with AddWaitForUpdates runs its
	/// callback in the given update of the master manager, not before and only once.
	/// </summary>
	[Collection("StandIn")]
	public class TimerManagerTests : IDisposable
	{
		private readonly string m_Dir;

		public TimerManagerTests()
		{
			m_Dir = Path.Combine(Path.GetTempPath(), "part001-timer-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_Dir);
			StandIn.Setup(m_Dir, Path.Combine(m_Dir, "persistent"), 800, 600);
		}

		public void Dispose()
		{
			CDralaviaMasterManager.Instance.RemoveManager("Timer Manager");
			Directory.Delete(m_Dir, true);
		}

		[Fact]
		public void WaitForUpdatesFiresInTheGivenUpdateAndNotBefore()
		{
			CDralaviaMasterManager master = CDralaviaMasterManager.Instance;
			master.AddManager<CTimerManager>("Timer Manager");

			int fired = 0;
			CTimerManager.Instance.AddWaitForUpdates(string.Empty, 3, delegate(CTimerManager.STimer t) { fired++; });

			master.OnUpdate(1f / 30f);
			master.OnUpdate(1f / 30f);
			Assert.Equal(0, fired);

			master.OnUpdate(1f / 30f);
			Assert.Equal(1, fired);

			master.OnUpdate(1f / 30f);
			master.OnUpdate(1f / 30f);
			Assert.Equal(1, fired);
		}
	}
}
