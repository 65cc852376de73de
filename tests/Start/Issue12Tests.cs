using System.Linq;
using CommonUnity;
using Host;
using Xunit;
using static Tests.Start.StartTests;

namespace Tests.Start
{
	/// <summary>
	/// Issue 12: buildings on the farm (build, move, flip, sell, parts, streets, expansion zone, slots, tidying),
	/// each played from the host's start with the player's script.
	/// </summary>
	[Collection("Game start")]
	public class Issue12Tests
	{
		// uids of CEntityManager_default_0.bytes
		private const int StableWithHorses = 4, ShowGround = 9, FlowerBed = 18;

		private static GameHost StartLocal()
		{
			GameHost host = NewHost(NewFolder(),
				"GAME_SERVICE_TYPE", "LOCAL",
				"BACKEND_SERVICES_ENABLED", "false",
				"SOLLAFEN_CONNECTION_ENABLED", "false",
				"EXTERNAL_INTERFACE_ENABLED", "false");
			StartTests.Start(host);
			RunUntil(host, FarmRunning, 3000, "the farm is running");
			return host;
		}

		// The player's script, a command a line, each followed by 10 frames.
		private static void Play(GameHost _host, params string[] _lines)
		{
			foreach (string line in _lines)
			{
				_host.Execute(line);
				_host.Frames(10);
			}
		}

		private static CEntityStationary Stationary(int _uid)
		{
			return CEntityManager.Instance.GetEntityByUIDOrNull(_uid) as CEntityStationary;
		}

		[Fact]
		public void BuildingsAreMovedFlippedAndSoldButAStableWithHorsesIsNot()
		{
			GameHost host = StartLocal();
			try
			{
				Play(host, "tap 46 66", "click BuildingHUDMain/btn_MOVE", "drag 46 66 52 68", "click BuildingHUDMove/ButtonFlip", "click BuildingHUDMove/ButtonOK",
					"tap 56 60", "click BuildingHUDMain/btn_MOVE", "drag 56 60 66 56", "click BuildingHUDMove/ButtonOK");
				Assert.Equal(new SGridPos(52, 68), Stationary(FlowerBed).GridPosition);
				Assert.True(Stationary(FlowerBed).EntityFlipped);
				Assert.Equal(new SGridPos(66, 56), Stationary(ShowGround).GridPosition);

				int vc = CPlayerManager.Instance.VC;
				Play(host, "tap 52 68", "click BuildingHUDMain/btn_MOVE", "click BuildingHUDMove/ButtonRemove", "click SellDialog/BtnOk");
				Assert.Null(Stationary(FlowerBed));
				Assert.Equal(vc + 10, CPlayerManager.Instance.VC);

				Play(host, "tap 44 52", "click BuildingHUDMain/btn_MOVE", "click BuildingHUDMove/ButtonRemove");
				Assert.Contains(CLogicManager.Instance.GetLogics<CDialog>(), d => d.Identifier == "cannotSellNotEmpty");
				Assert.NotNull(Stationary(StableWithHorses));
			}
			finally
			{
				host.Execute("quit");
			}
		}
	}
}
