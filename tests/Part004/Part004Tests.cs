using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

namespace Tests.Part004
{
	/// <summary>A manager as the game writes one: it counts the calls the master manager makes.</summary>
	public class CountingManager : CDralaviaManagerBase
	{
		public int Updates;
		public int LateUpdates;
		public float Elapsed;
		public bool Added;
		public bool Removed;

		public CountingManager() : base()
		{
		}

		protected override void OnAddManager()
		{
			Added = true;
		}

		protected override void OnRemoveManager()
		{
			Removed = true;
		}

		protected override void OnUpdateManager(float aTimeElapsed)
		{
			Updates++;
			Elapsed += aTimeElapsed;
		}

		protected override void OnLateUpdateManager()
		{
			LateUpdates++;
		}
	}

	[Collection("StandIn")]
	public class Part004Tests : IDisposable
	{
		private readonly string m_Dir;

		public Part004Tests()
		{
			m_Dir = Path.Combine(Path.GetTempPath(), "part004-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_Dir);
			UnityEngine.StandIn.Setup(m_Dir, Path.Combine(m_Dir, "persistent"), 800, 600);
			Dralavia.Xml.XmlDocument.LoadAsBinary = false;
			Dralavia.Xml.XmlDocument.LoadAsCompressed = false;
			Dralavia.Xml.XmlDocument.UseBinaryWithHash = false;
		}

		public void Dispose()
		{
			Directory.Delete(m_Dir, true);
		}

		private const string TEXTS =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
			"<texts languages=\"eng;ger\">\n" +
			"\t<text><id_text>1</id_text><eng>Hello farm</eng><ger>Hallo Hof</ger><comment>greeting</comment></text>\n" +
			"\t<text><id_text>2</id_text><eng>{0} horses</eng><ger>{0} Pferde</ger><comment>count</comment></text>\n" +
			"</texts>\n";

		[Fact]
		public void LocaTextFromXmlAndFromConvertedBinary()
		{
			string xmlPath = Path.Combine(m_Dir, "texts.xml");
			File.WriteAllText(xmlPath, TEXTS);
			CDralaviaLocaXmlIO.XmlPath = xmlPath;
			// The XML IO is a singleton that loads once: a game started earlier in this process has it loaded.
			Dralavia.Xml.XmlDocument texts = new Dralavia.Xml.XmlDocument();
			texts.Load(xmlPath);
			CDralaviaLocaXmlIO.GetInstance().ReloadLocaData(texts);

			CDralaviaLocaManager loca = CDralaviaLocaManager.GetInstance();
			loca.IO = CDralaviaLocaManager.IOType.XML;
			loca.Language = "ger";
			Assert.Equal("Hallo Hof", loca.Get(1));
			Assert.Equal("3 Pferde", loca.Get(2, (object)3));

			new CDralaviaLocaConverter(xmlPath, m_Dir + "/", new List<string> { "eng", "ger" }).Convert();
			CDralaviaLocaBinaryIO.Path = m_Dir;
			loca.IO = CDralaviaLocaManager.IOType.BINARY;
			Assert.Equal("Hallo Hof", loca.Get(1));
			loca.Language = "eng";
			Assert.Equal("Hello farm", loca.Get(1));
			Assert.Equal("3 horses", loca.Get(2, (object)3));

			loca.IO = CDralaviaLocaManager.IOType.XML;
			// A game started later in this process loads its own texts, as in a new process.
			typeof(CSingleton<CDralaviaLocaXmlIO>).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			typeof(CDralaviaLocaManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		}

		[Fact]
		public void BinaryLocaRefusesMissingLanguage()
		{
			CDralaviaLocaBinaryIO.Path = m_Dir;
			Assert.Throws<EDralaviaLanguageNotFound>(() => CDralaviaLocaBinaryIO.GetInstance().Language = "fre");
		}

		[Fact]
		public void DataStorageBlockSavedLoadedAndReadBack()
		{
			string path = Path.Combine(m_Dir, "save.dat");
			byte[] data = Encoding.UTF8.GetBytes(new string('h', 300) + "horse" + new string('f', 300));

			CDataStorage storage = new CDataStorage(16, 4, 256);
			storage.Load(path);
			storage.WriteDataBlock(2, data, 7);
			Assert.True(storage.Save(path));

			CDataStorage loaded = new CDataStorage(16, 4, 256);
			bool[] correct = loaded.Load(path);
			Assert.True(correct[2]);
			Assert.Equal(data, loaded.ReadDataBlock(2, null));
			Assert.Equal(7, loaded.GetDataBlockVersion(2));

			// Reused buffers: one read of an id never written, one longer than the entry; a forced save after them keeps the entry.
			byte[] reused = new byte[1000];
			Assert.Same(reused, loaded.ReadDataBlock(3, reused));
			loaded.ReadDataBlock(2, reused);
			Assert.True(loaded.Save(path, true));
			CDataStorage again = new CDataStorage(16, 4, 256);
			Assert.True(again.Load(path)[2]);
			Assert.Equal(data, again.ReadDataBlock(2, null));

			// An entry that exactly fills its block, saved, then grown with the same first bytes.
			byte[] grown = Encoding.UTF8.GetBytes(new string('s', 244) + "stable");
			loaded.WriteDataBlock(0, grown[..244]);
			loaded.Save(path);
			loaded.WriteDataBlock(0, grown);
			loaded.Save(path);
			CDataStorage reloaded = new CDataStorage(16, 4, 256);
			Assert.True(reloaded.Load(path)[0]);
			Assert.Equal(grown, reloaded.ReadDataBlock(0, null));
		}

		[Fact]
		public void DataStorageFullKeepsTheEntryItCannotGrow()
		{
			string path = Path.Combine(m_Dir, "save.dat");
			byte[] data = Encoding.UTF8.GetBytes(new string('a', 244));

			CDataStorage storage = new CDataStorage(4, 4, 256);
			storage.Load(path);
			storage.WriteDataBlock(0, data);
			storage.WriteDataBlock(1, new byte[3 * 244]);

			// Every block is in use: growing entry 0 fails and leaves it as it was; an id never written can't be read.
			Assert.Throws<InvalidOperationException>(() => storage.WriteDataBlock(0, Encoding.UTF8.GetBytes(new string('b', 300))));
			Assert.Equal(data, storage.ReadDataBlock(0, null));
			Assert.Throws<InvalidOperationException>(() => storage.ReadDataBlock(2, null));
			storage.Save(path);
			CDataStorage loaded = new CDataStorage(4, 4, 256);
			Assert.True(loaded.Load(path)[0]);
			Assert.Equal(data, loaded.ReadDataBlock(0, null));
		}

		[Fact]
		public void DataStorageDropsBlockWithBadChecksum()
		{
			string path = Path.Combine(m_Dir, "save.dat");
			byte[] data = Encoding.UTF8.GetBytes("stable with three horses");

			CDataStorage storage = new CDataStorage(16, 4, 256);
			storage.Load(path);
			storage.WriteDataBlock(1, data);
			storage.Save(path);

			// Change one byte of the stored payload.
			byte[] file = File.ReadAllBytes(path);
			int at = Encoding.ASCII.GetString(file).IndexOf("three");
			file[at] = (byte)'T';
			File.WriteAllBytes(path, file);

			CDataStorage loaded = new CDataStorage(16, 4, 256);
			bool[] correct = loaded.Load(path);
			Assert.False(correct[1]);
			Assert.Empty(loaded.ReadDataBlock(1, null));

			// A chain of two full blocks whose second link points past the last block, or back to the first.
			foreach (int link in new[] { 16, 0 })
			{
				storage = new CDataStorage(16, 4, 256);
				storage.Load(path);
				storage.WriteDataBlock(1, new byte[2 * 244]);
				storage.Save(path, true);
				file = File.ReadAllBytes(path);
				// Blocks start at 256, one per 256 bytes; a block's link follows its used size and checksum.
				BitConverter.GetBytes(link).CopyTo(file, 256 + 256 + 8);
				File.WriteAllBytes(path, file);

				loaded = new CDataStorage(16, 4, 256);
				System.Threading.Tasks.Task<bool[]> load = System.Threading.Tasks.Task.Run(() => loaded.Load(path));
				Assert.True(load.Wait(10000));
				Assert.False(load.Result[1]);
				Assert.Empty(loaded.ReadDataBlock(1, null));
			}
		}

		[Fact]
		public void HeapsGiveTheirItemsInOrder()
		{
			CDralaviaMinHeap<int> min = new CDralaviaMinHeap<int>();
			CDralaviaMaxHeap<int> max = new CDralaviaMaxHeap<int>();
			foreach (int value in new[] { 5, 1, 4, 1, 3, 9, 2 })
			{
				min.Add(value);
				max.Add(value);
			}

			List<int> fromMin = new List<int>();
			List<int> fromMax = new List<int>();
			while (min.Count > 0)
			{
				fromMin.Add(min.Top);
				min.Pop();
				fromMax.Add(max.Top);
				max.Pop();
			}
			Assert.Equal(new[] { 1, 1, 2, 3, 4, 5, 9 }, fromMin);
			Assert.Equal(new[] { 9, 5, 4, 3, 2, 1, 1 }, fromMax);
		}

		[Fact]
		public void ManagerUpdatedByTheFrameLoopUntilRemoved()
		{
			// What the first scene holds: the updater object that drives the master manager.
			new GameObject("MasterManagerUpdater").AddComponent<CDralaviaMasterManagerUpdater>();
			CDralaviaMasterManager master = CDralaviaMasterManager.Instance;

			CountingManager manager = master.AddManager<CountingManager>("counting");
			Assert.True(manager.Added);
			Assert.Same(manager, master.Get<CountingManager>());

			UnityEngine.StandIn.Frame(0.1f);
			UnityEngine.StandIn.Frame(0.1f);
			Assert.Equal(2, manager.Updates);
			Assert.Equal(2, manager.LateUpdates);
			Assert.Equal(0.2f, manager.Elapsed, 3);

			Assert.True(master.RemoveManager("counting"));
			Assert.True(manager.Removed);
			UnityEngine.StandIn.Frame(0.1f);
			Assert.Equal(2, manager.Updates);
			Assert.Null(master.Get<CountingManager>());
		}

		[Fact]
		public void HashedBinaryXmlLoadsAndTamperedFileIsRefused()
		{
			string xml = "<data><horse id=\"7\" name=\"Blitz\"/></data>";
			byte[] body = Encoding.UTF8.GetBytes(xml);
			string hash = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(body)).ToLowerInvariant();
			string bytesPath = Path.Combine(m_Dir, "Resources", "Data", "Horses.bytes");
			Directory.CreateDirectory(Path.GetDirectoryName(bytesPath));
			File.WriteAllText(bytesPath, hash + "\n" + xml);
			Dralavia.Xml.XmlDocument.UseBinaryWithHash = true;

			Dralavia.Xml.XmlDocument doc = CDralaviaFileLoader.GetInstance().LoadXmlFile("Assets/Resources/Data/Horses.xml", true, false);
			Dralavia.Xml.XmlElement horse = (Dralavia.Xml.XmlElement)doc.DocumentElement.GetChildElements("horse")[0];
			Assert.Equal("Blitz", horse.GetAttributeSafe("name"));

			File.WriteAllText(bytesPath, hash + "\n" + xml.Replace("Blitz", "Blutz"));
			Assert.Throws<InvalidDataException>(() => CDralaviaFileLoader.GetInstance().LoadXmlFile("Assets/Resources/Data/Horses.xml", true, false));
		}
	}
}
