// Stand-in for UnityEngine.PlayerPrefs: key/value preferences kept in the file PlayerPrefs.txt in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public partial class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		static bool s_Dirty;
		static bool s_HookAdded;

		static string FilePath
		{
			get { return Application.persistentDataPath.Length == 0 ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		// One line per key: type letter, tab, key (base64), tab, value (base64 for strings).
		internal static void Reload()
		{
			s_Values.Clear();
			s_Dirty = false;
			if (!s_HookAdded)
			{
				s_HookAdded = true;
				// Changes reach disk through SaveIfDirty, which runs as a frame hook after
				// LateUpdate of each Frame; Unity instead keeps prefs in a platform store such as
				// the Windows registry and writes them on quit or on Save, not to a
				// PlayerPrefs.txt under persistentDataPath.
				PlayerLoop.s_FrameHooks.Add(SaveIfDirty);
			}
			string path = FilePath;
			if (path == null || !File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
				switch (parts[0])
				{
					case "i": s_Values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture); break;
					case "f": s_Values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture); break;
					case "s": s_Values[key] = Encoding.UTF8.GetString(Convert.FromBase64String(parts[2])); break;
				}
			}
		}

		static void SaveIfDirty()
		{
			if (s_Dirty)
				Save();
		}

		public static void Save()
		{
			string path = FilePath;
			if (path == null)
				return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in s_Values)
			{
				string key = Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Key));
				if (kv.Value is int)
					sb.Append("i\t").Append(key).Append('\t').Append(((int)kv.Value).ToString(CultureInfo.InvariantCulture));
				else if (kv.Value is float)
					sb.Append("f\t").Append(key).Append('\t').Append(((float)kv.Value).ToString("R", CultureInfo.InvariantCulture));
				else
					sb.Append("s\t").Append(key).Append('\t').Append(Convert.ToBase64String(Encoding.UTF8.GetBytes((string)kv.Value)));
				sb.Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, sb.ToString());
			s_Dirty = false;
		}

		static void Set(string key, object value)
		{
			s_Values[key] = value;
			s_Dirty = true;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static string GetString(string key) { return GetString(key, ""); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return s_Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (s_Values.Remove(key))
				s_Dirty = true;
		}
	}
}
