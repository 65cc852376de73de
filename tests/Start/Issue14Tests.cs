using System;
using System.Linq;
using CommonUnity;
using Host;
using Xunit;

namespace Tests.Start
{
	/// <summary>
	/// Running the farm from the host's start: visitors, production, staff, skipping time with RC and
	/// exhibitions. The game's timers follow the clock; a test lets time pass by moving the game's
	/// clock offset on, as the server time does.
	/// </summary>
	[Collection("Game start")]
	public class Issue14Tests
	{
		private const int StaffUid = 15;

		private static GameHost StartLocal()
		{
			GameHost host = StartTests.NewHost(StartTests.NewFolder(),
				"GAME_SERVICE_TYPE", "LOCAL",
				"BACKEND_SERVICES_ENABLED", "false",
				"SOLLAFEN_CONNECTION_ENABLED", "false",
				"EXTERNAL_INTERFACE_ENABLED", "false");
			StartTests.Start(host);
			StartTests.RunUntil(host, StartTests.FarmRunning, 3000, "the farm is running");
			return host;
		}

		// Time passes: the clock moves on by the seconds, and the producers see the new second.
		private static void Pass(GameHost _host, int _seconds)
		{
			SDateTime.m_DiffFromSystemTime = new STimeSpan(SDateTime.m_DiffFromSystemTime.SecondsTotal + _seconds);
			_host.Frames(2);
			SDateTime.m_DiffFromSystemTime = new STimeSpan(SDateTime.m_DiffFromSystemTime.SecondsTotal + 1);
			_host.Frames(2);
		}

		// Whether a logic of the class is running (several of the game's dialogs are internal).
		private static bool LogicOpen(string _class)
		{
			return CLogicManager.Instance.LogicList.Any(_logic => _logic.GetType().Name == _class);
		}

		private static int VC
		{
			get { return CPlayerManager.Instance.GetResourceAmount(CRTypes.EResourceType.VC); }
		}

		[Fact]
		public void StaffContractRunsOutAndIsRenewedOnlyWithTheCoins()
		{
			STimeSpan clock = SDateTime.m_DiffFromSystemTime;
			GameHost host = StartLocal();
			try
			{
				var staff = (CEntityPersonal)CEntityManager.Instance.GetEntityByUID(StaffUid);
				var contract = staff.GetProducer<CPersonalLifetimeProducer>();
				Assert.True(contract.IsRunning);

				// The contract runs out: the reminder opens, and OK renews it for its price.
				Pass(host, 86400 + 60);
				StartTests.RunUntil(host, () => LogicOpen("CPersonalRebuyPopupDialog"), 300, "the contract reminder opens");
				host.Frames(30);
				int coins = VC;
				host.Execute("click DialogPersonalReminder/BtnOk");
				host.Frames(30);
				Assert.False(LogicOpen("CPersonalRebuyPopupDialog"));
				Assert.True(contract.IsRunning);
				Assert.Equal(coins - 100, VC);

				// It runs out again with too few coins: OK shows what is missing and renews nothing.
				CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.VC, 50 - VC, false, null);
				Pass(host, 86400 + 60);
				StartTests.RunUntil(host, () => LogicOpen("CPersonalRebuyPopupDialog"), 300, "the contract reminder opens again");
				host.Frames(30);
				host.Execute("click DialogPersonalReminder/BtnOk");
				host.Frames(30);
				Assert.True(LogicOpen("CCostDialog"));
				Assert.False(contract.IsRunning);
				Assert.Equal(50, VC);
			}
			finally
			{
				host.Execute("quit");
				SDateTime.m_DiffFromSystemTime = clock;
			}
		}
	}
}
