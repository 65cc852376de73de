// The start of the game outside Unity: sets the stand-in engine up, creates the first scene's object (CGameInit), pumps frames and follows the player's script from standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Host [--data DIR] [--persistent DIR] [--screen WxH] [--realtime] [--NAME VALUE ...]
	///   --data        the game's Assets folder (default: 001_HarborMaster/Assets found from here up)
	///   --persistent  saves and PlayerPrefs (default: ./persistent)
	///   --screen      screen size (default 1280x720)
	///   --realtime    frames are paced at their time step (30 per second), as Unity's frame rate
	///   --NAME VALUE  a static setting of CRGlobals, e.g. --GAME_SERVICE_TYPE LOCAL, --WEB_BASE_URL http://127.0.0.1:8080
	/// Each option can also come from the environment: HORSEFARM_DATA, HORSEFARM_PERSISTENT, HORSEFARM_SCREEN,
	/// HORSEFARM_REALTIME=1 and HORSEFARM_&lt;NAME&gt; for the CRGlobals settings.
	/// Script on standard input, one command a line: frames N | click PATH[#N] | press PATH[#N] FRAMES |
	/// type PATH[#N] [TEXT] | tap X Y | drag X1 Y1 X2 Y2 | drag PATH X Y | quit.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] _args)
		{
			GameHost host = new GameHost();
			try
			{
				host.Configure(_args);
			}
			catch (ArgumentException e)
			{
				Console.Error.WriteLine(e.Message);
				return 2;
			}
			host.Start();

			string line;
			while (!host.Quitted && (line = Console.In.ReadLine()) != null)
			{
				host.Execute(line);
			}
			if (!host.Quitted)
			{
				host.Execute("quit");
			}
			return 0;
		}
	}

	/// <summary>
	/// Unity's part of the program: engine set-up, the first scene's object, the player loop and the
	/// player's input.
	/// </summary>
	public class GameHost
	{
		public const float FrameTime = 1f / 30f;

		public string DataPath;
		public string PersistentPath = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
		public int ScreenWidth = 1280;
		public int ScreenHeight = 720;
		public bool RealTime;

		private readonly Stopwatch m_clock = new Stopwatch();
		private long m_frames;

		public bool Quitted { get; private set; }

		/// <summary>
		/// Reads the options, the environment first and the command line over it.
		/// </summary>
		public void Configure(string[] _args)
		{
			foreach (DictionaryEntry variable in Environment.GetEnvironmentVariables())
			{
				string name = (string)variable.Key;
				if (name.StartsWith("HORSEFARM_", StringComparison.Ordinal))
				{
					Set(name.Substring("HORSEFARM_".Length), (string)variable.Value);
				}
			}
			for (int i = 0; i < _args.Length; i++)
			{
				string name = _args[i].TrimStart('-');
				if (name == "realtime")
				{
					RealTime = true;
				}
				else if (i + 1 < _args.Length && _args[i].StartsWith("--", StringComparison.Ordinal))
				{
					Set(name, _args[++i]);
				}
				else
				{
					throw new ArgumentException("unknown option " + _args[i]);
				}
			}
			if (DataPath == null)
			{
				DataPath = FindDataPath();
			}
		}

		/// <summary>
		/// One setting: a host option, else a static field of CRGlobals. WEB_BASE_URL also moves the
		/// URLs that CRGlobals derives from it, as they are computed once when the class starts.
		/// </summary>
		public void Set(string _name, string _value)
		{
			switch (_name.ToLowerInvariant())
			{
				case "data": DataPath = Path.GetFullPath(_value); return;
				case "persistent": PersistentPath = Path.GetFullPath(_value); return;
				case "realtime": RealTime = _value == "1" || _value.ToLowerInvariant() == "true"; return;
				case "screen":
					string[] size = _value.Split('x');
					ScreenWidth = int.Parse(size[0], CultureInfo.InvariantCulture);
					ScreenHeight = int.Parse(size[1], CultureInfo.InvariantCulture);
					return;
			}
			FieldInfo field = typeof(CRGlobals).GetField(_name, BindingFlags.Public | BindingFlags.Static);
			if (field == null || field.IsLiteral || field.IsInitOnly)
			{
				throw new ArgumentException("unknown setting " + _name);
			}
			field.SetValue(null, Convert.ChangeType(_value, field.FieldType, CultureInfo.InvariantCulture));
			if (_name == "WEB_BASE_URL")
			{
				CRGlobals.GAME_SERVICES_BASEURL = _value + "/gameservice";
				CRGlobals.IMAGES_BASE_URL = _value + "/images/";
			}
		}

		private static string FindDataPath()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "001_HarborMaster", "Assets");
					if (Directory.Exists(candidate))
					{
						return candidate;
					}
				}
			}
			throw new ArgumentException("001_HarborMaster/Assets not found, give --data");
		}

		/// <summary>
		/// The engine starts with the first scene: one object carrying CGameInit, whose Awake starts
		/// the game (CDralaviaMasterManager makes its own updater object).
		/// </summary>
		public void Start()
		{
			StandIn.Setup(DataPath, PersistentPath, ScreenWidth, ScreenHeight);
			// The player loads its plugins, as Unity does: the sign-in plugin's prefab component is found by its interface.
			Assembly.Load("SollafenPlugin");
			Quitted = false;
			// A second start in the same process (tests) finds the game's static list pools and cached
			// GUI screens of the earlier one, whose objects went with its scene: a new process has none.
			CCombinedGuiListComponent.ClearStaticData();
			CLogicUGui.DestroyCachedScenes();
			// Nor its GUI mode (a menu left open in it): disabling the handler sets it back to DEFAULT.
			CGuiHandler.Instance.Enabled = false;
			CGuiHandler.Instance.Enabled = true;
			GameObject first = new GameObject("GameInit");
			first.AddComponent<CGameInit>();
			// The master manager makes its updater object only when it is first made; a second start
			// in the same process (tests) finds it made, so this object carries the updater then.
			if (UnityEngine.Object.FindObjectOfType<CDralaviaMasterManagerUpdater>() == null)
			{
				first.AddComponent<CDralaviaMasterManagerUpdater>();
			}
			m_clock.Restart();
			m_frames = 0;
		}

		public void Frames(int _count)
		{
			for (int i = 0; i < _count && !Quitted; i++)
			{
				StandIn.Frame(FrameTime);
				m_frames++;
				if (RealTime)
				{
					long due = (long)(m_frames * FrameTime * 1000);
					long wait = due - m_clock.ElapsedMilliseconds;
					if (wait > 0)
					{
						System.Threading.Thread.Sleep((int)wait);
					}
				}
				if (StandIn.QuitRequested)
				{
					Quit();
				}
			}
		}

		/// <summary>
		/// One line of the player's script; unknown commands are reported and skipped.
		/// </summary>
		public void Execute(string _line)
		{
			string line = _line.Trim();
			if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
			{
				return;
			}
			string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			switch (parts[0])
			{
				case "frames":
					Frames(int.Parse(parts[1], CultureInfo.InvariantCulture));
					break;
				case "click":
					Click(line.Substring("click".Length).Trim());
					break;
				case "press":
					int last = line.LastIndexOf(' ');
					Press(line.Substring("press".Length, last - "press".Length).Trim(), int.Parse(line.Substring(last + 1), CultureInfo.InvariantCulture));
					break;
				case "type":
					Type(parts.Length > 1 ? parts[1] : string.Empty, parts.Length > 2 ? parts[2] : string.Empty);
					break;
				case "tap":
				case "drag":
					string[] cells = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					int first;
					if (cells.Length == 4 && !int.TryParse(cells[1], out first))
					{
						DragOut(cells[1], int.Parse(cells[2], CultureInfo.InvariantCulture), int.Parse(cells[3], CultureInfo.InvariantCulture));
						break;
					}
					int[] xy = new int[cells.Length - 1];
					for (int i = 0; i < xy.Length; i++)
					{
						xy[i] = int.Parse(cells[i + 1], CultureInfo.InvariantCulture);
					}
					if (xy.Length == 2)
					{
						Drag(xy[0], xy[1], xy[0], xy[1], 0);
					}
					else
					{
						Drag(xy[0], xy[1], xy[2], xy[3], DragFrames);
					}
					break;
				case "quit":
					Quit();
					break;
				default:
					Console.WriteLine("host: unknown command: " + line);
					break;
			}
		}

		public void Click(string _path)
		{
			GameObject target = Find(_path);
			if (target != null)
			{
				StandIn.Click(target);
			}
		}

		/// <summary>
		/// The player presses on the element and holds it for the frames (a long press), then releases it.
		/// </summary>
		public void Press(string _path, int _frames)
		{
			GameObject target = Find(_path);
			UnityEngine.EventSystems.PointerEventData data = target != null ? StandIn.Press(target) : null;
			if (data != null)
			{
				Frames(_frames);
				StandIn.Release(data);
			}
		}

		/// <summary>
		/// The player clicks the field, which opens the game's keyboard on its text, clears it (a
		/// backspace for each character the keyboard holds) and types the text.
		/// </summary>
		public void Type(string _path, string _text)
		{
			GameObject field = Find(_path);
			if (field == null)
			{
				return;
			}
			StandIn.Click(field);
			Frames(1);
			StandIn.Type(null, new string('\b', CInputManager.Instance.KeyboardText.Length) + _text);
		}

		/// <summary>
		/// The player presses on the screen point where cell (x1, y1) of the farm's tile map is shown
		/// by the main camera, moves over the frames to cell (x2, y2) and releases there in the next
		/// frame (a tap: the same cell and no frames between).
		/// </summary>
		public void Drag(int _x1, int _y1, int _x2, int _y2, int _frames)
		{
			Vector3 from = ScreenPointOfCell(_x1, _y1);
			Vector3 to = ScreenPointOfCell(_x2, _y2);
			StandIn.SetMouse(from, true);
			Frames(1);
			for (int i = 1; i <= _frames; i++)
			{
				StandIn.SetMouse(Vector3.Lerp(from, to, (float)i / _frames), true);
				Frames(1);
			}
			StandIn.SetMouse(to, false);
			Frames(1);
		}

		public const int DragFrames = 10;

		/// <summary>
		/// The player presses on a screen's element (a PATH as for click), drags it over the frames to cell (x, y)
		/// of the farm and releases it there.
		/// </summary>
		public void DragOut(string _path, int _x, int _y)
		{
			GameObject element = Find(_path);
			if (element == null)
			{
				return;
			}
			StandIn.BeginDrag(element);
			Vector3 from = Input.mousePosition;
			Vector3 to = ScreenPointOfCell(_x, _y);
			Frames(1);
			for (int i = 1; i <= DragFrames; i++)
			{
				StandIn.SetMouse(Vector3.Lerp(from, to, (float)i / DragFrames), true);
				Frames(1);
			}
			StandIn.SetMouse(to, false);
			StandIn.EndDrag();
			Frames(1);
		}

		private static Vector3 ScreenPointOfCell(int _x, int _y)
		{
			Vector3 screen = CCamera.MainCamera.WorldToScreenPoint(CTerrain.TileMap.GetTileCenterPosition(_x, _y));
			return new Vector3(screen.x, screen.y, 0f);
		}

		/// <summary>
		/// A GameObject.Find path; PATH#N is the Nth (from 1) live object of that path where
		/// siblings share a name.
		/// </summary>
		private static GameObject Find(string _path)
		{
			GameObject target;
			int hash = _path.LastIndexOf('#');
			if (hash < 0)
			{
				target = GameObject.Find(_path);
			}
			else
			{
				target = FindNth(_path.Substring(0, hash), int.Parse(_path.Substring(hash + 1), CultureInfo.InvariantCulture));
			}
			if (target == null)
			{
				Console.WriteLine("host: no object " + _path);
			}
			return target;
		}

		private static GameObject FindNth(string _path, int _n)
		{
			int slash = _path.LastIndexOf('/');
			string name = _path.Substring(slash + 1);
			List<Transform> found = new List<Transform>();
			if (slash < 0)
			{
				found.AddRange(UnityEngine.Object.FindObjectsOfType<Transform>());
			}
			else
			{
				GameObject parent = GameObject.Find(_path.Substring(0, slash));
				if (parent != null)
				{
					foreach (Transform child in parent.transform)
					{
						found.Add(child);
					}
				}
			}
			found.RemoveAll(t => t.name != name || !t.gameObject.activeInHierarchy);
			return _n >= 1 && _n <= found.Count ? found[_n - 1].gameObject : null;
		}

		/// <summary>
		/// The application quits as Unity does it (OnApplicationQuit, then the scene ends).
		/// </summary>
		public void Quit()
		{
			if (!Quitted)
			{
				Quitted = true;
				StandIn.Quit();
			}
		}
	}
}
