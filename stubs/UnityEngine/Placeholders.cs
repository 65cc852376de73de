// Stand-in for Unity's loaded scenes and saved prefabs where they are not written: the objects of a blank scene, and the blank components of placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed partial class GameObject
	{
		// A scene that is not written loads as a blank root named as the scene; an object that the game looks up
		// by name (or path) in it and that no live object answers is a blank placeholder made when first looked up,
		// and kept: under the live placeholder object that the path starts with, else in the latest such scene.
		// Null while no such scene is loaded.
		static GameObject FindInPlaceholderScene(string name)
		{
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			if (slash > 0)
			{
				foreach (GameObject go in s_All)
					if (!go.m_Destroyed && go.m_Placeholder && go.activeInHierarchy && go.name == path.Substring(0, slash))
						return go.m_Transform.Find(path.Substring(slash + 1)).gameObject;
			}
			GameObject root = SceneManager.LatestPlaceholderRoot();
			return root == null ? null : root.m_Transform.Find(path).gameObject;
		}

		static readonly HashSet<Type> s_Blanking = new HashSet<Type>();

		// The blank component of a placeholder (a prefab or scene object that is not written) has, before its Awake,
		// what a saved blank has: serialized strings empty, serialized arrays and lists empty, its art (textures,
		// sprites, materials, audio clips, meshes) blank assets, and its links to objects of its prefab or scene
		// blank placeholder children named as the field (a link to a type being blanked already stays empty).
		// A blank of one of the game's own classes is made as the class that its only line of subclasses leads to
		// (a prefab that holds the class is taken to hold the one class derived from it), so that a lookup of the
		// base class and a cast to that subclass both hold.
		Component AddPlaceholderComponent(Type type)
		{
			for (Type sub = SoleSubclass(type); sub != null; sub = SoleSubclass(sub))
				type = sub;
			if (m_Destroyed || !s_Blanking.Add(type))
				return null;
			try
			{
				return AddBlankComponent(type);
			}
			finally
			{
				s_Blanking.Remove(type);
			}
		}

		static readonly Dictionary<Type, Type> s_SoleSubclass = new Dictionary<Type, Type>();

		static Type SoleSubclass(Type type)
		{
			Type found;
			if (type.Assembly == typeof(GameObject).Assembly)
				return null;
			if (s_SoleSubclass.TryGetValue(type, out found))
				return found;
			List<Type> direct = new List<Type>();
			Type[] types;
			try
			{
				types = type.Assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types;
			}
			foreach (Type t in types)
				if (t != null && t.BaseType == type && !t.IsAbstract && !t.ContainsGenericParameters)
					direct.Add(t);
			found = direct.Count == 1 ? direct[0] : null;
			s_SoleSubclass[type] = found;
			return found;
		}

		Component AddBlankComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null)
						GetComponent(t);
			Component c = (Component)Activator.CreateInstance(type, true);
			for (Type t = type; t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(c) != null)
						continue;
					Type ft = f.FieldType;
					if (ft == typeof(string))
						f.SetValue(c, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1)
						f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft == typeof(Texture) || ft == typeof(Texture2D) || ft == typeof(Sprite) || ft == typeof(Material) || ft == typeof(AudioClip) || ft == typeof(Mesh))
						f.SetValue(c, Resources.Placeholder(f.Name, ft));
					else if (ft == typeof(GameObject))
						f.SetValue(c, m_Transform.Find(f.Name).gameObject);
					else if (typeof(Component).IsAssignableFrom(ft) && !s_Blanking.Contains(ft))
						f.SetValue(c, m_Transform.Find(f.Name).gameObject.GetComponent(ft));
				}
			}
			Attach(c);
			// A blank camera of a scene object looks down onto the world's x/z plane, where the game lays its map,
			// and scrolls as the game's cameras do, in its local x/y: it hangs in its place under a pivot turned
			// 90 degrees about x.
			if (c is Camera && m_Transform.m_Parent != null)
			{
				GameObject pivot = new GameObject(name + " pivot");
				pivot.layer = layer;
				pivot.m_Transform.SetParent(m_Transform.m_Parent, false);
				pivot.m_Transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
				m_Transform.SetParent(pivot.m_Transform, false);
			}
			return c;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public partial class SceneManager
	{
		static readonly List<GameObject> s_PlaceholderRoots = new List<GameObject>();

		static SceneManager()
		{
			sceneLoaded += (scene, mode) => s_PlaceholderRoots.Add(scene.m_Root);
		}

		internal static GameObject LatestPlaceholderRoot()
		{
			for (int i = s_PlaceholderRoots.Count - 1; i >= 0; i--)
			{
				GameObject root = s_PlaceholderRoots[i];
				if (root == null || root.m_Destroyed)
					s_PlaceholderRoots.RemoveAt(i);
				else if (root.activeInHierarchy)
					return root;
			}
			return null;
		}
	}
}
