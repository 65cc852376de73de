using System;
using System.Linq;
using CommonUnity;
using Host;
using HorseFarm.Exhibitions;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
	/// <summary>
	/// Running the farm from the host's start: visitors, production, staff, skipping time with RC and
	/// exhibitions. The game's timers follow the clock; a test lets time pass by moving the game's
	/// clock offset on, as the server time does.
	/// </summary>
	[Collection("Game start")]
	public class EconomyTests
	{
		private const int StaffUid = 15;
		private const int LodgeUid = 7;
		private const int CafeUid = 8;
		private const string Coffee = "OverheadUI_Iso/Overhead_Wishes_ICON_COFFEE";
		private const string StartCoffee = "BuildingInfoMenu/Panel_Production/ProductionSelectorContainer/ProductionSelector(Clone)/Content/ScrollEntry(Clone)/Ready/btn_production";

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

		private static int RC
		{
			get { return CPlayerManager.Instance.GetResourceAmount(CRTypes.EResourceType.RC); }
		}

		private static CEntityBuildingFactory Cafe
		{
			get { return (CEntityBuildingFactory)CEntityManager.Instance.GetEntityByUID(CafeUid); }
		}

		private static CRProducerBase CafeProducer
		{
			get { return Cafe.GetProducers<CBuildingResourceProductProducer>()[0]; }
		}

		// The reception's guest arrival timer.
		private static CRProducerBase Arrival
		{
			get { return Reception.Producers.First(_p => _p.GetType().Name == "CBuildingGuestProducer"); }
		}

		private static CEntityMainBuilding Reception
		{
			get { return CEntityManager.Instance.GetFirstEntityOfType<CEntityMainBuilding>(); }
		}

		// The button of the reception list's entry for the slot, checked to be the one that the game made and named
		// there (a path that finds nothing would click a blank of that name).
		private static string Entry(string _button, int _slot)
		{
			string name = _button + "_" + _slot;
			Transform entry = CCombinedGui.CurrentInstance.ListComponent.GetListElement<CCombinedCharListEntry>(_slot).RootElement;
			Transform made = entry.Cast<Transform>().FirstOrDefault(_child => _child.name == name);
			string path = "CombinedGuis/PanelList/Content/Used_CharListEntry/" + name;
			Assert.NotNull(made);
			Assert.Same(made.gameObject, GameObject.Find(path));
			return path;
		}

		[Fact]
		public void GuestIsPlacedInTheLodgeServedACoffeeAndTipsWhenItLeaves()
		{
			STimeSpan clock = SDateTime.m_DiffFromSystemTime;
			GameHost host = StartTests.StartLocalFarm();
			try
			{
				// The reception's timer brings a guest; the player drags it from its entry in the reception's list:
				// the cafe refuses it, the lodge takes it.
				StartTests.RunUntil(host, () => Arrival.IsRunning, 300, "the reception waits for a guest");
				Pass(host, 200);
				StartTests.RunUntil(host, () => CEntityManager.Instance.GetAllEntitiesOfType<CEntityHuman>().Count > 0, 300, "a guest arrives");
				CEntityHuman guest = CEntityManager.Instance.GetAllEntitiesOfType<CEntityHuman>()[0];
				StartTests.Play(host, 30, "click OverheadUI_Iso/Overhead_Reception(Clone)");
				StartTests.Play(host, 30, "drag " + Entry("btn_visitor", 0) + " 50 60");
				Assert.Same(Reception, guest.LinkedEntity);
				StartTests.Play(host, 30, "drag " + Entry("btn_visitor", 0) + " 44 60");
				Assert.Equal(LodgeUid, guest.LinkedEntity.uid);

				// It wishes a coffee that the cafe does not have: the wish stays. (The cleaner's trash may add coins.)
				string fulfilled = CStatisticsManager.KEY_TOTAL_GUEST_WISHES_FULFILLED;
				int wishes = CStatisticsManager.Instance.GetStatisticValueInt(fulfilled);
				for (int i = 0; i < 40 && !guest.IsWishProduction; i++)
				{
					Pass(host, 30);
				}
				StartTests.Play(host, 30, "click " + Coffee);
				Assert.True(guest.IsWishProduction);
				Assert.Equal(wishes, CStatisticsManager.Instance.GetStatisticValueInt(fulfilled));

				// With coffee in stock every wish is served and the guest leaves with a tip.
				int departed = CStatisticsManager.Instance.GetStatisticValueInt(CStatisticsManager.KEY_TOTAL_GUESTS_DEPARTED);
				Cafe.AddProduct(CRTypes.EResourceType.PRODUCT_1);
				Cafe.AddProduct(CRTypes.EResourceType.PRODUCT_1);
				host.Frames(30);
				int coins = VC;
				StartTests.Play(host, 30, "click " + Coffee);
				Assert.Equal(wishes + 1, CStatisticsManager.Instance.GetStatisticValueInt(fulfilled));
				Assert.True(VC >= coins + 15);
				for (int i = 0; i < 40 && guest.WishBudgetLeft > 0; i++)
				{
					Pass(host, 30);
					StartTests.Play(host, 30, "click " + Coffee);
				}
				for (int i = 0; i < 10 && !guest.IsWishDepature; i++)
				{
					Pass(host, 30);
				}
				coins = VC;
				StartTests.Play(host, 30, "click OverheadUI_Iso/Overhead_Wishes_ICON_ABREISE");
				Assert.True(VC > coins);
				Assert.Equal(departed + 1, CStatisticsManager.Instance.GetStatisticValueInt(CStatisticsManager.KEY_TOTAL_GUESTS_DEPARTED));
			}
			finally
			{
				host.Execute("quit");
				SDateTime.m_DiffFromSystemTime = clock;
			}
		}

		[Fact]
		public void AGuestDueWhileTheGameWasOffArrivesAtTheNextStartBesideTheWaitingOne()
		{
			STimeSpan clock = SDateTime.m_DiffFromSystemTime;
			string folder = StartTests.NewFolder();
			Func<int> guests = () => Reception.NumUsedSlots(CRTypes.ESlotType.HUMAN);
			Func<CLogic> errorScreen = () => CLogicManager.Instance.GetLogicBySceneName<CLogic>("ErrorScreen");
			GameHost first = StartTests.StartLocalFarm(folder);
			try
			{
				// This play lies ten minutes back (the next start's sign-in sets the clock to now): a guest waits, the next is on its way.
				SDateTime.m_DiffFromSystemTime = new STimeSpan(-600);
				StartTests.PlayTutorial(first);
				StartTests.RunUntil(first, () => Arrival.IsRunning, 300, "the reception waits for a guest");
				Pass(first, 200);
				StartTests.RunUntil(first, () => guests() == 1 && Arrival.IsRunning, 300, "a guest waits and the next is on its way");
				first.Frames(300);
			}
			finally
			{
				first.Execute("quit");
			}

			// The next guest came due meanwhile; the clock goes on during the load (a slow device).
			GameHost second = StartTests.NewHost(folder, StartTests.Local);
			StartTests.Start(second);
			try
			{
				for (int i = 0; i < 3000 && !StartTests.FarmRunning() && errorScreen() == null; i++)
				{
					Pass(second, 0);
				}
				StartTests.RunUntil(second, () => guests() == 2 || errorScreen() != null, 300, "the next guest arrives");
				Assert.Null(errorScreen());
				Assert.Equal(2, guests());
			}
			finally
			{
				second.Execute("quit");
				SDateTime.m_DiffFromSystemTime = clock;
			}
		}

		[Fact]
		public void CafeMakesCoffeeIntoItsStockUntilTheStockIsFull()
		{
			STimeSpan clock = SDateTime.m_DiffFromSystemTime;
			GameHost host = StartTests.StartLocalFarm();
			try
			{
				for (int coffee = 1; coffee <= 2; coffee++)
				{
					int coins = VC;
					StartTests.Play(host, 30, "click OverheadUI_Iso/Overhead_Waiting(Clone)", "click " + StartCoffee);
					Assert.True(CafeProducer.IsRunning);
					Assert.Equal(coins - 10, VC);
					Pass(host, 61);
					StartTests.Play(host, 30, "click OverheadUI_Iso/Overhead_Finished(Clone)");
					Assert.Equal(coffee, Cafe.NumUsedSlots(CRTypes.ESlotType.PRODUCT));
				}

				// A third finds no free stock slot: nothing starts, nothing is paid.
				int before = VC;
				StartTests.Play(host, 30, "click OverheadUI_Iso/Overhead_Waiting(Clone)", "click " + StartCoffee);
				Assert.False(CafeProducer.IsRunning);
				Assert.Equal(before, VC);
			}
			finally
			{
				host.Execute("quit");
				SDateTime.m_DiffFromSystemTime = clock;
			}
		}

		[Fact]
		public void RCSkipsGuestArrivalsAndAProductionButNotWithoutTheRCAndReceptionEntriesActOnTheirOwnGuests()
		{
			GameHost host = StartTests.StartLocalFarm();
			try
			{
				int rc = RC;
				StartTests.RunUntil(host, () => Arrival.IsRunning, 300, "the reception waits for a guest");
				StartTests.Play(host, 30, "click OverheadUI_Iso/OverheadTimeProgressBarReception(Clone)/BtnRCskip_Reception", "click DialogRCBuyRequest/BtnOk");
				Pass(host, 2);
				StartTests.RunUntil(host, () => CEntityManager.Instance.GetAllEntitiesOfType<CEntityHuman>().Count > 0, 300, "the guest arrives at once");
				Assert.Equal(rc - 1, RC);
				CEntityHuman first = CEntityManager.Instance.GetAllEntitiesOfType<CEntityHuman>()[0];

				// In the reception's list, the free slot's entry skips the next arrival; each guest's entry drags and
				// dismisses its own guest.
				StartTests.RunUntil(host, () => Arrival.IsRunning, 300, "the reception waits for a second guest");
				StartTests.Play(host, 30, "click OverheadUI_Iso/Overhead_Reception(Clone)");
				StartTests.Play(host, 30, "click " + Entry("btn_time", 1), "click DialogRCBuyRequest/BtnOk");
				Pass(host, 2);
				StartTests.RunUntil(host, () => CEntityManager.Instance.GetAllEntitiesOfType<CEntityHuman>().Count > 1, 300, "the second guest arrives at once");
				Assert.Equal(rc - 2, RC);
				CEntityHuman second = CEntityManager.Instance.GetAllEntitiesOfType<CEntityHuman>().First(_guest => _guest != first);
				StartTests.Play(host, 30, "drag " + Entry("btn_visitor", 1) + " 44 60");
				Assert.Equal(LodgeUid, second.LinkedEntity.uid);
				Assert.Same(Reception, first.LinkedEntity);
				StartTests.Play(host, 30, "click " + Entry("btn_dismiss", 0), "tap 40 40");
				Assert.DoesNotContain(first, CEntityManager.Instance.GetAllEntitiesOfType<CEntityHuman>());
				Assert.Equal(LodgeUid, second.LinkedEntity.uid);

				StartTests.Play(host, 30, "click OverheadUI_Iso/Overhead_Waiting(Clone)", "click " + StartCoffee, "tap 40 40",
					"click OverheadUI_Iso/OverheadTimeProgressBar(Clone)/BtnRCskip", "click DialogRCBuyRequest/BtnOk");
				Assert.Equal(1, Cafe.NumUsedSlots(CRTypes.ESlotType.PRODUCT));
				Assert.Equal(rc - 3, RC);

				// All RC traded for coins: the skip asks for RC the player lacks and the coffee keeps running.
				StartTests.Play(host, 30, "click MainGUI/PlusVC", "type TradeRCforVCDialog/InputButton " + (rc - 3), "click TradeRCforVCDialog/BtnAccept");
				Assert.Equal(0, RC);
				StartTests.Play(host, 30, "click OverheadUI_Iso/Overhead_Waiting(Clone)", "click " + StartCoffee, "tap 40 40",
					"click OverheadUI_Iso/OverheadTimeProgressBar(Clone)/BtnRCskip", "click DialogRCBuyRequest/BtnOk");
				Assert.True(CafeProducer.IsRunning);
				Assert.Equal(1, Cafe.NumUsedSlots(CRTypes.ESlotType.PRODUCT));
				Assert.Equal(0, RC);
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void StaffIsHiredUntilTheHouseIsFullAndAContractIsRenewedOnlyWithTheCoins()
		{
			STimeSpan clock = SDateTime.m_DiffFromSystemTime;
			GameHost host = StartTests.StartLocalFarm();
			try
			{
				// A cleaner from the staff shop dragged onto the staff house and paid; one dropped on the cafe is not hired.
				string cleaner = "drag CombinedGuis/PanelList/Content/Used_CharListEntry/personal_0 ";
				string[] shop = { "tap 56 44", "click BuildingHUDMain/btn_PERSONAL", "click CombinedGuis/PanelPersonalShop/Categories/btnCAT_5" };
				// First the shop's window shows the building shop, then the staff shop again, and is closed.
				StartTests.Play(host, 30, "tap 56 44", "click BuildingHUDMain/btn_PERSONAL", "click MainGUI/BuildingShop", "tap 56 44", "click BuildingHUDMain/btn_PERSONAL",
					"click CombinedGuis/btn_close");
				StartTests.Play(host, 30, shop);
				StartTests.Play(host, 30, cleaner + "56 44", "click BuyDialog/BtnOk");
				Assert.Equal(2, CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonal>().Count);
				Assert.Equal(950, VC);
				StartTests.Play(host, 30, "tap 40 40");
				StartTests.Play(host, 30, shop);
				StartTests.Play(host, 30, cleaner + "50 60");
				Assert.False(LogicOpen("CBuyDialog"));
				Assert.Equal(2, CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonal>().Count);
				Assert.Equal(950, VC);
				StartTests.Play(host, 30, "tap 40 40");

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
				Assert.False(contract.IsRunning);
				Assert.Equal(50, VC);
			}
			finally
			{
				host.Execute("quit");
				SDateTime.m_DiffFromSystemTime = clock;
			}
		}

		// A cleaner whose contract ran out is saved so; rebought after the next start, it walks to its task and does it.
		[Fact]
		public void AnExpiredCleanerReboughtAfterARestartGoesBackToWork()
		{
			STimeSpan clock = SDateTime.m_DiffFromSystemTime;
			string folder = StartTests.NewFolder();
			GameHost host = StartTests.StartLocalFarm(folder);
			try
			{
				StartTests.PlayTutorial(host);
				CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.VC, 50 - VC, false, null);
				Pass(host, 86400 + 60);
				StartTests.RunUntil(host, () => LogicOpen("CPersonalRebuyPopupDialog"), 300, "the contract reminder opens");
				host.Frames(30);
				host.Execute("click DialogPersonalReminder/BtnOk");
				host.Frames(200);
			}
			finally
			{
				host.Execute("quit");
			}

			host = StartTests.StartLocalFarm(folder);
			try
			{
				// The reminder of the last start is gone with its process.
				CEntityPersonal.ResetOpenRebuyRequest();
				CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.VC, 1000, false, null);
				StartTests.RunUntil(host, () => LogicOpen("CPersonalRebuyPopupDialog"), 300, "the contract reminder opens");
				host.Frames(30);
				host.Execute("click DialogPersonalReminder/BtnOk");
				var staff = (CEntityPersonal)CEntityManager.Instance.GetEntityByUID(StaffUid);
				Pass(host, 120);
				StartTests.RunUntil(host, () => staff.GetProducer<CPersonalActionDoProducer>().IsRunning, 1800, "the cleaner does a task");
			}
			finally
			{
				host.Execute("quit");
				SDateTime.m_DiffFromSystemTime = clock;
			}
		}

		[Fact]
		public void AHorseFailingTheRequirementsEntersAnExhibitionOnlyWithTheRCAndItsRewardIsClaimed()
		{
			STimeSpan clock = SDateTime.m_DiffFromSystemTime;
			GameHost host = StartTests.StartLocalFarm();
			try
			{
				// The exhibition's requirements are drawn at random: here both ask for a level that no horse of the farm has.
				CExhibition exhibition = CExhibitionManager.Instance.ActiveExhibitionsList.First();
				exhibition.SetRequirement(CExhibition.ERequirements.REQUIRED_1, new CExhibitionRequirementLevel { level = 2 });
				exhibition.SetRequirement(CExhibition.ERequirements.REQUIRED_2, new CExhibitionRequirementLevel { level = 2 });
				var producer = ((CEntityHorse)CEntityManager.Instance.GetEntityByUID(11)).GetProducer<CExhibitionProducer>();

				// Bella with an item bought for each of the four slots; without RC for the requirements' premium nothing starts.
				CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.RC, -RC, false, null);
				StartTests.Play(host, 30, "tap 56 60", "click BuildingHUDMain/btn_INFO", "click BuildingInfoMenu/Panel_Slots_Events/Content/ScrollEntry(Clone)/Free/Background",
					"click EventMenu/btn_Finish", "click EventOverview/btn_SelectHorse", "click horse_11", "click EventEquipment/btn_close");
				foreach (string item in new[] { "1 Bridle", "2 Saddle", "3 Saddlecloth", "4 Bandages" })
				{
					StartTests.Play(host, 30, "click EventOverview/btn_SelectItem_" + item.Substring(2), "click EventEquipment/ItemShop/ScrollEntry_1100000" + item[0] + "/btn_building",
						"click BuyDialog/BtnOk", "click EventEquipment/btn_close");
				}
				StartTests.Play(host, 30, "click EventOverview/btn_Finish", "click BuyDialog/BtnOk");
				Assert.False(producer.IsRunning);
				Assert.Equal(1050 - 190, VC);

				// With RC the premium (2 x 5 RC) is paid with the fee; after the exhibition's time the reward is claimed.
				CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.RC, 20, false, null);
				StartTests.Play(host, 30, "click EventOverview/btn_Finish", "click BuyDialog/BtnOk");
				Assert.True(producer.IsRunning);
				Assert.Equal(10, RC);
				Assert.Equal(860 - exhibition.Fee.GetRowByType(CRTypes.EResourceType.VC).amount, VC);
				int xp = CPlayerManager.Instance.XP;
				Pass(host, 2 * exhibition.Duration.SecondsTotal);
				StartTests.Play(host, 30, "tap 56 60", "click BuildingHUDMain/btn_INFO", "click BuildingInfoMenu/Panel_Slots_Events/Content/ScrollEntry(Clone)/Claimable/btn_claim");
				Assert.Equal(CExhibitionLink.EState.CLAIMED, producer.ExhibitionLink.State);
				Assert.True(CPlayerManager.Instance.XP > xp);
			}
			finally
			{
				host.Execute("quit");
				SDateTime.m_DiffFromSystemTime = clock;
			}
		}
	}
}
