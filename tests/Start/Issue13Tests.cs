using System;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using CommonUnity;
using Host;
using Xunit;
using static Tests.Start.StartTests;

namespace Tests.Start
{
	/// <summary>
	/// Issue 13: horses bought, moved, bred, trained, sold and cared for in old age, each from the host's start.
	/// </summary>
	[Collection("Game start")]
	public class Issue13Tests
	{
		private static readonly string[] Local =
		{
			"GAME_SERVICE_TYPE", "LOCAL",
			"BACKEND_SERVICES_ENABLED", "false",
			"SOLLAFEN_CONNECTION_ENABLED", "false",
			"EXTERNAL_INTERFACE_ENABLED", "false",
		};

		private static CEntityHorse Horse(int _uid)
		{
			return CEntityManager.Instance.GetEntityByUIDOrNull(_uid) as CEntityHorse;
		}

		// Starts the farm in the folder; a first start leaves it saved there.
		private static GameHost StartFarm(string _folder)
		{
			GameHost host = NewHost(_folder, Local);
			StartTests.Start(host);
			RunUntil(host, FarmRunning, 3000, "the farm is running");
			return host;
		}

		// The saved farm (PlayerPrefs key localDB), edited as the player's device would hold it after that time.
		private static void EditSavedFarm(string _folder, Action<JsonObject> _edit)
		{
			string file = Path.Combine(_folder, "PlayerPrefs.txt");
			string key = Convert.ToBase64String(Encoding.UTF8.GetBytes("localDB"));
			string[] lines = File.ReadAllLines(file);
			for (int i = 0; i < lines.Length; i++)
			{
				string[] parts = lines[i].Split('\t');
				if (parts.Length == 3 && parts[1] == key)
				{
					JsonObject farm = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(parts[2]))).AsObject();
					_edit(farm);
					parts[2] = Convert.ToBase64String(Encoding.UTF8.GetBytes(farm.ToJsonString()));
					lines[i] = string.Join("\t", parts);
				}
			}
			File.WriteAllLines(file, lines);
		}

		private static bool FarmSaved(string _folder)
		{
			string file = Path.Combine(_folder, "PlayerPrefs.txt");
			return File.Exists(file) && File.ReadAllText(file).Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("localDB")));
		}

		[Fact]
		public void AnOldHorseIsReagedForCoinsOrRetired()
		{
			string folder = NewFolder();
			GameHost host = StartFarm(folder);
			try
			{
				RunUntil(host, () => FarmSaved(folder), 900, "the farm is saved");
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
						producer["b"] = (long)producer["b"] - 7300;
					}
				}
			});

			host = StartFarm(folder);
			try
			{
				CEntityHorse bella = Horse(11);
				RunUntil(host, () => bella.IsVirtualBirthdayWish && bella.IsCurrentWishGrantable(), 900, "Bella's birthday wish");
				int vc = CPlayerManager.Instance.VC;
				host.Execute("tap 45 56");
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CDialogOldHorse>() != null, 60, "the old-horse dialog");
				host.Frames(30);
				host.Execute("click DialogOldHorse/BtnYes");
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CDialogOldHorse>() == null, 60, "the dialog is closed");
				Assert.Equal(1, bella.GetAgingGroup());
				Assert.Equal(vc - 100, CPlayerManager.Instance.VC);

				CEntityHorse stella = Horse(13);
				RunUntil(host, () => stella.IsVirtualBirthdayWish && stella.IsCurrentWishGrantable(), 900, "Stella's birthday wish");
				host.Execute("tap 63 56");
				RunUntil(host, () => CLogicManager.Instance.GetLogic<CDialogOldHorse>() != null, 60, "the old-horse dialog");
				host.Frames(30);
				host.Execute("click DialogOldHorse/BtnNo");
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
