/*
 * Drives friend, profile and news flows through the game host and checks the result in manager
 * singletons, loaded scenes and the server's users.json. Each test starts a host, either on the
 * local farm or pointed at a GameServer on a free port. It then sends click, type and press
 * commands with frame steps in between. Scene-load and log handlers are attached before any host
 * runs and removed in finally blocks, so their counters span every host a test starts in a row.
 * Hosts that share a persistent folder see what an earlier start saved, and every server is
 * stopped synchronously at the end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
	/// <summary>
	/// Through the host's start: the profile settings, friends, a visit to a friend's farm
	/// and the news.
	/// </summary>
	[Collection("Game start")]
	public class FriendTests
	{
		private static string[] Http(int _port)
		{
			return new[]
			{
				"GAME_SERVICE_TYPE", "HTTP", "WEB_BASE_URL", "http://127.0.0.1:" + _port,
				"BACKEND_SERVICES_ENABLED", "true", "EXTERNAL_INTERFACE_ENABLED", "true",
				"SOLLAFEN_CONNECTION_ENABLED", "false", "realtime", "true",
			};
		}

		/// <summary>
		/// A smaller orthographic size shows less of the world, so the zoom test expects this value
		/// to drop.
		/// </summary>
		private static float OrthoSize()
		{
			return CCamera2DSmooth.Instance.GetComponent<Camera>().orthographicSize;
		}

		[Fact]
		public void ProfileMenuHelpLinkAndZoom()
		{
			GameHost host = StartTests.StartLocalFarm();
			var urls = new List<string>();
			// OpenURL is observed only through the log: the handler keeps messages that start with
			// that prefix, so the help assertion compares the whole logged line.
			Application.LogCallback log = (_text, _stack, _type) => { if (_text.StartsWith("Application.OpenURL: ")) urls.Add(_text); };
			Application.logMessageReceived += log;
			try
			{
				// The profile panel builds its picture list from the shipped ids.
				host.Execute("click MainGUI/Portrait");
				// Five frames let the click be handled before the state is read.
				host.Frames(5);
				Assert.True(CMainGUI.Instance.ProfileMenu.Active);
				host.Execute("click MainGUI/Panel_Profile/BtnSound");
				host.Frames(5);
				Assert.True(CPreferencesManager.Instance.SoundMuted);

				host.Execute("click MainGUI/Help");
				host.Frames(5);
				// The link must carry no port and the game id 274, exactly as logged.
				Assert.Contains("Application.OpenURL: http://127.0.0.1/support?game=274", urls);

				float before = OrthoSize();
				host.Execute("click MainGUI/ZoomInc");
				// The smooth camera reaches its new size over several frames, and the failure
				// message reports both sizes.
				host.Frames(30);
				Assert.True(OrthoSize() < before, "zoomed in from " + before + " to " + OrthoSize());
			}
			finally
			{
				// Unsubscribing here keeps the handler from collecting log lines in later tests.
				Application.logMessageReceived -= log;
				// Quitting in finally shuts the host down even when an assertion throws.
				host.Execute("quit");
			}
		}

		[Fact]
		public void NewsShowsAtTheStartAndOnceNewsNotAgain()
		{
			// The news file must be written before the server starts on this folder.
			string serverData = StartTests.NewFolder();
			// A news read once, one with a picture and no scene of its own, and one whose end has passed, which is never shown.
			File.WriteAllText(Path.Combine(serverData, "news.json"), "[" +
				"{\"_id\": 1, \"begin\": {\"sec\": 0}, \"end\": {\"sec\": -1}, \"topic\": \"Welcome\", \"message\": \"Show on Saturday\", \"newstype\": \"Popup\", \"frequency\": \"Once\"}," +
				"{\"_id\": 3, \"begin\": {\"sec\": 0}, \"end\": {\"sec\": -1}, \"topic\": \"Foals\", \"message\": \"New foals\", \"imagelink\": \"http://127.0.0.1/foals.png\", \"newstype\": \"Popup\", \"frequency\": \"Once\"}," +
				"{\"_id\": 2, \"begin\": {\"sec\": 0}, \"end\": {\"sec\": 1000}, \"topic\": \"Old\", \"message\": \"Over\", \"newstype\": \"Popup\", \"frequency\": \"Always\"}]");
			int port = StartTests.FreePort();
			// The server gets the test's data folder plus the game's Resources/Data folder as
			// default content.
			var server = GameServer.Program.Start(port, serverData, Path.Combine(StartTests.RepoRoot(), "001_HarborMaster", "Assets", "Resources", "Data"));
			// Both hosts share this folder, so the second start knows which Once news were already
			// read.
			string persistent = StartTests.NewFolder();
			int shown = 0, pictureShown = 0;
			// Text news load NewsDialog_TextOnly and picture news load NewsDialog. Both counters
			// stay live across both hosts.
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (_scene, _mode) => { if (_scene.name == "NewsDialog_TextOnly") shown++; if (_scene.name == "NewsDialog") pictureShown++; };
			SceneManager.sceneLoaded += loaded;
			try
			{
				GameHost first = StartTests.NewHost(persistent, Http(port));
				StartTests.Start(first);
				try
				{
					StartTests.RunUntil(first, StartTests.FarmRunning, 1800, "the farm runs");
					// News are awaited only after the tutorial has been played through.
					StartTests.PlayTutorial(first);
					// The picture news, the newer, shows first, in the news dialog.
					StartTests.RunUntil(first, () => pictureShown > 0, 300, "the picture news shows");
					first.Frames(10);
					// Closing the picture news lets the text news follow.
					first.Execute("click NewsDialog/BtnOk");
					StartTests.RunUntil(first, () => shown > 0, 300, "the news shows");
					first.Frames(30);
					// After 30 more frames the count is still 1: the expired news never loaded its
					// dialog.
					Assert.Equal(1, shown);
					first.Execute("click NewsDialog_TextOnly/BtnOk");
					first.Frames(5);
					// OK unloads the dialog's scene.
					Assert.False(SceneManager.GetSceneByName("NewsDialog_TextOnly").isLoaded);
				}
				finally
				{
					first.Execute("quit");
				}

				// The same folder and server are used; after 60 frames neither count has grown, so
				// both Once news stay read.
				GameHost second = StartTests.NewHost(persistent, Http(port));
				StartTests.Start(second);
				try
				{
					StartTests.RunUntil(second, StartTests.FarmRunning, 1800, "second start: the farm is running");
					second.Frames(60);
					Assert.Equal(1, shown);
					Assert.Equal(1, pictureShown);
				}
				finally
				{
					second.Execute("quit");
				}
			}
			finally
			{
				SceneManager.sceneLoaded -= loaded;
				// Stopping synchronously frees the port before the next test in the collection.
				server.StopAsync().GetAwaiter().GetResult();
			}
		}
		[Fact]
		public void VisitAFriendHelpUntilNoHelpIsLeft()
		{
			GameHost host = StartTests.StartLocalFarm();
			bool noHelpLeft = false;
			// The HelpFriendDialog load is the only sign the test has that the help budget is used
			// up.
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (_scene, _mode) => { if (_scene.name == "HelpFriendDialog") noHelpLeft = true; };
			SceneManager.sceneLoaded += loaded;
			try
			{
				// The local game service's friend list holds the farm it ships.
				host.Execute("click FriendList/btn_toggleFriendList");
				host.Frames(30);
				// The #1 suffix picks the first cloned friend entry, the farm the local service
				// ships.
				host.Execute("click FriendList/Content/FriendTemplate(Clone)#1");
				// The visit counts as shown only once the foreign game is loaded and the loading
				// screen is gone.
				StartTests.RunUntil(host, () => CEntityManager.Instance.isForeignGameLoaded && !CLoadingScreen.currentInstance.Enabled, 600, "the friend's farm is shown");
				host.Frames(30);

				// Each help (the friend action's overhead button) gives friendship points and uses up one of five.
				foreach (string help in new[] { "Clean", "LodgeClean", "Water", "Clean" })
				{
					// The #1 suffix picks the first overhead button of that help's kind.
					host.Execute("click MainGUI/OverheadUI_Iso/Overhead_" + help + "(Clone)#1");
					host.Frames(30);
				}
				// Four helps at 5 points each make 20, leaving one help of five.
				Assert.Equal(20, CPlayerManager.Instance.FP);
				Assert.Equal(1, CVisitManager.Instance.numHelpActionsLeft);
				Assert.False(noHelpLeft);
				host.Execute("click MainGUI/OverheadUI_Iso/Overhead_Clean(Clone)#1");
				StartTests.RunUntil(host, () => noHelpLeft, 60, "no help is left");
				// The fifth help brings the points to 25 (5 × 5) and opens the no-help dialog.
				Assert.Equal(25, CPlayerManager.Instance.FP);
			}
			finally
			{
				SceneManager.sceneLoaded -= loaded;
				host.Execute("quit");
			}
		}

		// The users the server keeps: id, session and friends (id -> state).
		private static JsonArray Users(string _serverData)
		{
			// The file is read afresh on each call, so RunUntil polling sees the server's writes.
			// Index 0 is the first user the server created and index 1 the second.
			return JsonNode.Parse(File.ReadAllText(Path.Combine(_serverData, "users.json"))).AsArray();
		}

		/// <summary>
		/// Creates or refreshes a user: start, wait for the farm, play the tutorial, and quit even
		/// if waiting fails.
		/// </summary>
		private static void StartAndQuit(string _persistent, string[] _settings)
		{
			GameHost host = StartTests.NewHost(_persistent, _settings);
			StartTests.Start(host);
			try
			{
				StartTests.RunUntil(host, StartTests.FarmRunning, 1800, "the farm is running");
				StartTests.PlayTutorial(host);
			}
			finally
			{
				host.Execute("quit");
			}
		}

		[Fact]
		public void AFriendAddedByNameIsAcceptedVisitedAndRemoved()
		{
			string serverData = StartTests.NewFolder();
			int port = StartTests.FreePort();
			var server = GameServer.Program.Start(port, serverData, Path.Combine(StartTests.RepoRoot(), "001_HarborMaster", "Assets", "Resources", "Data"));
			string persistentA = StartTests.NewFolder();
			string persistentB = StartTests.NewFolder();
			// The signed-in settings are the HTTP ones with one more pair for the connection key
			// set to true.
			string[] signedIn = Http(port).Concat(new[] { "SOLLAFEN_CONNECTION_ENABLED", "true" }).ToArray();
			var scenes = new List<string>();
			// Every scene load is recorded by name, in order and across all hosts, so later
			// asserts can count single dialogs.
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (_scene, _mode) => scenes.Add(_scene.name);
			SceneManager.sceneLoaded += loaded;
			try
			{
				// The first start creates user A on the server.
				StartAndQuit(persistentA, Http(port));
				string a = (string)Users(serverData)[0]["id"];

				// The second user, anonymous, is sent from the invite tile to link a portal account (the portal
				// stand-in's login fails for a new name, so it registers); signed in after the reload, the tile opens
				// the add-friend dialog, which sends nothing for an empty name and asks the first user by his name.
				GameHost second = StartTests.NewHost(persistentB, signedIn);
				StartTests.Start(second);
				try
				{
					StartTests.RunUntil(second, StartTests.FarmRunning, 1800, "the farm is running");
					StartTests.PlayTutorial(second);
					// For the anonymous user the add-friend tile leads to the account dialog;
					// name, password and e-mail are typed, then the accept box is checked before
					// logging in.
					StartTests.Play(second, "click FriendList/btn_toggleFriendList\nframes 30\nclick FriendList/Content/AddFriendTemplate(Clone)#1\nframes 30\n"
						+ "type LoginCreateAccountDialog/BtnImg_Username_InputField anna\nframes 5\ntype LoginCreateAccountDialog/BtnImg_Password_InputField secret1\nframes 5\n"
						+ "type LoginCreateAccountDialog/BtnImg_Email_InputField anna@example.org\nframes 5\nclick LoginCreateAccountDialog/BtnImgCheckbox_Accept\nframes 5\nclick LoginCreateAccountDialog/BtnLogin");
					// The SmallDialog load marks the end of linking the account.
					StartTests.RunUntil(second, () => scenes.Contains("SmallDialog"), 300, "the account is linked");
					StartTests.Play(second, "frames 10\nclick SmallDialog/BtnOk");
					// Signing in reloads the game, so the farm is awaited again, this time not
					// anonymous.
					StartTests.RunUntil(second, () => StartTests.FarmRunning() && !CUserInfoManager.Instance.IsAnonymous, 1800, "signed in");
					Assert.Equal("anna", CLoginDataManager.Instance.portalUsername);
					// Invite is pressed with the name field still empty.
					StartTests.Play(second, "frames 30\nclick FriendList/btn_toggleFriendList\nframes 30\nclick FriendList/Content/AddFriendTemplate(Clone)#1\nframes 30\nclick AddFriendsDialog/BtnInvite\nframes 60");
					Assert.Contains("AddFriendsDialog", scenes);
					// Only one SmallDialog so far: the empty-name invite produced no further
					// message.
					Assert.Single(scenes, "SmallDialog");
					// The first user's visible name is Player followed by his id.
					StartTests.Play(second, "type AddFriendsDialog/BG_InputField Player" + a + "\nframes 10\nclick AddFriendsDialog/BtnInvite");
					// The request is on the server once B's friends object has a key for A's id.
					StartTests.RunUntil(second, () => Users(serverData)[1]["friends"][a] != null, 300, "the request is sent");
				}
				finally
				{
					second.Execute("quit");
				}
				string b = (string)Users(serverData)[1]["id"];

				GameHost host = StartTests.NewHost(persistentA, Http(port));
				StartTests.Start(host);
				try
				{
					// A's next start asks about the pending request in a MultiChoiceDialog.
					StartTests.RunUntil(host, () => StartTests.FarmRunning() && scenes.Contains("MultiChoiceDialog"), 1800, "the farm runs and the friend request asks");
					host.Execute("click MultiChoiceDialog/BtnYes");
					// State 1 on both sides marks the friendship as accepted.
					StartTests.RunUntil(host, () => (int)Users(serverData)[0]["friends"][b] == 1, 300, "the request is accepted");
					Assert.Equal(1, (int)Users(serverData)[1]["friends"][a]);

					host.Execute("click FriendList/btn_toggleFriendList");
					host.Frames(30);
					host.Execute("click FriendList/Content/FriendTemplate(Clone)#1");
					StartTests.RunUntil(host, () => CEntityManager.Instance.isForeignGameLoaded && !CLoadingScreen.currentInstance.Enabled, 600, "the friend's farm is shown");
					// The visited farm must be B's.
					Assert.Equal(b, CVisitManager.Instance.visitedPlayer.Id);

					// A help there is kept with the farm helped, where the next visit reads it.
					host.Frames(30);
					host.Execute("click MainGUI/OverheadUI_Iso/Overhead_Clean(Clone)#1");
					// The server keeps the help in B's game under v; the null-conditional makes
					// the check false until that array exists and holds an entry with lc true.
					StartTests.RunUntil(host, () => Users(serverData)[1]["game"]["v"]?.AsArray().Any(h => (bool)h["lc"]) == true, 300, "the help is kept with the friend");
					// One help gives the helper 5 points.
					Assert.Equal(5, CPlayerManager.Instance.FP);

					host.Execute("click FriendVisitGUI/Home");
					StartTests.RunUntil(host, () => !CEntityManager.Instance.isForeignGameLoaded && !CLoadingScreen.currentInstance.Enabled, 600, "back on the own farm");
				}
				finally
				{
					host.Execute("quit");
				}

				// The friend's next start shows who helped there and gives him what the help gave.
				host = StartTests.NewHost(persistentB, signedIn);
				StartTests.Start(host);
				try
				{
					StartTests.RunUntil(host, () => StartTests.FarmRunning() && scenes.Contains("VisitInfoDialog"), 1800, "the visits are shown");
					host.Frames(5);
					// The dialog lists exactly one helper name, Player plus A's id.
					Assert.Equal(new[] { "Player" + a }, GameObject.Find("VisitInfoDialog").GetComponentsInChildren<Text>().Where(t => t.name == "tb_FRIENDSname").Select(t => t.text));
					// The helped friend receives the same 5 points.
					Assert.Equal(5, CPlayerManager.Instance.FP);
					host.Execute("click VisitInfoDialog/BtnOk");

					// A long press on the friend opens its action bar, whose delete removes him on both sides.
					host.Frames(30);
					host.Execute("click FriendList/btn_toggleFriendList");
					host.Frames(30);
					// A press held with a count of 20 opens the friend's action bar.
					host.Execute("press FriendList/Content/FriendTemplate(Clone)#1 20");
					host.Frames(5);
					host.Execute("click FriendList/FriendListRoot/FriendActionBar(Clone)/btn_friendaction_delete");
					// Deleting empties the friends object on both users.
					StartTests.RunUntil(host, () => Users(serverData)[0]["friends"].AsObject().Count == 0, 300, "the friend is removed");
					Assert.Empty(Users(serverData)[1]["friends"].AsObject());
				}
				finally
				{
					host.Execute("quit");
				}
				// The start after that shows none.
				host = StartTests.NewHost(persistentB, signedIn);
				StartTests.Start(host);
				try
				{
					StartTests.RunUntil(host, StartTests.FarmRunning, 1800, "the farm is running");
					host.Frames(30);
				}
				finally
				{
					host.Execute("quit");
				}
				// The list spans all starts, so one VisitInfoDialog in total means the last start
				// showed no visits.
				Assert.Single(scenes, "VisitInfoDialog");
			}
			finally
			{
				SceneManager.sceneLoaded -= loaded;
				server.StopAsync().GetAwaiter().GetResult();
			}
		}
	}
}
