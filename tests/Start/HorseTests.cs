/*
 * Exercises horse flows on hosts started with the local farm: buying and naming, moving between
 * stables, selling, training on the track, breeding, and old age. Helpers find horses by uid or
 * name through the entity manager and turn a character's position into a tap command. Other
 * helpers read and rewrite the farm saved in the PlayerPrefs.txt file of a persistent folder. The
 * old-age test starts a farm, waits until the aging producers are saved, quits, moves their stored
 * values back in time and starts again from the same folder. Tests that shift
 * SDateTime.m_DiffFromSystemTime restore it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using CommonUnity;
using Host;
using Xunit;
using static Tests.Start.StartTests;

namespace Tests.Start
{
	/// <summary>
	/// Horses bought, moved, bred, trained, sold and cared for in old age, each from the host's start.
	/// </summary>
	[Collection("Game start")]
	public class HorseTests
	{
		/// <summary>
		/// The as cast yields null when the uid is gone or is not a horse, which is how sold or
		/// retired horses are detected.
		/// </summary>
		private static CEntityHorse Horse(int _uid)
		{
			return CEntityManager.Instance.GetEntityByUIDOrNull(_uid) as CEntityHorse;
		}

		/// <summary>
		/// PlayerPrefs.txt stores keys Base64-encoded; this is the encoded form of localDB used to
		/// find the farm's line.
		/// </summary>
		private static readonly string LocalDbKey = Convert.ToBase64String(Encoding.UTF8.GetBytes("localDB"));

		// The farm saved in the folder (PlayerPrefs key localDB), or null.
		private static JsonObject SavedFarm(string _folder)
		{
			string file = Path.Combine(_folder, "PlayerPrefs.txt");
			// A matching line has three tab-separated fields, the second being the encoded key; a
			// missing file or line gives null.
			string line = File.Exists(file) ? Array.Find(File.ReadAllLines(file), l => l.Split('\t').Length == 3 && l.Split('\t')[1] == LocalDbKey) : null;
			// The third field is Base64 of the farm's UTF-8 JSON.
			return line == null ? null : JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(line.Split('\t')[2]))).AsObject();
		}

		// The saved farm, edited as the player's device would hold it after that time.
		private static void EditSavedFarm(string _folder, Action<JsonObject> _edit)
		{
			// Call only once the farm has been saved, as the aging test ensures by waiting on
			// ProducerSaved.
			JsonObject farm = SavedFarm(_folder);
			_edit(farm);
			string file = Path.Combine(_folder, "PlayerPrefs.txt");
			string[] lines = File.ReadAllLines(file);
			int i = Array.FindIndex(lines, l => l.Split('\t').Length == 3 && l.Split('\t')[1] == LocalDbKey);
			// Only this line is rewritten, with type field s and the edited JSON re-encoded; all
			// other preferences stay as they were.
			lines[i] = "s\t" + LocalDbKey + "\t" + Convert.ToBase64String(Encoding.UTF8.GetBytes(farm.ToJsonString()));
			File.WriteAllLines(file, lines);
		}

		// The saved farm holds a producer of the entity (e.g. a horse's aging).
		private static bool ProducerSaved(string _folder, int _owner)
		{
			JsonObject farm = SavedFarm(_folder);
			// False until a farm is saved with a p array; o holds the owning entity's uid.
			return farm != null && farm["p"] is JsonArray producers && producers.Any(p => (int)p["o"] == _owner);
		}

		// The player taps the character where it stands.
		private static string Tap(CEntityCharacter _character)
		{
			int x, y;
			// The tile under the visual position must lie on the map, or the tap would miss.
			Assert.True(CTerrain.TileMap.GetTileAtPosition(_character.VisualTransform.position, out x, out y));
			return "tap " + x + " " + y;
		}

		private static CEntityHorse HorseNamed(string _name)
		{
			// Null when no horse has the name, so RunUntil can poll for a purchase.
			return CEntityManager.Instance.GetAllEntitiesOfType<CEntityHorse>().FirstOrDefault(h => h.GetName() == _name);
		}

		[Fact]
		public void HorsesAreBoughtIntoAStableWithANameAndAnEmptyNameIsRefused()
		{
			GameHost host = StartLocalFarm();
			try
			{
				int vc = CPlayerManager.Instance.VC;
				Play(host, "tap 44 52", "frames 30", "click BuildingHUDMain/btn_HORSEBUY", "frames 60", "click img_FREE(Clone)#1", "frames 30");
				Assert.NotNull(CLogicManager.Instance.GetLogic<CNameHorse>());
				// An empty name leaves the naming dialog open and charges nothing.
				Play(host, "type NameHorse/btn_InputName", "frames 10", "click NameHorse/btnOK", "frames 30");
				Assert.NotNull(CLogicManager.Instance.GetLogic<CNameHorse>());
				Assert.Equal(vc, CPlayerManager.Instance.VC);
				Play(host, "type NameHorse/btn_InputName Fury", "frames 10", "click NameHorse/btnOK");
				RunUntil(host, () => HorseNamed("Fury") != null, 60, "Fury is bought");
				// Fury goes into the stable tapped at 44 52, uid 4.
				Assert.Equal(4, HorseNamed("Fury").LinkedEntity.uid);
				Assert.True(CPlayerManager.Instance.VC < vc);

				// The shop's window shows the building shop, then the horse shop again, and is closed before the next buy.
				Play(host, "frames 30", "tap 62 52", "frames 30", "click BuildingHUDMain/btn_HORSEBUY", "frames 60", "click MainGUI/BuildingShop", "frames 60",
					"tap 62 52", "frames 30", "click BuildingHUDMain/btn_HORSEBUY", "frames 60", "click CombinedGuis/btn_close", "frames 60");
				vc = CPlayerManager.Instance.VC;
				// horse_1 in the shop list is bought into the stable at 62 52, uid 10.
				Play(host, "tap 62 52", "frames 30", "click BuildingHUDMain/btn_HORSEBUY", "frames 60", "click CombinedGuis/horse_1", "frames 10",
					"click img_FREE(Clone)#1", "frames 30", "type NameHorse/btn_InputName Wind", "frames 10", "click NameHorse/btnOK");
				RunUntil(host, () => HorseNamed("Wind") != null, 60, "Wind is bought");
				Assert.Equal(10, HorseNamed("Wind").LinkedEntity.uid);
				Assert.True(CPlayerManager.Instance.VC < vc);
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void AHorseMovesToTheOtherStableAndBackButNotIntoItsOwn()
		{
			GameHost host = StartLocalFarm();
			try
			{
				// The move list selects its first horse, Bella; the free slot icons are the stables' in uid order.
				Play(host, "tap 44 52", "frames 30", "click BuildingHUDMain/btn_HORSEMOVE", "frames 60", "click img_FREE(Clone)#2", "frames 30");
				// The second free icon puts Bella (uid 11) into stable 10, which then holds three
				// horses.
				Assert.Equal(10, Horse(11).LinkedEntity.uid);
				Assert.Equal(3, ((CEntityStable)Horse(13).LinkedEntity).NumUsedSlots(CRTypes.ESlotType.HORSE));
				Play(host, "click img_FREE(Clone)#1", "frames 30");
				Assert.Equal(4, Horse(11).LinkedEntity.uid);
				// Choosing her own stable again leaves her there, and stable 4 still holds two.
				Play(host, "click img_FREE(Clone)#1", "frames 30");
				Assert.Equal(4, Horse(11).LinkedEntity.uid);
				Assert.Equal(2, ((CEntityStable)Horse(11).LinkedEntity).NumUsedSlots(CRTypes.ESlotType.HORSE));
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void HorsesAreSoldFromTheStablesSlotsForHalfTheirPrice()
		{
			GameHost host = StartLocalFarm();
			try
			{
				int vc = CPlayerManager.Instance.VC;
				// The first slot's sell button, cancelled, then confirmed; then the next horse's.
				Play(host, "tap 44 52", "frames 30", "click BuildingHUDMain/btn_INFO", "frames 60", "click btn_MoveHorse#1", "frames 30", "click SellDialog/BtnClose", "frames 30");
				Assert.NotNull(Horse(11));
				Assert.Equal(vc, CPlayerManager.Instance.VC);
				Play(host, "click btn_MoveHorse#1", "frames 30", "click SellDialog/BtnOk", "frames 30");
				Assert.Null(Horse(11));
				// Bella sells for 75; the next horse (uid 12) brings 100 more, 175 in all, and
				// stable 4 is then empty.
				Assert.Equal(vc + 75, CPlayerManager.Instance.VC);
				Play(host, "click btn_MoveHorse#1", "frames 30", "click SellDialog/BtnOk", "frames 30");
				Assert.Null(Horse(12));
				Assert.Equal(vc + 175, CPlayerManager.Instance.VC);
				Assert.Equal(0, ((CEntityStable)CEntityManager.Instance.GetEntityByUID(4)).NumUsedSlots(CRTypes.ESlotType.HORSE));
			}
			finally
			{
				host.Execute("quit");
			}
		}

		/// <summary>
		/// The sum of all attribute values, compared before and after a lesson.
		/// </summary>
		private static float AttributeSum(CEntityHorse _horse)
		{
			return _horse.GetProperty().m_fAttribValues.Sum();
		}

		[Fact]
		public void TwoHorsesAreTrainedOnTheTrackAndABusyTrackTakesNoOther()
		{
			// The clock offset is saved so finally can undo the shifts below.
			STimeSpan clock = SDateTime.m_DiffFromSystemTime;
			GameHost host = StartLocalFarm();
			try
			{
				// Entity 6 is the track; its first action producer is the lesson that IsRunning
				// reports on.
				CBuildingActionProducer lesson = ((CEntityStationaryWithSlots)CEntityManager.Instance.GetEntityByUID(6)).GetProducers<CBuildingActionProducer>()[0];
				float bella = AttributeSum(Horse(11)), donner = AttributeSum(Horse(14));
				int vc = CPlayerManager.Instance.VC;
				// Bella, first in the list, goes to the track: 55 attribute points at 2 coins, the track's wish pays 20.
				Play(host, "tap 56 52", "frames 30", "click BuildingHUDMain/btn_TRAINING", "frames 60", "click img_FREE(Clone)#1", "frames 60");
				Assert.True(lesson.IsRunning);
				// 110 paid minus 20 received leaves the balance at vc - 90.
				Assert.Equal(vc - 110 + 20, CPlayerManager.Instance.VC);
				// While she trains the track has no free slot for the next horse: nothing happens, nothing is paid.
				Play(host, "tap 56 52", "frames 30", "click BuildingHUDMain/btn_TRAINING", "frames 60", "click img_FREE(Clone)#1", "frames 30", "click CombinedGuis/btn_close", "frames 30");
				Assert.Equal(vc - 90, CPlayerManager.Instance.VC);
				// Moving the game clock 61 seconds forward lets the lesson finish without waiting.
				SDateTime.m_DiffFromSystemTime = new STimeSpan(SDateTime.m_DiffFromSystemTime.SecondsTotal + 61);
				RunUntil(host, () => !lesson.IsRunning, 3000, "Bella's lesson is over");
				host.Frames(30);
				// A finished lesson raises the attributes by at least 5.
				Assert.True(AttributeSum(Horse(11)) >= bella + 5);
				// Bella rests now, so the list offers Donner first.
				Play(host, "click TrainingDialog/BtnClose", "frames 30", "tap 56 52", "frames 30", "click BuildingHUDMain/btn_TRAINING", "frames 60", "click img_FREE(Clone)#1", "frames 60");
				Assert.True(lesson.IsRunning);
				SDateTime.m_DiffFromSystemTime = new STimeSpan(SDateTime.m_DiffFromSystemTime.SecondsTotal + 61);
				RunUntil(host, () => !lesson.IsRunning, 3000, "Donner's lesson is over");
				host.Frames(30);
				Assert.True(AttributeSum(Horse(14)) >= donner + 5);
				// The second lesson costs more than 50 coins beyond the first.
				Assert.True(CPlayerManager.Instance.VC < vc - 90 - 50, "the second lesson is paid");
			}
			finally
			{
				host.Execute("quit");
				SDateTime.m_DiffFromSystemTime = clock;
			}
		}

		[Fact]
		public void TwoPairsAreBredAndTheirNamedFoalsWaitInTheBreedingHouse()
		{
			GameHost host = StartLocalFarm();
			try
			{
				int vc = CPlayerManager.Instance.VC;
				// The breeding house's free slot opens the breeding screen; the mare alone cannot be bred.
				Play(host, "tap 50 52", "frames 30", "click BuildingHUDMain/btn_INFO", "frames 60", "click btn_Breeding#1", "frames 60", "click Breeding/cat_grp/btnCAT_1", "frames 10",
					"click Breeding/horse_11", "frames 10", "click Breeding/btn_BuyParts", "frames 60");
				// No breeding-chance logic opens for the mare alone, and nothing is paid.
				Assert.Null(CLogicManager.Instance.GetLogic<CBreedingChance>());
				Assert.Equal(vc, CPlayerManager.Instance.VC);
				// A foal's buy button pressed while the draw runs buys nothing: the drawn foal comes.
				Play(host, "click Breeding/horse_12", "frames 10", "click Breeding/btn_BuyParts", "frames 60", "click BreedingChance/btn_Random", "frames 5",
					"click BreedingChance/Fohlen_1/btn_BuyParts", "frames 200", "type BreedingFoal/btn_InputName Sunny", "frames 10", "click BreedingFoal/btnOK", "frames 60");
				CEntityHorse sunny = HorseNamed("Sunny");
				// The foal waits in the breeding house, uid 5, flagged as a foal.
				Assert.Equal(5, sunny.LinkedEntity.uid);
				Assert.True(sunny.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL));
				Assert.True(CPlayerManager.Instance.VC < vc);

				Play(host, "tap 50 52", "frames 30", "click BuildingHUDMain/btn_INFO", "frames 60", "click btn_Breeding#1", "frames 60", "click Breeding/cat_grp/btnCAT_1", "frames 10",
					"click Breeding/horse_13", "frames 10", "click Breeding/horse_14", "frames 10", "click Breeding/btn_BuyParts", "frames 60",
					"click BreedingChance/btn_Random", "frames 200", "type BreedingFoal/btn_InputName Luna", "frames 10", "click BreedingFoal/btnOK", "frames 60");
				Assert.Equal(5, HorseNamed("Luna").LinkedEntity.uid);
				// Luna joins Sunny there, so two horse slots are used.
				Assert.Equal(2, ((CEntityStationaryWithSlots)sunny.LinkedEntity).NumUsedSlots(CRTypes.ESlotType.HORSE));
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void AnOldHorseIsReagedForCoinsOrRetired()
		{
			// The folder is kept so the second start loads the edited save.
			string folder = NewFolder();
			GameHost host = StartLocalFarm(folder);
			try
			{
				PlayTutorial(host);
				// The edit below needs the aging producers of both horses in the save.
				RunUntil(host, () => ProducerSaved(folder, 11) && ProducerSaved(folder, 13), 1800, "the horses' aging is saved");
			}
			finally
			{
				host.Execute("quit");
			}
			// Bella (11) and Stella (13) have spent their second age group (7200 s) since.
			EditSavedFarm(folder, farm =>
			{
				foreach (JsonNode producer in farm["p"].AsArray())
				{
					if ((int)producer["o"] == 11 || (int)producer["o"] == 13)
					{
						// Subtracting 7300 from b puts each horse 100 seconds past the 7200-second
						// group.
						producer["b"] = (long)producer["b"] - 7300;
					}
				}
			});

			host = StartLocalFarm(folder);
			try
			{
				CEntityHorse bella = Horse(11);
				// Only a grantable birthday wish makes the tap open the old-horse dialog.
				RunUntil(host, () => bella.IsVirtualBirthdayWish && bella.IsCurrentWishGrantable(), 900, "Bella's birthday wish");
				int vc = CPlayerManager.Instance.VC;
				host.Execute(Tap(bella));
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CDialogOldHorse>() != null, 60, "the old-horse dialog");
				host.Frames(30);
				host.Execute("click DialogOldHorse/BtnYes");
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CDialogOldHorse>() == null, 60, "the dialog is closed");
				Assert.Equal(1, bella.GetAgingGroup());
				// Yes resets Bella to age group 1 for 100 coins.
				Assert.Equal(vc - 100, CPlayerManager.Instance.VC);

				CEntityHorse stella = Horse(13);
				RunUntil(host, () => stella.IsVirtualBirthdayWish && stella.IsCurrentWishGrantable(), 900, "Stella's birthday wish");
				host.Execute(Tap(stella));
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CDialogOldHorse>() != null, 60, "the old-horse dialog");
				host.Frames(30);
				host.Execute("click DialogOldHorse/BtnNo");
				// No retires Stella: she leaves the entities and becomes the only old horse, under
				// her name.
				RunUntil(host, () => Horse(13) == null, 60, "Stella has left the farm");
				Assert.Equal(1, COldHorseManager.Instance.GetNumOldHorses());
				Assert.Equal("Stella", COldHorseManager.Instance.GetOldHorseData(0).m_Name);
			}
			finally
			{
				host.Execute("quit");
			}
		}
	}
}
