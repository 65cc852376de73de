// Stand-in for UnityEngine.SceneManagement: scenes are not written; loading one gives a blank placeholder root GameObject named as the scene, one frame later.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public partial struct Scene
	{
		internal string m_Name;
		internal int m_BuildIndex;
		internal GameObject m_Root;

		public string name { get { return m_Name; } }
		public bool isLoaded { get { return m_Name != null; } }

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in GameObject.AllLive())
				if (!go.m_Destroyed && go.transform.parent == null)
					roots.Add(go);
			return roots.ToArray();
		}

		public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name && a.m_BuildIndex == b.m_BuildIndex; }
		public static bool operator !=(Scene a, Scene b) { return !(a == b); }
		public override bool Equals(object other) { return other is Scene && this == (Scene)other; }
		public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
	}

	public partial class SceneManager
	{
		internal static int s_Loading;
		static Scene s_Active = new Scene { m_Name = "", m_BuildIndex = 0 };

		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;

		// A fresh start: no scene is loading or loaded.
		internal static void ResetAll()
		{
			s_Loading = 0;
			s_Active = new Scene { m_Name = "", m_BuildIndex = 0 };
		}

		// The active scene or an additive one that is loaded (its root is alive).
		public static Scene GetSceneByName(string name)
		{
			if (s_Active.m_Name == name)
				return s_Active;
			foreach (GameObject root in s_PlaceholderRoots)
				if (root != null && root.name == name)
					return new Scene { m_Name = name, m_Root = root };
			return new Scene();
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Load(sceneName, 0, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Load(sceneName, 0, mode);
		}

		[Obsolete("Use SceneManager.UnloadSceneAsync.")]
		public static bool UnloadScene(string sceneName)
		{
			Unload(sceneName);
			return true;
		}

		static void Unload(string sceneName)
		{
			foreach (GameObject go in GameObject.AllLive())
				if (!go.m_Destroyed && go.transform.parent == null && go.m_Placeholder && go.name == sceneName)
					go.DestroyNow();
			Debug.Log("Scene unloaded: " + sceneName);
			if (sceneUnloaded != null)
				sceneUnloaded(new Scene { m_Name = sceneName });
		}

		// The load happens at the start of the next frame, as in Unity.
		static AsyncOperation Load(string sceneName, int buildIndex, LoadSceneMode mode)
		{
			s_Loading++;
			AsyncOperation op = new AsyncOperation();
			op.m_OnComplete = () =>
			{
				s_Loading--;
				if (mode == LoadSceneMode.Single)
					PlayerLoop.DestroyAll(true);
				GameObject root = new GameObject(sceneName);
				root.m_Placeholder = true;
				root.MakeRectTransform();
				Scene scene = new Scene { m_Name = sceneName, m_BuildIndex = buildIndex, m_Root = root };
				// The engine's log line of a load: scenes are not written, so this one is a blank placeholder.
				Debug.Log("Scene loaded: " + sceneName + " (" + mode + ")");
				if (mode == LoadSceneMode.Single)
				{
					s_Active = scene;
					Application.s_LoadedLevelName = sceneName;
					Application.s_LoadedLevel = buildIndex;
					PlayerLoop.SendToAll("OnLevelWasLoaded", buildIndex);
				}
				if (sceneLoaded != null)
					sceneLoaded(scene, mode);
			};
			return op;
		}
	}
}
