// Stand-in for UnityEngine.GameObject: a named object with a tag, a layer, an active flag, a transform and components; no rendering.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		static readonly List<GameObject> s_All = new List<GameObject>();

		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		internal bool m_IsAsset;
		string m_Tag = "Untagged";

		/// <summary>
		/// This stores any int. Unity accepts only layers 0 to 31 and reports an error for any
		/// other value.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool withoutTransform)
		{
			this.name = name;
			s_All.Add(this);
			if (!withoutTransform)
			{
				m_Transform = new Transform();
				m_Transform.m_GameObject = this;
				m_Components.Add(m_Transform);
			}
		}

		// A loaded asset (prefab): kept out of the scene; it is never active and runs no script.
		internal static GameObject MakeAsset(string name)
		{
			GameObject go = new GameObject(name);
			go.m_IsAsset = true;
			Unlist(go);
			return go;
		}

		internal static List<GameObject> AllLive()
		{
			return new List<GameObject>(s_All);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is stored as a tag here. Unity accepts only tags that are defined in the
			// project's tag settings.
			set { m_Tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		// ---- activation ----

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed)
					return false;
				GameObject top = this;
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					top = t.m_GameObject;
					if (!top.m_ActiveSelf)
						return false;
				}
				return !top.m_IsAsset;
			}
		}

		[Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was != now)
				PropagateActivation(now);
		}

		[Obsolete("gameObject.SetActiveRecursively() is obsolete. Use GameObject.SetActive(), which is now inherited by children.")]
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		// Runs Awake/OnEnable (or OnDisable) down the part of the hierarchy whose activeInHierarchy just changed.
		internal void PropagateActivation(bool nowActive)
		{
			if (m_Destroyed)
				return;
			foreach (Component c in m_Components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null || b.m_Destroyed)
					continue;
				if (nowActive)
					b.OnBecameActive();
				else
					b.OnBecameInactive();
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf)
					child.m_GameObject.PropagateActivation(nowActive);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed)
				return null;
			if (componentType == typeof(Transform))
				return m_Transform;
			if (componentType == typeof(RectTransform))
				return MakeRectTransform();
			if (componentType.IsAbstract || componentType.IsInterface || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType.Name);
				return null;
			}
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
			{
				Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null)
						AddComponent(t);
			}

			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			Behaviour b = c as Behaviour;
			if (b != null)
			{
				PlayerLoop.Register(b);
				if (activeInHierarchy)
					b.OnBecameActive();
			}
		}

		internal RectTransform MakeRectTransform()
		{
			RectTransform rt = m_Transform as RectTransform;
			if (rt != null)
				return rt;
			Transform old = m_Transform;
			rt = new RectTransform();
			rt.m_GameObject = this;
			if (old != null)
			{
				rt.TakeOver(old);
				int idx = m_Components.IndexOf(old);
				m_Components[idx] = rt;
				old.m_Destroyed = true;
			}
			else
				m_Components.Insert(0, rt);
			m_Transform = rt;
			return rt;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			if (m_Placeholder)
				return PlaceholderComponent(type);
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T)
					list.Add((T)(object)c);
			AtLeastOnePlaceholder(list, true);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		// The object itself is always searched, its children only while active unless includeInactive.
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component found = FindInChildren(type, includeInactive);
			if (found == null && m_Placeholder)
				found = PlaceholderComponent(type);
			return found;
		}

		Component FindInChildren(Type type, bool includeInactive)
		{
			// The object's own components are matched even when it is inactive and includeInactive
			// is false. Unity skips the object itself in that case as well.
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			foreach (Transform child in m_Transform.m_Children)
			{
				if (!includeInactive && !child.m_GameObject.activeInHierarchy)
					continue;
				Component c = child.m_GameObject.FindInChildren(type, includeInactive);
				if (c != null)
					return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(typeof(T), includeInactive, list);
			AtLeastOnePlaceholder(list, includeInactive || activeInHierarchy, true);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			CollectInChildren(typeof(T), includeInactive, results);
			AtLeastOnePlaceholder(results, includeInactive || activeInHierarchy, true);
		}

		void CollectInChildren<T>(Type type, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					list.Add((T)(object)c);
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.CollectInChildren(type, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			return GetComponentInParent(type, false);
		}

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
						return c;
			}
			return PlaceholderInParent(type);
		}

		// ---- static lookups ----

		// The live object of that name or path first (clones made by Instantiate too), and only then a placeholder.
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			string trimmed = name.TrimStart('/');
			string[] parts = trimmed.Split('/');
			bool rootOnly = name.StartsWith("/");
			foreach (GameObject go in s_All)
			{
				if (go.m_Destroyed || go.name != parts[0] || !go.activeInHierarchy)
					continue;
				if (rootOnly && go.m_Transform.m_Parent != null)
					continue;
				Transform t = go.m_Transform.FindExisting(parts, 1, true);
				if (t != null)
					return t.gameObject;
			}
			return FindInPlaceholderScene(name);
		}

		// ---- destruction ----

		internal override void DestroyNow()
		{
			if (m_Destroyed)
				return;
			bool wasActive = activeInHierarchy;
			if (wasActive)
				PropagateActivation(false);
			DestroyTree();
			if (m_Transform != null && m_Transform.m_Parent != null)
				RemoveByReference(m_Transform.m_Parent.m_Children, m_Transform);
		}

		void DestroyTree()
		{
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.DestroyTree();
			foreach (Component c in m_Components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null)
					b.RunOnDestroy();
				c.m_Destroyed = true;
			}
			m_Destroyed = true;
			Unlist(this);
		}

		// By reference: the list's own Remove would ask the overridden equality of every live object.
		static void Unlist(GameObject go)
		{
			int i = s_All.FindLastIndex(g => ReferenceEquals(g, go));
			if (i >= 0)
				s_All.RemoveAt(i);
		}
	}
}
