/*
 * Plays building actions on the default farm through scripted clicks, taps and drags, then checks
 * entities, coins, RC, XP, grid flags and street tiles. Each test starts its own host with
 * StartLocalFarm and quits it in a finally block. Build chains the shop's steps into a single
 * placement. Done finishes an entity's producers and moves the game's clock offset forward one
 * second. The clean-up test saves that shared offset and restores it at the end.
 */
using System.Linq;
using CommonUnity;
using Host;
using Xunit;
using static Tests.Start.StartTests;

namespace Tests.Start
{
	/// <summary>
	/// Buildings on the farm (build, move, flip, sell, parts, streets, expansion zone, slots, tidying),
	/// each played from the host's start with the player's script.
	/// </summary>
	[Collection("Game start")]
	public class BuildingTests
	{
		// uids of CEntityManager_default_0.bytes
		private const int StableWithHorses = 4, ShowGround = 9, FlowerBed = 18;

		/// <summary>
		/// The "as" cast yields null when the entity is missing or is not stationary, and tests use
		/// that null to see that an entity was removed.
		/// </summary>
		private static CEntityStationary Stationary(int _uid)
		{
			return CEntityManager.Instance.GetEntityByUIDOrNull(_uid) as CEntityStationary;
		}

		/// <summary>
		/// Counts every building of one description, so a refused build shows up as an unchanged
		/// length.
		/// </summary>
		private static CEntityBuilding[] Built(int _descriptionId)
		{
			return CEntityManager.Instance.GetAllEntitiesOfType<CEntityBuilding>().Where(b => b.DescriptionContainer.Id == _descriptionId).ToArray();
		}

		// The building shop: a category, an entry, the preview (on the screen's centre) dragged to a free cell, placed.
		private static void Build(GameHost _host, int _category, int _id, int _x, int _y)
		{
			Play(_host, 10, "click MainGUI/BuildingShop", "click CombinedGuis/PanelBuildingShop/Categories/btnCAT_" + _category, "click building_" + _id);
			// The shop's preview starts at the screen's centre, so its current cell is where the
			// drag starts. When no preview was spawned, the drag is skipped but the construct
			// click is still played.
			CEntityGridObject preview = CEntityManager.Instance.SpawnedEntity;
			if (preview != null)
			{
				Play(_host, 10, "drag " + preview.GridPosition.x + " " + preview.GridPosition.y + " " + _x + " " + _y);
			}
			Play(_host, 10, "click BuildingHUDConstruction/ButtonConstruct");
			// Extra frames let the placement and its payment settle before the caller asserts.
			_host.Frames(20);
		}

		[Fact]
		public void ABuildingIsPaidAndBuiltButNotOverItsLimitNorWithTooFewCoins()
		{
			GameHost host = StartLocalFarm();
			try
			{
				Build(host, 2, 13, 52, 70);
				CEntityBuilding lodge = Built(13).Single(b => b.GridPosition == new SGridPos(52, 70));
				Assert.True(lodge.IsDuringConstruction());
				Assert.Equal(900, CPlayerManager.Instance.VC);

				// A decoration builds in no time: its construction site becomes the flower bed at once.
				Build(host, 3, 50, 58, 70);
				Assert.Equal(1, Built(50).Single(b => b.GridPosition == new SGridPos(58, 70)).CurrentStage);
				// The bed is paid at once: 900 - 850 = 50 coins.
				Assert.Equal(850, CPlayerManager.Instance.VC);

				// The level's limit of two lodges is reached.
				Build(host, 2, 13, 58, 74);
				// The third lodge is refused, so only the one at 52,70 and the farm's other lodge
				// remain.
				Assert.Equal(2, Built(13).Length);

				// Adjusting by the difference sets VC to exactly 30 whatever it held, e.g. 850 +
				// (30 - 850) = 30.
				CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.VC, 30 - CPlayerManager.Instance.VC, false, null);
				Build(host, 3, 50, 52, 74);
				// With 30 coins, below the bed's 50, no bed is added and none of the coins are
				// taken.
				Assert.Equal(2, Built(50).Length);
				Assert.Equal(30, CPlayerManager.Instance.VC);
			}
			finally
			{
				// Quitting in finally ends the host even when an assert fails, so the collection's
				// next test can start its own.
				host.Execute("quit");
			}
		}

		[Fact]
		public void PartsAreBoughtAndFittedToTheCafeButNotWithTooFewCoins()
		{
			GameHost host = StartLocalFarm();
			try
			{
				CEntityStationary cafe = Stationary(8);
				// Before buying, slot 1 holds its base part.
				Assert.Equal(20200000, cafe.BuildingPartsClone[1]);
				Play(host, 10, "tap 50 60", "click BuildingHUDMain/btn_SHOP", "click btnpart_20200101", "click btn_BuyParts",
					"tap 50 60", "click BuildingHUDMain/btn_SHOP", "click CombinedGuis/PanelBuildingUpgrade/Categories/btnCAT_3", "click btnpart_30200101", "click btn_BuyParts");
				// Only slots 1 and 2 change: the first part comes from the panel's default
				// category and the second from category 3. The other slots keep their base parts.
				Assert.Equal(new[] { 10200000, 20200101, 30200101, 40200000, 50200000 }, cafe.BuildingPartsClone);
				Assert.Equal(950, CPlayerManager.Instance.VC);

				// This part costs more than the 950 coins left, so a cost dialog opens in place of
				// a purchase.
				Play(host, 10, "tap 50 60", "click BuildingHUDMain/btn_SHOP", "click CombinedGuis/PanelBuildingUpgrade/Categories/btnCAT_5", "click btnpart_50200101", "click btn_BuyParts");
				Assert.Contains(CLogicManager.Instance.GetLogics<CDialog>(), d => d.GetType().Name == "CCostDialog");
				Assert.Equal(50200000, cafe.BuildingPartsClone[4]);
				Assert.Equal(950, CPlayerManager.Instance.VC);

				// A cost dialog opened with a time span shows the time beside what is lacking.
				CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogics<CDialog>().Single(d => d.GetType().Name == "CCostDialog"));
				// Frames let the removed dialog close before a new one is added.
				host.Frames(10);
				CResourceTable lacking = new CResourceTable();
				lacking.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.VC, 50));
				// The same table serves as both the lacking and the original cost: 50 coins, plus
				// a 60-second time span.
				CCostDialogParams delayed = new CCostDialogParams("NotEnoughResources") { m_LackingTable = lacking, m_OrigTable = lacking, m_TimeSpan = new STimeSpan(60) };
				// CCostDialog is looked up by name in the game's assembly.
				CLogicManager.Instance.AddLogic(typeof(CCostDialogParams).Assembly.GetType("CCostDialog"), delayed, true);
				host.Frames(10);
				Assert.True(UnityEngine.GameObject.Find("CostsDialog/CostResList/icon_TIME").activeSelf);
				Assert.True(UnityEngine.GameObject.Find("CostsDialog/CostResList/icon_VC").activeSelf);
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void TheExpansionZoneIsUnlockedForRcAfterTooFewCoinsAndTheOwnedAreaGrows()
		{
			GameHost host = StartLocalFarm();
			try
			{
				CGrid grid = CTerrainManager.Instance.Terrain.Grid;
				Assert.Equal(new SGridPos(40, 72), CEntityManager.Instance.GetAllEntitiesOfType<CEntityExpansionZone>().Single().GridPosition);
				// GridLevel1 marks the owned area, and cell 50,80 lies outside it before the
				// purchase.
				Assert.False(grid.IsFlagSet(50, 80, CGrid.EMapFlags.GridLevel1));

				// Sets VC to exactly 100, which is too few for the coin price.
				CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.VC, 100 - CPlayerManager.Instance.VC, false, null);
				Play(host, 10, "click MainGUI/OverheadUI_Iso/ExpandZone(Clone)", "click DialogBuyStorage/BtnVC");
				// The coins button is off: the dialog stays, the zone locked.
				Assert.Contains(CLogicManager.Instance.GetLogics<CDialog>(), d => d.GetType().Name == "CBuyDialogAlternative");
				Assert.False(CHomeTownManager.Instance.IsExpansionZoneUnlocked(40001));

				// RC is read before the purchase so that its cost of 2 can be checked.
				int rc = CPlayerManager.Instance.RC;
				Play(host, 10, "click DialogBuyStorage/BtnRC");
				Assert.True(CHomeTownManager.Instance.IsExpansionZoneUnlocked(40001));
				Assert.Equal(rc - 2, CPlayerManager.Instance.RC);
				// Coins stay at 100 because the zone was paid in RC only.
				Assert.Equal(100, CPlayerManager.Instance.VC);
				// The bought zone's entity is removed.
				Assert.Empty(CEntityManager.Instance.GetAllEntitiesOfType<CEntityExpansionZone>());
				Assert.True(grid.IsFlagSet(50, 80, CGrid.EMapFlags.GridLevel1));
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void SlotsAreBoughtInTheBuildingInfoButNotWithTooFewCoins()
		{
			GameHost host = StartLocalFarm();
			try
			{
				// Path suffix of the buy button, shared by the visitor panel and the horse panel.
				string buy = "/Content/ScrollEntry(Clone)/Buy/btn_Slot";
				// Buys one visitor slot in the lodge at 44,60 (uid 7) and one horse slot in the
				// stable at 44,52, closing the info menu in between.
				Play(host, 10, "tap 44 60", "click BuildingHUDMain/btn_INFO", "click BuildingInfoMenu/Panel_Slots_AccomodationVisitor" + buy, "click BuyDialog/BtnOk", "click BuildingInfoMenu/BtnClose",
					"tap 44 52", "click BuildingHUDMain/btn_INFO", "click BuildingInfoMenu/Panel_Slots_AccomodationHorse" + buy, "click BuyDialog/BtnOk", "click BuildingInfoMenu/BtnClose");
				var lodge = (CEntityStationaryWithSlots)Stationary(7);
				Assert.Equal(3, lodge.GetSlots(CRTypes.ESlotType.HUMAN).Count(slot => slot.Bought));
				Assert.Equal(4, ((CEntityStationaryWithSlots)Stationary(StableWithHorses)).GetSlots(CRTypes.ESlotType.HORSE).Count(slot => slot.Bought));
				Assert.Equal(350, CPlayerManager.Instance.VC);

				// A third horse slot at 62,52 (uid 10) costs more than the 350 coins left.
				Play(host, 10, "tap 62 52", "click BuildingHUDMain/btn_INFO", "click BuildingInfoMenu/Panel_Slots_AccomodationHorse" + buy, "click BuyDialog/BtnOk");
				Assert.Contains(CLogicManager.Instance.GetLogics<CDialog>(), d => d.GetType().Name == "CCostDialog");
				// The refused purchase leaves its bought horse slots at 3 and the coins at 350.
				Assert.Equal(3, ((CEntityStationaryWithSlots)Stationary(10)).GetSlots(CRTypes.ESlotType.HORSE).Count(slot => slot.Bought));
				Assert.Equal(350, CPlayerManager.Instance.VC);
			}
			finally
			{
				host.Execute("quit");
			}
		}

		// Lets the time of a producer pass.
		private static void Done(GameHost _host, int _uid)
		{
			// Only running producers are set done, so an idle producer is not started.
			CEntityManager.Instance.GetEntityByUID(_uid).ForEachProducer(p => { if (p.IsRunning) p.SetDone(); });
			// Frames let the finished producers update the game before the clock moves.
			_host.Frames(30);
			// The producers see a new second of the game's clock.
			SDateTime.m_DiffFromSystemTime = new STimeSpan(SDateTime.m_DiffFromSystemTime.SecondsTotal + 1);
			_host.Frames(2);
		}

		[Fact]
		public void TrashIsCollectedTheRockClearedTheLodgeCleanedAndTheFlowersWatered()
		{
			// Done moves the shared clock offset, so the old value is kept and restored in finally
			// for later tests.
			STimeSpan clock = SDateTime.m_DiffFromSystemTime;
			GameHost host = StartLocalFarm();
			try
			{
				int vc = CPlayerManager.Instance.VC, xp = CPlayerManager.Instance.XP;
				Play(host, 10, "click MainGUI/OverheadUI_Iso/Overhead_Clean(Clone)");
				// Collecting the trash removes entity 17 and pays 5 coins.
				Assert.Null(Stationary(17));
				Assert.Equal(vc + 5, CPlayerManager.Instance.VC);
				// Coins spent while the HUD still counts: once the count ends, the HUD shows the coins held.
				CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.VC, -1, true, null);
				// 300 frames let the HUD's count finish before its text is compared with the coins
				// held.
				host.Frames(300);
				Assert.Equal(CPlayerManager.Instance.VC.ToString(), CMainGUI.Instance.GetResourceGuiElement(CRTypes.EResourceType.VC).GetComponent<UnityEngine.UI.Text>().text);

				// Clearing the rock costs 20 coins: with 10 it does not start.
				CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.VC, 10 - CPlayerManager.Instance.VC, false, null);
				Play(host, 10, "click MainGUI/OverheadUI_Iso/Overhead_Obstacle(Clone)");
				Assert.False(Stationary(16).GetProducer<CResourceProducer>().IsRunning);
				// 10 + 990 = 1000 coins, and the 20-coin clearing leaves the 980 checked below.
				CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.VC, 990, false, null);
				Play(host, 10, "click MainGUI/OverheadUI_Iso/Overhead_Obstacle(Clone)");
				Assert.Equal(980, CPlayerManager.Instance.VC);
				Done(host, 16);
				Play(host, 10, "click MainGUI/OverheadUI_Iso/Overhead_Finished(Clone)");
				// The cleared rock's entity is removed only after its finished overhead is
				// clicked.
				RunUntil(host, () => Stationary(16) == null, 300, "the rock is cleared");
				Assert.Equal(xp + 5, CPlayerManager.Instance.XP);

				CEntityLodge lodge = (CEntityLodge)Stationary(7);
				// A guest leaving, followed by the lodge's producers running out, leaves the lodge
				// needing a clean.
				lodge.NotifyCharLeaved();
				Done(host, 7);
				Assert.True(lodge.HasToClean());
				Play(host, 10, "click MainGUI/OverheadUI_Iso/Overhead_LodgeClean(Clone)");
				Assert.False(lodge.HasToClean());

				Done(host, FlowerBed);
				// XP is read again because clearing the rock already raised it.
				xp = CPlayerManager.Instance.XP;
				Play(host, 10, "click MainGUI/OverheadUI_Iso/Overhead_Water(Clone)");
				Assert.Equal(xp + 2, CPlayerManager.Instance.XP);
			}
			finally
			{
				host.Execute("quit");
				SDateTime.m_DiffFromSystemTime = clock;
			}
		}

		[Fact]
		public void BuildingsAreMovedFlippedAndSoldButAStableWithHorsesIsNot()
		{
			GameHost host = StartLocalFarm();
			try
			{
				// The flower bed moves from 46,66 to 52,68 and is flipped. The show ground moves
				// from 56,60 to 66,56 without flipping.
				Play(host, 10, "tap 46 66", "click BuildingHUDMain/btn_MOVE", "drag 46 66 52 68", "click BuildingHUDMove/ButtonFlip", "click BuildingHUDMove/ButtonOK",
					"tap 56 60", "click BuildingHUDMain/btn_MOVE", "drag 56 60 66 56", "click BuildingHUDMove/ButtonOK");
				Assert.Equal(new SGridPos(52, 68), Stationary(FlowerBed).GridPosition);
				Assert.True(Stationary(FlowerBed).EntityFlipped);
				Assert.Equal(new SGridPos(66, 56), Stationary(ShowGround).GridPosition);

				int vc = CPlayerManager.Instance.VC;
				// Selling goes through the move HUD's remove button and the sell dialog, and pays
				// 10 coins for the bed.
				Play(host, 10, "tap 52 68", "click BuildingHUDMain/btn_MOVE", "click BuildingHUDMove/ButtonRemove", "click SellDialog/BtnOk");
				Assert.Null(Stationary(FlowerBed));
				Assert.Equal(vc + 10, CPlayerManager.Instance.VC);

				// The stable at 44,52 still holds horses, so remove opens the cannotSellNotEmpty
				// dialog and no sell dialog is confirmed.
				Play(host, 10, "tap 44 52", "click BuildingHUDMain/btn_MOVE", "click BuildingHUDMove/ButtonRemove");
				Assert.Contains(CLogicManager.Instance.GetLogics<CDialog>(), d => d.Identifier == "cannotSellNotEmpty");
				Assert.NotNull(Stationary(StableWithHorses));
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void StreetsAreLaidAndRemovedOnLandButNotOnABuilding()
		{
			GameHost host = StartLocalFarm();
			try
			{
				// Lays streets at 60,70 and 61,70. The tap on 44,52 lands on the stable and lays
				// nothing. After the second Street click, a tap on 61,70 removes the street there.
				Play(host, 10, "click MainGUI/StreetBuilder", "click /StreetBuilder/Street", "tap 60 70", "tap 61 70", "tap 44 52",
					"click /StreetBuilder/Street", "tap 61 70", "click /StreetBuilder/btn_close");
				// The builder saves its streets when it closes.
				Assert.Null(CLogicManager.Instance.GetLogic<CStreetBuilder>());
				tk2dRuntime.TileMap.TileInfo info;
				Assert.True(tk2dRuntime.TileMap.TilePlacer.GetIsStreet(CTerrain.TileMap, 60, 70, 1, out info));
				Assert.True(tk2dRuntime.TileMap.TilePlacer.GetIsStreet(CTerrain.TileMap, 46, 48, 1, out info));
				Assert.False(tk2dRuntime.TileMap.TilePlacer.GetIsStreet(CTerrain.TileMap, 61, 70, 1, out info));
				// No street tile lies under the stable at 44,52.
				Assert.False(tk2dRuntime.TileMap.TilePlacer.GetIsStreet(CTerrain.TileMap, 44, 52, 1, out info));
				// The three streets of the default farm and the new one at 60,70 (61,70 was laid and removed again).
				Assert.Equal(4, CStreetManager.Instance.NumStreets);
			}
			finally
			{
				host.Execute("quit");
			}
		}
	}
}
