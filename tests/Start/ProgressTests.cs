using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using CommonUnity;
using HarborMaster;
using Host;
using Xunit;
using static Tests.Start.StartTests;

namespace Tests.Start
{
	/// <summary>
	/// Quests, achievements, levels and premium packages pay out, each from the host's start.
	/// </summary>
	[Collection("Game start")]
	public class ProgressTests
	{
		// The construction of the stable placed last (the farm starts with two) can be claimed.
		private static bool NewStableBuilt()
		{
			CEntityBuilding stable = CEntityManager.Instance.GetAllEntitiesOfType<CEntityBuilding>().Where(b => b.DescriptionContainer.Id == 10).Skip(2).FirstOrDefault();
			return stable != null && stable.GetProducerOrNull<CRBuildingUpdgrader>().IsClaimable();
		}

		[Fact]
		public void BuildingAStableCompletesTheFirstQuestAndABoughtHorseEarnsTheFirstAchievement()
		{
			GameHost host = StartLocalFarm();
			try
			{
				host.Frames(30);
				CQuest quest = CQuestManager.Instance.GetActiveQuestOrNull(2);
				CAchievement achievement = CAchievementManager.Instance.GetAchievement("Achievement_FirstHorse");
				int vc = CPlayerManager.Instance.VC;
				int xp = CPlayerManager.Instance.XP;
				string claim = "click MainGUI/Achievement\nframes 30\nclick AchievementMenu/btn_Claim_" + achievement.uid + "\nframes 10\nclick AchievementMenu/BtnClose\nframes 10";

				// Before their tasks are done, neither the quest's reward nor the achievement pays.
				Play(host, "tap 50 44\nframes 30\nclick QuestMenu/btn_Finish\nframes 30\nclick QuestMenu/btn_close\nframes 10\n" + claim);
				Assert.False(quest.IsRewardCollectable);
				Assert.False(achievement.IsDone || achievement.IsClaimed);
				Assert.Equal(vc, CPlayerManager.Instance.VC);

				// A third stable is built (200 coins) and its construction claimed (10 XP).
				Play(host, "click MainGUI/BuildingShop\nframes 60\nclick CombinedGuis/PanelBuildingShop/Categories/btnCAT_1\nframes 30\nclick building_10\nframes 30\n"
					+ "drag 56 61 52 70\nframes 10\nclick BuildingHUDConstruction/ButtonConstruct\nframes 10");
				// the construction's 30 seconds pass on the wall clock
				host.RealTime = true;
				RunUntil(host, NewStableBuilt, 1200, "the stable's construction is finished");
				host.RealTime = false;
				Play(host, "frames 30\nclick Overhead_Finished(Clone)\nframes 30");
				RunUntil(host, () => quest.IsRewardCollectable, 60, "the quest's reward is collectable");
				Assert.Equal(xp + 10, CPlayerManager.Instance.XP);
				vc = CPlayerManager.Instance.VC;
				Play(host, "tap 50 44\nframes 30\nclick QuestMenu/btn_Finish\nframes 60\nclick QuestMenu/btn_close\nframes 10");
				RunUntil(host, () => CQuestManager.Instance.IsQuestCompleted(2), 60, "the quest is done");
				Assert.Equal(xp + 10 + 20, CPlayerManager.Instance.XP);
				Assert.True(CPlayerManager.Instance.VC >= vc + 100, "the quest pays 100 coins");

				// A horse is bought for a stable; the achievement is done and its claim pays 150 coins.
				Play(host, "tap 44 52\nframes 30\nclick BuildingHUDMain/btn_HORSEBUY\nframes 60\nclick img_FREE(Clone)#1\nframes 30\ntype NameHorse/btn_InputName Fury\nframes 10\nclick NameHorse/btnOK\nframes 60");
				RunUntil(host, () => achievement.IsDone, 60, "the achievement is done");
				vc = CPlayerManager.Instance.VC;
				Play(host, claim);
				Assert.True(achievement.IsClaimed);
				Assert.True(CPlayerManager.Instance.VC >= vc + 150, "the achievement pays 150 coins");
			}
			finally
			{
				host.Execute("quit");
			}
		}

		// A coffee made in the cafe (its radial menu's info opens its production) and collected into its stock; its minute
		// passes on the game's clock.
		private static void MakeCoffee(GameHost _host)
		{
			Play(_host, "tap 50 60\nframes 30\nclick BuildingHUDMain/btn_INFO\nframes 30\nclick BuildingInfoMenu/Panel_Production/ProductionSelectorContainer/"
				+ "ProductionSelector(Clone)/Content/ScrollEntry(Clone)/Ready/btn_production\nframes 30\nclick BuildingInfoMenu/btn_close\nframes 30");
			SDateTime.m_DiffFromSystemTime = new STimeSpan(SDateTime.m_DiffFromSystemTime.SecondsTotal + 61);
			_host.Frames(2);
			SDateTime.m_DiffFromSystemTime = new STimeSpan(SDateTime.m_DiffFromSystemTime.SecondsTotal + 1);
			Play(_host, "frames 30\nclick OverheadUI_Iso/Overhead_Finished(Clone)\nframes 30");
		}

		// The coffee quest, which the spawner starts when the tutorial ends, pays once for each coffee made while it runs.
		// Once done it does not come back at once (the spawner leaves the just-finished quest's group out), but at the next
		// start, open: its finish button stays hidden until the next coffee.
		[Fact]
		public void TheCoffeeQuestPaysOnceForEachCoffeeMade()
		{
			STimeSpan clock = SDateTime.m_DiffFromSystemTime;
			string folder = NewFolder();
			GameHost host = StartLocalFarm(folder);
			try
			{
				PlayTutorial(host);
				CQuest coffee = CQuestManager.Instance.GetActiveQuestOrNull(3);
				Assert.False(coffee.IsRewardCollectable);
				MakeCoffee(host);
				RunUntil(host, () => coffee.IsRewardCollectable, 60, "the coffee quest's reward is collectable");
				int vc = CPlayerManager.Instance.VC;
				Play(host, "tap 50 44\nframes 30\nclick QuestMenu/btn_Finish\nframes 60");
				RunUntil(host, () => CQuestManager.Instance.IsQuestCompleted(3), 60, "the coffee quest is done");
				Assert.Equal(vc + 80, CPlayerManager.Instance.VC);

				// The quest is not back at once; the next start brings it back, open: the menu shows it without its finish
				// button, and a click there pays nothing.
				Assert.Null(CQuestManager.Instance.GetActiveQuestOrNull(3));
				Play(host, "click QuestMenu/btn_close\nframes 150");
				host.Execute("quit");
				host = StartLocalFarm(folder);
				CQuest next = CQuestManager.Instance.GetActiveQuestOrNull(3);
				Play(host, "tap 50 44\nframes 30");
				Assert.False(next.IsRewardCollectable);
				Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>(), _button => _button.name == "btn_Finish");
				Play(host, "click QuestMenu/btn_Finish\nframes 60\nclick QuestMenu/btn_close\nframes 10");
				Assert.Equal(vc + 80, CPlayerManager.Instance.VC);

				MakeCoffee(host);
				RunUntil(host, () => next.IsRewardCollectable, 60, "the next coffee makes the quest's reward collectable");
			}
			finally
			{
				host.Execute("quit");
				SDateTime.m_DiffFromSystemTime = clock;
			}
		}

		// The package button of the HUD's premium bar (a copy of the bar's template).
		private static UnityEngine.UI.Button PackageButton()
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.UI.Button)).Cast<UnityEngine.UI.Button>()
				.FirstOrDefault(b => b.transform.parent != null && b.transform.parent.name.StartsWith("TutorialQuest(Clone)"));
		}

		[Fact]
		public void APremiumPackageIsRefusedWithTooFewRcAndBoughtWithEnoughItsItemsReachTheGarageAndTheFarm()
		{
			GameHost host = StartLocalFarm();
			try
			{
				RunUntil(host, () => PackageButton() != null, 300, "the starter package is offered in the premium bar");
				UnityEngine.StandIn.Click(PackageButton().gameObject);
				host.Frames(10);
				Assert.NotNull(CLogicManager.Instance.GetLogic<CPremiumPackageMenu>());
				// 20 RC of the default farm are too few for the package's 99: the purchase is refused.
				host.Execute("click StarterpackMenu/BtnBuy");
				host.Frames(10);
				host.Execute("click BuyDialog/BtnOk");
				host.Frames(10);
				Assert.Equal(20, CPlayerManager.Instance.RC);
				Assert.Equal(0, CGarageManager.Instance.GetNumEntities());

				CPlayerManager.Instance.RC = 150;
				int vc = CPlayerManager.Instance.VC;
				int cashHorses = CEntityManager.Instance.GetAllEntitiesOfType<CEntityCashHorse>().Count;
				UnityEngine.StandIn.Click(PackageButton().gameObject);
				host.Frames(10);
				host.Execute("click StarterpackMenu/BtnBuy");
				host.Frames(10);
				host.Execute("click BuyDialog/BtnOk");
				host.Frames(30);
				Assert.Equal(51, CPlayerManager.Instance.RC);
				// the stationary and the horse wait in the garage for their shops; the others are claimed
				Assert.Equal(607, CGarageManager.Instance.GetEntitiesByType(EGarageEntryType.STATIONARY).Single().DescriptionId);
				Assert.Equal(5004, CGarageManager.Instance.GetEntitiesByType(EGarageEntryType.HORSE).Single().DescriptionId);
				Assert.Equal(vc + 500, CPlayerManager.Instance.VC);
				Assert.Equal(1, HorseFarm.Exhibitions.CExhibitionInventoryManager.Instance.GetItemAmount(11000002));
				Assert.Equal(cashHorses + 1, CEntityManager.Instance.GetAllEntitiesOfType<CEntityCashHorse>().Count);
				Assert.False(CPremiumPackageManager.Instance.CanBuyPackage(12));

				// the stationary is placed from the building shop's garage tab and leaves the garage
				int uid = CGarageManager.Instance.GetEntitiesByType(EGarageEntryType.STATIONARY).Single().uid;
				Play(host, "click BoughtItemsDialog/BtnOk\nframes 30\nclick MainGUI/BuildingShop\nframes 60\nclick CombinedGuis/PanelBuildingShop/Categories/btnCAT_0\n"
					+ "frames 30\nclick building_" + uid + "\nframes 30\ndrag 56 61 52 70\nframes 10\nclick BuildingHUDConstruction/ButtonConstruct\nframes 10");
				Assert.Empty(CGarageManager.Instance.GetEntitiesByType(EGarageEntryType.STATIONARY));
				Assert.Equal(1, CEntityManager.Instance.GetNumStationariesOfType(607, true));
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void OverHttpADeliveryFromTheServerArrivesWithTheKeepAliveAndIsClaimed()
		{
			string serverData = NewFolder();
			string users = Path.Combine(serverData, "users.json");
			string defaultGame = Path.Combine(RepoRoot(), "001_HarborMaster", "Assets", "Resources", "Data");
			int port = FreePort();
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
			var server = GameServer.Program.Start(port, serverData, defaultGame);
			try
			{
				GameHost first = NewHost(persistent, settings);
				StartTests.Start(first);
				try
				{
					RunUntil(first, FarmRunning, 1800, "first start: the farm is running");
					PlayTutorial(first);
				}
				finally
				{
					first.Execute("quit");
				}
			}
			finally
			{
				server.StopAsync().GetAwaiter().GetResult();
			}

			// The server's side sends the player 250 coins.
			JsonArray list = JsonNode.Parse(File.ReadAllText(users)).AsArray();
			list[0]["deliveries"] = new JsonArray
			{
				new JsonObject
				{
					["_id"] = "d1", ["u"] = int.Parse((string)list[0]["id"]),
					["c"] = new JsonObject { ["et"] = 4, ["i"] = -1, ["e"] = new JsonObject { ["a"] = 250, ["s"] = -1, ["t"] = 0 } },
				},
			};
			File.WriteAllText(users, list.ToJsonString());

			server = GameServer.Program.Start(port, serverData, defaultGame);
			try
			{
				GameHost second = NewHost(persistent, settings);
				StartTests.Start(second);
				try
				{
					RunUntil(second, FarmRunning, 1800, "second start: the farm is running");
					int vc = CPlayerManager.Instance.VC;
					RunUntil(second, () => CPlayerManager.Instance.VC >= vc + 250, 600, "the delivered coins are claimed");
					RunUntil(second, () => !File.ReadAllText(users).Contains("\"d1\""), 600, "the server has the delivery redeemed");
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

		private static void Reward(CRTypes.EResourceType _type, int _amount)
		{
			var reward = new CResourceTable();
			reward.AddRow(new CResourceTable.CTableRow(_type, _amount));
			CPlayerManager.Instance.AdjustResourceAmount(reward, true, new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_QUEST));
		}

		[Fact]
		public void RewardedXpAndFpRaiseTheLevelsWithTheirDialogsAndLevelThreeAsksForARating()
		{
			GameHost host = StartLocalFarm();
			try
			{
				host.Frames(30);
				Assert.Equal(1, CPlayerManager.Instance.Level);
				int rc = CPlayerManager.Instance.RC;

				Reward(CRTypes.EResourceType.XP, 100);
				Assert.Equal(2, CPlayerManager.Instance.Level);
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CLevelupDialog>() != null, 60, "the level-up dialog opens");
				host.Frames(5);
				host.Execute("click DialogLevelUp/BtnOk");
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CLevelupDialog>() == null, 120, "the level-up dialog closes");
				Assert.Null(CLogicManager.Instance.GetLogic<CRatingMenu>());

				Reward(CRTypes.EResourceType.XP, 200);
				Assert.Equal(3, CPlayerManager.Instance.Level);
				Assert.Equal(rc + 2, CPlayerManager.Instance.RC);
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CLevelupDialog>() != null, 60, "the second level-up dialog opens");
				host.Frames(5);
				host.Execute("click DialogLevelUp/BtnOk");
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CRatingMenu>() != null, 120, "level 3 asks for a rating");
				host.Frames(5);
				host.Execute("click RatingMenu/RatingStar_5");
				host.Frames(5);
				host.Execute("click RatingMenu/BtnRate");
				host.Frames(5);
				Assert.True(CPreferencesManager.Instance.DisableRating);

				Reward(CRTypes.EResourceType.FP, 50);
				Assert.Equal(2, CPlayerManager.Instance.FriendshipLevel);
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CFPLevelupDialog>() != null, 60, "the friendship level-up dialog opens");
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void BuyingRcFromTheStoreWithoutPaymentShowsTheFailedPurchaseDialogAndKeepsTheRc()
		{
			GameHost host = NewHost(NewFolder(), Local.Concat(new[] { "EXTERNAL_INTERFACE_ENABLED", "true" }).ToArray());
			StartTests.Start(host);
			try
			{
				RunUntil(host, FarmRunning, 3000, "the farm is running");
				PlayTutorial(host);
				host.Frames(30);
				int rc = CPlayerManager.Instance.RC;
				host.Execute("click MainGUI/PlusRC");
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CPaymentDialog>() != null, 60, "the store opens");
				host.Frames(5);
				host.Execute("click PaymentMenu_02/Content/BtnPackage#1");
				host.Frames(10);
				// the failed purchase's dialog waits in the queue until the store is closed
				host.Execute("click PaymentMenu_02/BtnClose");
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CDialogInfo>() != null, 60, "the failed-purchase dialog shows");
				Assert.Equal(rc, CPlayerManager.Instance.RC);
			}
			finally
			{
				host.Execute("quit");
			}
		}

		// A new farm begins with the tutorial alone; its dialog read and its reward collected in the quest menu pay 50 coins
		// and 20 XP, and the main chain goes on with Q_FirstStable.
		[Fact]
		public void ANewFarmBeginsWithTheTutorialWhichPaysInTheQuestMenuAndLeadsToTheFirstStable()
		{
			GameHost host = StartLocalFarm(NewFolder());
			try
			{
				Assert.Equal(new[] { 1 }, CQuestManager.Instance.ActiveQuestsList.Select(_quest => _quest.uid));
				int vc = CPlayerManager.Instance.VC;
				int xp = CPlayerManager.Instance.XP;
				PlayTutorial(host);
				Assert.Equal(vc + 50, CPlayerManager.Instance.VC);
				Assert.Equal(xp + 20, CPlayerManager.Instance.XP);
				Assert.NotNull(CQuestManager.Instance.GetActiveQuestOrNull(2));
			}
			finally
			{
				host.Execute("quit");
			}
		}
	}
}
