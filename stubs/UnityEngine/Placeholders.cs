// Stand-in for Unity's loaded scenes and saved prefabs where they are not written: the objects of a blank scene, and the blank components of placeholders, which answer each lookup as the loaded one would for the code that asks (a base type as the caller casts it, several widgets as at least one, a lookup in the parents on the scene's root, a scene camera looking down onto the map, a blank toggle in the group above it and wired as the toggles the game found there, none of the game's components that a parent holds).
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
					if (!go.m_Destroyed && go.m_Placeholder && go.activeInHierarchy && go.name == path.Substring(0, slash)
						&& (!name.StartsWith("/") || go.m_Transform.m_Parent == null))
						return go.m_Transform.Find(path.Substring(slash + 1)).gameObject;
			}
			GameObject root = SceneManager.LatestPlaceholderRoot();
			return root == null ? null : root.m_Transform.Find(path).gameObject;
		}

		// A placeholder answers a lookup with a blank component, made once and kept. A lookup by a base type (an
		// abstract one, or Selectable) gets a blank of the type that the caller casts it to, else of the type the
		// engine's own blanks take for it (PlaceholderTypes).
		Component PlaceholderComponent(Type type)
		{
			if (!type.IsInterface && !typeof(Component).IsAssignableFrom(type))
				return null;
			// One of the game's own components that a parent holds belongs to that parent: a prefab's root carries
			// the overhead element's position syncer, its buttons carry none. A blank scene's root is no such parent
			// (the objects of a loaded screen carry their own clipping masks).
			if (type.Assembly != typeof(GameObject).Assembly)
				for (Transform t = m_Transform.m_Parent; t != null && !SceneManagement.SceneManager.IsPlaceholderRoot(t.m_GameObject); t = t.m_Parent)
					foreach (Component c in t.m_GameObject.m_Components)
						if (!c.m_Destroyed && type.IsInstanceOfType(c))
							return null;
			Type concrete = type;
			if (type.IsAbstract || type.IsInterface || type == typeof(UI.Selectable))
				concrete = PlaceholderTypes.CastByCaller(name, type) ?? PlaceholderTypes.Concrete(type);
			if (concrete == null || concrete.IsAbstract || concrete.ContainsGenericParameters)
				return null;
			return AddPlaceholderComponent(concrete);
		}

		// A lookup of several UI widgets (UnityEngine.UI) on a placeholder inside a scene or prefab that finds none
		// answers with one blank, made on it, or on a blank child not shown for a lookup in the children (a lookup on a root,
		// such as a screen wiring all of its widgets, finds what there is).
		void AtLeastOnePlaceholder<T>(List<T> found, bool searched, bool inChildren = false)
		{
			if (found.Count == 0 && searched && m_Placeholder && m_Transform.m_Parent != null && typeof(T).Namespace == "UnityEngine.UI")
			{
				// Looked up in the children, it is a blank child, not shown (the toggles of a group lie under the group's
				// object; the blank takes no part in the group, whose shown toggles are the ones the player clicks). A
				// toggle is numbered as the game names a group's toggles and reads their number back ("btnCAT_0").
				GameObject holder = inChildren ? m_Transform.Find(typeof(T) == typeof(UI.Toggle) ? "Toggle_0" : typeof(T).Name).gameObject : this;
				if (inChildren)
					holder.SetActive(false);
				Component blank = holder.PlaceholderComponent(typeof(T));
				if (blank != null)
					found.Add((T)(object)blank);
			}
		}

		// A lookup in the parents of a placeholder in a blank scene that finds nothing answers with a blank on the
		// scene's root (a blank screen's Canvas, say); a blank prefab's instance has none in its parents.
		Component PlaceholderInParent(Type type)
		{
			Transform root = m_Transform.root;
			if (!m_Placeholder || !SceneManager.IsPlaceholderRoot(root.m_GameObject))
				return null;
			return root.m_GameObject.PlaceholderComponent(type);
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

		// A link to a component that the blank scene's root carries (its screen) is that one, as the objects of a
		// loaded scene link their own screen.
		Component SceneRootComponent(Type type)
		{
			GameObject root = m_Transform.root.m_GameObject;
			if (root != this && SceneManager.IsPlaceholderRoot(root))
				foreach (Component c in root.m_Components)
					if (type.IsInstanceOfType(c))
						return c;
			return null;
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
						f.SetValue(c, SceneRootComponent(ft) ?? m_Transform.Find(f.Name).gameObject.GetComponent(ft));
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

	// Concrete component types for a base type that a placeholder is asked for.
	internal static class PlaceholderTypes
	{
		// The type that the code asking for the named object casts the lookup to: the first method up the call stack
		// outside the engine whose code loads the object's name and, a few instructions on, casts (isinst, castclass)
		// to a component type derived from the one asked for, e.g. FindElement("TB_Info") as Text.
		internal static Type CastByCaller(string name, Type asked)
		{
			foreach (System.Diagnostics.StackFrame frame in new System.Diagnostics.StackTrace().GetFrames())
			{
				MethodBase m = frame.GetMethod();
				MethodBody body = m == null || m.Module.Assembly == typeof(Object).Assembly ? null : Resolve(() => m.GetMethodBody());
				if (body == null)
					continue;
				byte[] il = body.GetILAsByteArray();
				for (int i = 0; i + 5 <= il.Length; i++)
				{
					if (il[i] != 0x72 || Resolve(() => m.Module.ResolveString(BitConverter.ToInt32(il, i + 1))) != name)
						continue;
					for (int j = i + 5; j + 5 <= il.Length && j < i + 32; j++)
					{
						if (il[j] != 0x75 && il[j] != 0x74)
							continue;
						Type t = Resolve(() => m.Module.ResolveType(BitConverter.ToInt32(il, j + 1), m.DeclaringType == null ? null : m.DeclaringType.GetGenericArguments(), m.IsGenericMethod ? m.GetGenericArguments() : null));
						if (t != null && t != asked && asked.IsAssignableFrom(t) && !t.IsAbstract)
							return t;
					}
				}
			}
			return null;
		}

		static T Resolve<T>(Func<T> resolve) where T : class
		{
			try
			{
				return resolve();
			}
			catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
			{
				return null;
			}
		}

		static readonly Dictionary<Type, Type> s_Found = new Dictionary<Type, Type>();

		internal static Type Concrete(Type abstractType)
		{
			if (abstractType == typeof(UI.Graphic) || abstractType == typeof(UI.MaskableGraphic) || abstractType == typeof(EventSystems.UIBehaviour))
				return typeof(UI.Image);
			if (abstractType == typeof(UI.Selectable))
				return typeof(UI.Button);
			if (abstractType == typeof(Renderer))
				return typeof(MeshRenderer);
			if (abstractType == typeof(Collider))
				return typeof(BoxCollider);
			Type found;
			if (s_Found.TryGetValue(abstractType, out found))
				return found;
			// the game's own type: the one concrete component that implements or derives from it, if there is exactly one
			List<Type> candidates = new List<Type>();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
					if (t != null && !t.IsAbstract && !t.ContainsGenericParameters && typeof(Component).IsAssignableFrom(t) && abstractType.IsAssignableFrom(t))
						candidates.Add(t);
			}
			found = candidates.Count == 1 ? candidates[0] : null;
			s_Found[abstractType] = found;
			return found;
		}
	}
}

namespace UnityEngine.UI
{
	public partial class Toggle
	{
		// A blank Toggle (of a placeholder) that is enabled under the object of a ToggleGroup is in that group;
		// one made on the root of a blank screen is in the screen's one ToggleGroup, if it has one (where the
		// screen's file would have put it: CStreetBuilder's "Street" in "TileSelector", which may be switched off).
		void JoinGroupOfBlank()
		{
			if (m_Group != null || !gameObject.m_Placeholder || transform.parent == null)
				return;
			foreach (Component c in transform.parent.gameObject.m_Components)
				if (c is ToggleGroup && !c.m_Destroyed)
					m_Group = (ToggleGroup)c;
			if (m_Group == null && SceneManagement.SceneManager.IsPlaceholderRoot(transform.parent.gameObject))
			{
				ToggleGroup[] groups = transform.parent.GetComponentsInChildren<ToggleGroup>();
				if (groups.Length == 1)
				{
					// That selector lets its tool be switched off (with none on, CStreetBuilder removes streets).
					m_Group = groups[0];
					m_Group.allowSwitchOff = true;
				}
			}
			// The game wires the toggles it finds in a group alike: a blank one that joins later has the same handlers
			// (not those bound to one toggle, such as a screen's report of which toggle it was).
			if (m_Group != null)
				foreach (Transform t in m_Group.transform.m_Children)
					foreach (Component c in t.m_GameObject.m_Components)
						if (c is Toggle && c != this && !c.m_Destroyed)
							foreach (Delegate d in ((Toggle)c).onValueChanged.m_Listeners)
								if (!onValueChanged.m_Listeners.Contains(d) && !BoundTo(d, c))
									onValueChanged.m_Listeners.Add(d);
		}

		static bool BoundTo(Delegate d, Component c)
		{
			if (d.Target == null || ReferenceEquals(d.Target, c))
				return d.Target != null;
			foreach (FieldInfo f in d.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (ReferenceEquals(f.GetValue(d.Target), c))
					return true;
			return false;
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

		internal static bool IsPlaceholderRoot(GameObject go)
		{
			return s_PlaceholderRoots.Exists(root => ReferenceEquals(root, go));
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
