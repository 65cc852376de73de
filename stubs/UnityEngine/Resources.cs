// Stand-in for UnityEngine.Resources and TextAsset: assets read from Application.dataPath + "/Resources"; text files come back as TextAsset, missing art/prefabs as blank placeholders named as asked, a missing TextAsset as null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		byte[] m_Bytes;
		string m_Text;

		public TextAsset()
			: this("")
		{
		}

		public TextAsset(string text)
		{
			m_Text = text ?? "";
			m_Bytes = Encoding.UTF8.GetBytes(m_Text);
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes;
		}

		public string text
		{
			get
			{
				if (m_Text == null)
				{
					using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
						m_Text = reader.ReadToEnd();
				}
				return m_Text;
			}
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public partial class Resources
	{
		static readonly HashSet<string> s_TextExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt", ".md" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		internal static string Root
		{
			get { return Path.Combine(Application.dataPath, "Resources"); }
		}

		internal static void ClearCache()
		{
			s_Cache.Clear();
		}

		// Unity's resource paths ignore case: each folder and the file name are matched without it (an exact match first).
		static string FindFile(string path)
		{
			string[] parts = path.Replace('\\', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return null;
			string dir = Root;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				dir = MatchEntry(Directory.Exists(dir) ? Directory.GetDirectories(dir) : null, parts[i], false);
				if (dir == null)
					return null;
			}
			if (!Directory.Exists(dir))
				return null;
			return MatchEntry(Directory.GetFiles(dir), parts[parts.Length - 1], true);
		}

		static string MatchEntry(string[] entries, string name, bool withoutExtension)
		{
			if (entries == null)
				return null;
			Array.Sort(entries, StringComparer.Ordinal);
			string best = null;
			int bestRank = int.MaxValue;
			foreach (string e in entries)
			{
				if (e.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
					continue;
				string n = withoutExtension ? Path.GetFileNameWithoutExtension(e) : Path.GetFileName(e);
				int rank;
				if (n == name)
					rank = 0;
				else if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase))
					rank = 2;
				else
					continue;
				if (withoutExtension && !s_TextExtensions.Contains(Path.GetExtension(e)))
					rank++;
				if (rank < bestRank)
				{
					best = e;
					bestRank = rank;
				}
			}
			return best;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
				return null;
			string key = systemTypeInstance.FullName + "|" + path;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && cached)
				return cached;
			Object result = LoadUncached(path, systemTypeInstance);
			if (result != null)
				s_Cache[key] = result;
			return result;
		}

		static Object LoadUncached(string path, Type type)
		{
			string file = FindFile(path);
			string name = Path.GetFileName(path);
			bool isText = file != null && s_TextExtensions.Contains(Path.GetExtension(file));
			if (isText && type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			if (typeof(TextAsset).IsAssignableFrom(type))
				return null;
			return Placeholder(name, type);
		}

		// A blank asset named as asked (art, prefabs and scenes are not part of the stand-in). A blank prefab carries
		// a BoxCollider of Unity's default size at its origin, as the game's entity visuals do for its picking.
		internal static Object Placeholder(string name, Type type)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = GameObject.MakeAsset(name);
				go.m_Placeholder = true;
				go.MakeRectTransform();
				go.AddComponent<BoxCollider>();
				if (typeof(Component).IsAssignableFrom(type))
					return go.GetComponent(type);
				return go;
			}
			if (type == typeof(Texture))
				type = typeof(Texture2D);
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
				return null;
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			asset.m_Placeholder = true;
			return asset;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
				result[i] = (T)all[i];
			return result;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			string dir = Path.Combine(Root, path ?? "");
			if (Directory.Exists(dir))
			{
				List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string f in files)
				{
					if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
						continue;
					string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
					string assetPath = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
					bool isText = s_TextExtensions.Contains(Path.GetExtension(f));
					if (isText != systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && systemTypeInstance != typeof(Object))
						continue;
					Object o = Load(assetPath, isText ? typeof(TextAsset) : systemTypeInstance);
					if (o != null && systemTypeInstance.IsInstanceOfType(o))
						list.Add(o);
				}
			}
			else
			{
				string file = FindFile(path ?? "");
				if (file != null)
				{
					Object o = Load(path, systemTypeInstance);
					if (o != null)
						list.Add(o);
				}
			}
			return list.ToArray();
		}

		// Every loaded object of the type: the scene's objects (inactive too) and the assets loaded so far.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.AllLive())
			{
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
						found.Add(c);
			}
			foreach (Object o in s_Cache.Values)
				if (o && type.IsInstanceOfType(o) && !found.Contains(o))
					found.Add(o);
			return found.ToArray();
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The asset is loaded at once here and the request is already complete, unlike Unity,
			// where a ResourceRequest finishes over later frames.
			ResourceRequest request = new ResourceRequest();
			request.m_Asset = Load(path, type);
			return request;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded and the load cache stays as it is, unlike Unity, which frees
			// assets that nothing references.
			return new AsyncOperation();
		}
	}
}
