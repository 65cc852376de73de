using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

namespace Tests.Part001
{
	/// <summary>
	/// The managers a description check runs against, started as CGameInit starts them, on the game's
	/// shipped data (001_HarborMaster/Assets): static data, descriptions, entity factory and player.
	/// </summary>
	public abstract class ShippedDataTestBase : IDisposable
	{
		private readonly string m_Persistent;
		private readonly bool m_OldBinary;
		private readonly bool m_OldHash;
		private readonly bool m_OldCompressed;

		private static readonly string[] ManagerNames = { "PlayerManager", "EntityFactory", "DescriptionRegistry", "StaticDataManager" };

		protected ShippedDataTestBase()
		{
			m_Persistent = Path.Combine(Path.GetTempPath(), "part001-shipped-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_Persistent);
			StandIn.Setup(Path.Combine(RepoRoot(), "001_HarborMaster", "Assets"), m_Persistent, 800, 600);

			m_OldBinary = Dralavia.Xml.XmlDocument.LoadAsBinary;
			m_OldHash = Dralavia.Xml.XmlDocument.UseBinaryWithHash;
			m_OldCompressed = Dralavia.Xml.XmlDocument.LoadAsCompressed;
			Dralavia.Xml.XmlDocument.LoadAsCompressed = false;
			Dralavia.Xml.XmlDocument.LoadAsBinary = true;
			Dralavia.Xml.XmlDocument.UseBinaryWithHash = true;

			CDralaviaMasterManager master = CDralaviaMasterManager.Instance;
			master.AddManager<CStaticDataManager>("StaticDataManager");
			master.AddManager<CDescriptionRegistry>("DescriptionRegistry");
			master.AddManager<CEntityFactory>("EntityFactory");
			master.AddManager<CPlayerManager>("PlayerManager");
			CDescriptionRegistry.Instance.LoadXMLData();
		}

		public void Dispose()
		{
			foreach (string name in ManagerNames)
			{
				CDralaviaMasterManager.Instance.RemoveManager(name);
			}
			Dralavia.Xml.XmlDocument.LoadAsBinary = m_OldBinary;
			Dralavia.Xml.XmlDocument.UseBinaryWithHash = m_OldHash;
			Dralavia.Xml.XmlDocument.LoadAsCompressed = m_OldCompressed;
			Directory.Delete(m_Persistent, true);
		}

		// The repository holds HorseFarm.slnx; it is looked for above this source file (the build
		// output may lie outside the repository) and above the test assembly.
		private static string RepoRoot([CallerFilePath] string _sourceFile = "")
		{
			foreach (string start in new string[] { Path.GetDirectoryName(_sourceFile), AppContext.BaseDirectory })
			{
				for (DirectoryInfo dir = string.IsNullOrEmpty(start) ? null : new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if (File.Exists(Path.Combine(dir.FullName, "HorseFarm.slnx")))
					{
						return dir.FullName;
					}
				}
			}
			throw new DirectoryNotFoundException("HorseFarm.slnx not found above " + _sourceFile + " or " + AppContext.BaseDirectory);
		}
	}

	/// <summary>
	/// CEntityDescriptionStationary.CanConstructStage as the shop, the buy chain and the upgrade read
	/// it: the reason a stage cannot be built, the lacking resources, and success.
	/// </summary>
	[Collection("StandIn")]
	public class CanConstructStageTests : ShippedDataTestBase
	{
		// The stable of Buildings.xml: stage 1 costs 200 VC from level 1, stage 2 needs level 2.
		private const int StableId = 10;

		[Fact]
		public void StageAboveThePlayersLevelAnswersLevelTooLow()
		{
			CEntityDescriptionStationary stable = CDescriptionRegistry.Instance.GetStationaryDescription(StableId);
			Assert.True(CPlayerManager.Instance.Level < stable.GetRequiredLevel(2));
			CPlayerManager.Instance.VC = 100000;

			CanConstructResultInfo info = stable.CanConstructStage(2);

			Assert.Equal(CanConstructResult.LevelTooLow, info.result);
		}

		[Fact]
		public void TooFewCoinsAnswersNotEnoughResourcesWithWhatIsLacking()
		{
			CEntityDescriptionStationary stable = CDescriptionRegistry.Instance.GetStationaryDescription(StableId);
			CPlayerManager.Instance.VC = 50;

			CanConstructResultInfo info = stable.CanConstructStage(1);

			Assert.Equal(CanConstructResult.NotEnoughResources, info.result);
			Assert.Equal(150, info.lackingResources.GetRowValueByTypeOrNull(CRTypes.EResourceType.VC));
			Assert.Equal(200, info.origResources.GetRowValueByTypeOrNull(CRTypes.EResourceType.VC));
		}

		[Fact]
		public void AffordableStageAnswersSuccess()
		{
			CEntityDescriptionStationary stable = CDescriptionRegistry.Instance.GetStationaryDescription(StableId);
			CPlayerManager.Instance.VC = 200;

			CanConstructResultInfo info = stable.CanConstructStage(1);

			Assert.Equal(CanConstructResult.Ok, info.result);
		}
	}

	/// <summary>
	/// CEntityHorse.CanSell as the sell panel reads it: sellable (OK) for half the horse's price in VC.
	/// </summary>
	[Collection("StandIn")]
	public class HorseSellTests : ShippedDataTestBase
	{
		// The Arabian of Characters.xml costs 150 VC.
		private const int ArabianId = 5001;

		[Fact]
		public void HorseSellsForHalfItsPrice()
		{
			CEntityDescriptionCharacter desc = CDescriptionRegistry.Instance.GetCharacterDescription(ArabianId);
			CEntityHorse horse = (CEntityHorse)CEntityFactory.Instance.CreateFactoryItem(desc.m_ClassId);
			horse.FromDescription(new CEntityDescriptionContainer(desc));

			CanSellHorseResultInfo info = horse.CanSell();

			Assert.Equal(CanSellHorseResult.OK, info.result);
			Assert.Equal(75, info.gainedResources.GetRowValueByTypeOrNull(CRTypes.EResourceType.VC));
		}
	}
}
