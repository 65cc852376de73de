using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using CommonUnity;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
	// Every test here starts the whole game in this process (static managers), so none runs beside another.
	[CollectionDefinition("Game start", DisableParallelization = true)]
	public class GameStartCollection
	{
	}

	/// <summary>
	/// The start: from CGameInit through the host's loop to the running farm built from the default savegame,
	/// with the LOCAL game service and over HTTP against stubs/GameServer.
	/// </summary>
	[Collection("Game start")]
	public class StartTests
	{
		// uids and description ids of CEntityManager_default_0.bytes
		private static readonly int[] DefaultBuildingIds = { 1, 2, 3, 10, 11, 12, 13, 20, 30 };
		private const int LodgeUid = 7;

		// The repository holding this source file (the build output may lie elsewhere, e.g. under ARTIFACTS).
		internal static string RepoRoot([CallerFilePath] string _sourceFile = "")
		{
			foreach (string start in new[] { Path.GetDirectoryName(_sourceFile), AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo dir = string.IsNullOrEmpty(start) ? null : new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if (File.Exists(Path.Combine(dir.FullName, "HorseFarm.slnx")))
					{
						return dir.FullName;
					}
				}
			}
			throw new DirectoryNotFoundException("HorseFarm.slnx not found");
		}

		internal static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "horsefarm-start-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		internal static GameHost NewHost(string _persistent, params string[] _settings)
		{
			var host = new GameHost();
			host.Set("data", Path.Combine(RepoRoot(), "001_HarborMaster", "Assets"));
			host.Set("persistent", _persistent);
			for (int i = 0; i < _settings.Length; i += 2)
			{
				host.Set(_settings[i], _settings[i + 1]);
			}
			return host;
		}

		// The logics of an earlier start in this process, which a new start must not be taken for.
		private static CGameLogic s_earlierGameLogic;
		private static CLoadingScreen s_earlierLoadingScreen;

		internal static void Start(GameHost _host)
		{
			// An earlier start's quit ends CMainGUI after the managers (its OnEnd throws before it empties the
			// progress bar pools), so the pools still hold that start's destroyed bars.
			CRProducerBase.ClearProgressBarPools();
			// The farm's random draws (the obstacles that the spawner adds at a start, guests and their wishes) are the
			// same in every run of a test.
			UnityEngine.Random.InitState(1);
			s_earlierGameLogic = CGameLogic.currentInstance;
			s_earlierLoadingScreen = CLoadingScreen.currentInstance;
			_host.Start();
		}

		internal static bool FarmRunning()
		{
			CGameLogic game = CGameLogic.currentInstance;
			CLoadingScreen loading = CLoadingScreen.currentInstance;
			return game != null && game != s_earlierGameLogic && game.LoadupAfterSignInComplete
				&& loading != null && loading != s_earlierLoadingScreen && !loading.Enabled;
		}

		internal static void RunUntil(GameHost _host, Func<bool> _condition, int _maxFrames, string _what)
		{
			for (int i = 0; i < _maxFrames && !_condition(); i++)
			{
				_host.Frames(1);
			}
			Assert.True(_condition(), "not reached within " + _maxFrames + " frames: " + _what);
		}

		private static void AssertDefaultFarm(bool _lodgeExpected)
		{
			var entities = CEntityManager.Instance.GetEntityList();
			var buildingIds = CEntityManager.Instance.GetAllEntitiesOfType<CEntityStationary>().Select(e => e.DescriptionContainer.Id).ToList();
			foreach (int id in DefaultBuildingIds.Where(id => id != 13 || _lodgeExpected))
			{
				Assert.Contains(id, buildingIds);
			}
			Assert.Equal(2, buildingIds.Count(id => id == 10));
			Assert.Equal(_lodgeExpected, entities.Any(e => e.uid == LodgeUid));

			var horses = CEntityManager.Instance.GetAllEntitiesOfType<CEntityHorse>();
			Assert.Equal(4, horses.Count);
			Assert.Equal(2, horses.Count(h => h.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE)));
		}

		// The settings of a start with the local game service and the code's own dummies.
		internal static readonly string[] Local =
		{
			"GAME_SERVICE_TYPE", "LOCAL",
			"BACKEND_SERVICES_ENABLED", "false",
			"SOLLAFEN_CONNECTION_ENABLED", "false",
			"EXTERNAL_INTERFACE_ENABLED", "false",
		};

		[Fact]
		public void LocalStartBuildsTheFarmFromTheDefaultSavegame()
		{
			GameHost host = NewHost(NewFolder(), Local);
			Start(host);
			try
			{
				RunUntil(host, FarmRunning, 3000, "CGameLogic started the farm and the loading screen is hidden");
				AssertDefaultFarm(true);
			}
			finally
			{
				host.Execute("quit");
			}
		}

		// On a device whose culture writes decimals with a comma, the shipped data's "0.8" still reads as 0.8.
		[Fact]
		public void LocalStartUnderACommaDecimalCultureReadsTheDataAlike()
		{
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			GameHost host = NewHost(NewFolder(), Local);
			try
			{
				Start(host);
				RunUntil(host, FarmRunning, 3000, "the farm is running");
				Assert.Equal(0.1f, CStaticDataManager.Instance.GetFloat("CustomerTipWishGain"));
				Assert.Equal(0.8f, CStaticDataManager.Instance.GetBuildingLevelTable().GetProductionTimeFactor(2));
			}
			finally
			{
				host.Execute("quit");
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}

		// Starts the farm in the folder; a new farm (no folder given) begins with the tutorial, which the player plays
		// first. A first start leaves the farm saved in its folder.
		internal static GameHost StartLocalFarm(string _folder = null)
		{
			GameHost host = NewHost(_folder ?? NewFolder(), Local);
			Start(host);
			RunUntil(host, FarmRunning, 3000, "the farm is running");
			if (_folder == null)
			{
				PlayTutorial(host);
			}
			return host;
		}

		// A new farm begins with the tutorial: the player reads its welcome dialog and collects its reward in the quest
		// menu of the mission building (at 50,44).
		internal static void PlayTutorial(GameHost _host)
		{
			RunUntil(_host, () => CLogicManager.Instance.GetLogic<HarborMaster.CTutorialDialogLogic>() != null, 300, "the tutorial's dialog shows");
			Play(_host, "frames 5\nclick TutorialDialog/BtnOk\nframes 30\ntap 50 44\nframes 30\nclick QuestMenu/btn_Finish\nframes 30\nclick QuestMenu/btn_close\nframes 10");
			RunUntil(_host, () => CQuestManager.Instance.IsTutorialCompleted(), 60, "the tutorial is done");
		}

		// The player's script, a command a line (several may stand in one string).
		internal static void Play(GameHost _host, params string[] _script)
		{
			Play(_host, 0, _script);
		}

		// The same, each command followed by _frames frames.
		internal static void Play(GameHost _host, int _frames, params string[] _script)
		{
			foreach (string line in string.Join("\n", _script).Split('\n'))
			{
				_host.Execute(line);
				_host.Frames(_frames);
			}
		}

		// The player trades 5 RC for 500 coins in the HUD's trade dialog; asking for more RC than held trades all.
		[Fact]
		public void TradeDialogExchangesRcForCoinsCappedAtTheRcHeld()
		{
			GameHost host = StartLocalFarm();
			try
			{
				const string trade = "click MainGUI/PlusVC\nframes 30\ntype TradeRCforVCDialog/InputButton {0}\nframes 30\nclick TradeRCforVCDialog/BtnAccept\nframes 30";
				Play(host, string.Format(trade, 5));
				Assert.Equal(1550, CPlayerManager.Instance.GetResourceAmount(CRTypes.EResourceType.VC));
				Assert.Equal(15, CPlayerManager.Instance.GetResourceAmount(CRTypes.EResourceType.RC));
				Play(host, string.Format(trade, 50));
				Assert.Equal(3050, CPlayerManager.Instance.GetResourceAmount(CRTypes.EResourceType.VC));
				Assert.Equal(0, CPlayerManager.Instance.GetResourceAmount(CRTypes.EResourceType.RC));
			}
			finally
			{
				host.Execute("quit");
			}
		}

		// The popup keyboard's OK hands the caller's callback the result with the parameters the keyboard was opened with.
		[Fact]
		public void KeyboardOkHandsTheCallbackItsOwnParams()
		{
			GameHost host = StartLocalFarm();
			try
			{
				CKeyboardInputLogicResult result = null;
				CKeyboardInputLogicParams keyboard = new CKeyboardInputLogicParams();
				keyboard.KeyboardType = KeyboardType.Numeric;
				keyboard.ResultCallback += r => result = r;
				CLogicManager.Instance.AddLogic<CKeyboardInputLogic>(keyboard);
				host.Frames(30);
				// The keyboard's OK button released (a blank screen's button would count as a key).
				CLogicManager.Instance.GetLogic<CKeyboardInputLogic>().OnUGuiButtonReleased(new GameObject("BtnOk").AddComponent<Button>(), "BtnOk");
				host.Frames(30);
				Assert.True(result.OkPressed);
				Assert.Same(keyboard, result.Params);
			}
			finally
			{
				host.Execute("quit");
			}
		}

		private class FaultyLogic : CLogic
		{
			public override void OnStart()
			{
				throw new InvalidOperationException("a fault in a logic");
			}
		}

		// An exception in a logic opens the error screen, which shows its text.
		[Fact]
		public void ExceptionInALogicOpensTheErrorScreenWithItsText()
		{
			GameHost host = StartLocalFarm();
			try
			{
				CLogicManager.Instance.AddLogic<FaultyLogic>();
				RunUntil(host, () => CLogicManager.Instance.GetLogicBySceneName<CLogic>("ErrorScreen") != null, 30, "the error screen is open");
				host.Frames(5);
				Assert.Contains("a fault in a logic", GameObject.Find("ErrorScreen/TB_ErrorText").GetComponent<Text>().text);
			}
			finally
			{
				host.Execute("quit");
			}
		}

		// The info dialog of a bonus (as the e-mail verification's) that holds no resources closes on its button and
		// reports, with no claim icons to wait for.
		[Fact]
		public void ResourcesInfoDialogWithoutResourcesClosesAndReports()
		{
			GameHost host = StartLocalFarm();
			try
			{
				int reports = 0;
				CResourcesInfoDialogParams info = new CResourcesInfoDialogParams();
				info.bAnimateClaimIcons = true;
				info.delegateDialogResult += (CResourcesInfoDialogResult _result) => reports++;
				CLogicManager.Instance.AddLogic<CResourcesInfoDialog>(info);
				Play(host, 10, "frames 10", "click ResourcesInfoDialog/BtnExit");
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CResourcesInfoDialog>() == null, 60, "the dialog is closed");
				Assert.Equal(1, reports);
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void HttpStartSyncsTheFarmToTheServerAndASecondStartFindsIt()
		{
			string serverData = NewFolder();
			int port = FreePort();
			var server = GameServer.Program.Start(port, serverData, Path.Combine(RepoRoot(), "001_HarborMaster", "Assets", "Resources", "Data"));
			string persistent = NewFolder();
			string[] settings =
			{
				"GAME_SERVICE_TYPE", "HTTP",
				"WEB_BASE_URL", "http://127.0.0.1:" + port,
				"BACKEND_SERVICES_ENABLED", "true",
				"SOLLAFEN_CONNECTION_ENABLED", "false",
				"EXTERNAL_INTERFACE_ENABLED", "true",
				"realtime", "true",
			};
			try
			{
				GameHost first = NewHost(persistent, settings);
				Start(first);
				try
				{
					RunUntil(first, FarmRunning, 1800, "first start: the farm is running");
					AssertDefaultFarm(true);
					PlayTutorial(first);

					// The player removes the lodge; the game syncs it to the server.
					Assert.True(CEntityManager.Instance.RemoveEntity(CEntityManager.Instance.GetEntityByUID(LodgeUid)));
					RunUntil(first, () => !ServerHasEntity(serverData, "b", LodgeUid), 900, "the removed lodge is synced");
				}
				finally
				{
					first.Execute("quit");
				}

				GameHost second = NewHost(persistent, settings);
				Start(second);
				try
				{
					RunUntil(second, FarmRunning, 1800, "second start: the farm is running");
					AssertDefaultFarm(false);
				}
				finally
				{
					second.Execute("quit");
				}
			}
			finally
			{
				server.StopAsync().GetAwaiter().GetResult();
			}
		}

		internal static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		// Whether the one user the server keeps has an entry with this uid in the category.
		internal static bool ServerHasEntity(string _serverData, string _category, int _uid)
		{
			string file = Path.Combine(_serverData, "users.json");
			if (!File.Exists(file))
			{
				return true;
			}
			JsonArray users = JsonNode.Parse(File.ReadAllText(file)).AsArray();
			JsonArray list = users.Single()["game"][_category] as JsonArray;
			return list != null && list.Any(e => e["u"]?.ToJsonString().Trim('"') == _uid.ToString());
		}
	}
}
