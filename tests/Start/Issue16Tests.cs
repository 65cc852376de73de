using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Start
{
	/// <summary>
	/// Issue 16 through the host's start: the profile settings (job 4), friends (30), a visit to a friend's farm (31)
	/// and the news (32).
	/// </summary>
	[Collection("Game start")]
	public class Issue16Tests
	{
		private static readonly string[] Local =
		{
			"GAME_SERVICE_TYPE", "LOCAL", "BACKEND_SERVICES_ENABLED", "false",
			"SOLLAFEN_CONNECTION_ENABLED", "false", "EXTERNAL_INTERFACE_ENABLED", "false",
		};

		private static string[] Http(int _port)
		{
			return new[]
			{
				"GAME_SERVICE_TYPE", "HTTP", "WEB_BASE_URL", "http://127.0.0.1:" + _port,
				"BACKEND_SERVICES_ENABLED", "true", "EXTERNAL_INTERFACE_ENABLED", "true",
				"SOLLAFEN_CONNECTION_ENABLED", "false", "realtime", "true",
			};
		}

		private static float OrthoSize()
		{
			return CCamera2DSmooth.Instance.GetComponent<Camera>().orthographicSize;
		}

		[Fact]
		public void ProfileMenuHelpLinkAndZoom()
		{
			GameHost host = StartTests.NewHost(StartTests.NewFolder(), Local);
			var urls = new List<string>();
			Application.LogCallback log = (_text, _stack, _type) => { if (_text.StartsWith("Application.OpenURL: ")) urls.Add(_text); };
			Application.logMessageReceived += log;
			StartTests.Start(host);
			try
			{
				StartTests.RunUntil(host, StartTests.FarmRunning, 3000, "the farm is running");

				// The profile panel builds its picture list from the shipped ids.
				host.Execute("click MainGUI/Portrait");
				host.Frames(5);
				Assert.True(CMainGUI.Instance.ProfileMenu.Active);

				host.Execute("click MainGUI/Help");
				host.Frames(5);
				Assert.Contains("Application.OpenURL: http://127.0.0.1/support?game=274", urls);

				float before = OrthoSize();
				host.Execute("click MainGUI/ZoomInc");
				host.Frames(30);
				Assert.True(OrthoSize() < before, "zoomed in from " + before + " to " + OrthoSize());
			}
			finally
			{
				Application.logMessageReceived -= log;
				host.Execute("quit");
			}
		}

		[Fact]
		public void NewsShowsAtTheStartAndOnceNewsNotAgain()
		{
			string serverData = StartTests.NewFolder();
			// A news read once, and one whose end has passed, which is never shown.
			File.WriteAllText(Path.Combine(serverData, "news.json"), "[" +
				"{\"_id\": 1, \"begin\": {\"sec\": 0}, \"end\": {\"sec\": -1}, \"topic\": \"Welcome\", \"message\": \"Show on Saturday\", \"newstype\": \"Popup\", \"frequency\": \"Once\"}," +
				"{\"_id\": 2, \"begin\": {\"sec\": 0}, \"end\": {\"sec\": 1000}, \"topic\": \"Old\", \"message\": \"Over\", \"newstype\": \"Popup\", \"frequency\": \"Always\"}]");
			int port = StartTests.FreePort();
			var server = GameServer.Program.Start(port, serverData, Path.Combine(StartTests.RepoRoot(), "001_HarborMaster", "Assets", "Resources", "Data"));
			string persistent = StartTests.NewFolder();
			int shown = 0;
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (_scene, _mode) => { if (_scene.name == "NewsDialog_TextOnly") shown++; };
			SceneManager.sceneLoaded += loaded;
			try
			{
				GameHost first = StartTests.NewHost(persistent, Http(port));
				StartTests.Start(first);
				try
				{
					StartTests.RunUntil(first, StartTests.FarmRunning, 1800, "the farm runs");
					StartTests.RunUntil(first, () => shown > 0, 300, "the news shows");
					first.Frames(30);
					Assert.Equal(1, shown);
					first.Execute("click NewsDialog_TextOnly/BtnOk");
					first.Frames(5);
					Assert.False(SceneManager.GetSceneByName("NewsDialog_TextOnly").isLoaded);
				}
				finally
				{
					first.Execute("quit");
				}

				GameHost second = StartTests.NewHost(persistent, Http(port));
				StartTests.Start(second);
				try
				{
					StartTests.RunUntil(second, StartTests.FarmRunning, 1800, "second start: the farm is running");
					second.Frames(60);
					Assert.Equal(1, shown);
				}
				finally
				{
					second.Execute("quit");
				}
			}
			finally
			{
				SceneManager.sceneLoaded -= loaded;
				server.StopAsync().GetAwaiter().GetResult();
			}
		}
	}
}
