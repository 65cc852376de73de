// Stand-in for Unity's Instantiate copying: clones a GameObject hierarchy with its components; references to objects inside the copy point at the copies.
using System;
#pragma warning disable SYSLIB0050
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		internal static Dictionary<Object, Object> LastMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);

		// The copy is a new root at the original's place in the world; it wakes (Awake, OnEnable) when it is active.
		internal static GameObject CloneHierarchy(GameObject source)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObjects(source, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map);

			Transform src = source.transform;
			Transform dst = root.transform;
			dst.position = src.position;
			dst.rotation = src.rotation;
			dst.localScale = src.lossyScale;
			LastMap = map;
			if (root.activeInHierarchy)
				root.PropagateActivation(true);
			return root;
		}

		static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.name, true);
			go.tag = source.tag;
			go.layer = source.layer;
			go.isStatic = source.isStatic;
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.m_Placeholder = source.m_Placeholder;
			map[source] = go;
			foreach (Component c in source.m_Components)
			{
				if (c.m_Destroyed)
					continue;
				Component copy;
				Transform t = c as Transform;
				if (t != null)
				{
					Transform nt = t is RectTransform ? new RectTransform() : new Transform();
					nt.m_LocalPosition = t.m_LocalPosition;
					nt.m_LocalRotation = t.m_LocalRotation;
					nt.m_LocalScale = t.m_LocalScale;
					RectTransform rt = t as RectTransform;
					if (rt != null)
					{
						RectTransform nrt = (RectTransform)nt;
						nrt.m_AnchorMin = rt.m_AnchorMin;
						nrt.m_AnchorMax = rt.m_AnchorMax;
						nrt.m_AnchoredPosition = rt.m_AnchoredPosition;
						nrt.m_SizeDelta = rt.m_SizeDelta;
						nrt.m_Pivot = rt.m_Pivot;
					}
					go.m_Transform = nt;
					copy = nt;
				}
				else if (c.GetType().Assembly == s_Engine)
					copy = (Component)c.ShallowCopy();
				else
					copy = NewInstance(c);
				copy.m_GameObject = go;
				copy.m_Destroyed = false;
				Behaviour b = copy as Behaviour;
				if (b != null)
				{
					b.m_Enabled = ((Behaviour)c).m_Enabled;
					b.m_Awoken = false;
					b.m_OnEnableCalled = false;
					b.m_Started = false;
					PlayerLoop.Register(b);
				}
				go.m_Components.Add(copy);
				map[c] = copy;
				if (t == null)
					pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.transform.m_Children)
			{
				// A destroyed object is gone and is not copied.
				if (child.m_GameObject.m_Destroyed)
					continue;
				GameObject cc = CloneObjects(child.m_GameObject, map, pairs);
				cc.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(cc.m_Transform);
			}
			return go;
		}

		// A script is made afresh by its constructor (fields not serialized keep their initial values); a constructor that fails gets a plain copy.
		static Component NewInstance(Component original)
		{
			try
			{
				return (Component)Activator.CreateInstance(original.GetType(), true);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return (Component)original.ShallowCopy();
			}
		}

		// Engine parts are copied whole (references remapped); the game's scripts get what Unity serializes: public or [SerializeField] fields.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			bool engineCopy = src.GetType().Assembly == s_Engine;
			ISerializationCallbackReceiver receiver = src as ISerializationCallbackReceiver;
			if (receiver != null)
			{
				try
				{
					receiver.OnBeforeSerialize();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engineField = t.Assembly == s_Engine;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsLiteral)
						continue;
					if (engineField)
					{
						object v = f.GetValue(src);
						// A UnityEvent comes out as a new empty event in this stub, so the copy
						// loses the persistent listeners set in the Inspector; Unity's Instantiate
						// carries those over.
						if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
							v = v == null ? null : Activator.CreateInstance(v.GetType(), true);
						else
							v = Remap(v, map);
						if (!f.IsInitOnly || !engineCopy)
							f.SetValue(dst, v);
						continue;
					}
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
						continue;
					if (!IsSerializable(f.FieldType))
						continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
				}
			}
			dst.AfterClone(src);
			receiver = dst as ISerializationCallbackReceiver;
			if (receiver != null)
			{
				try
				{
					receiver.OnAfterDeserialize();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped))
					return mapped;
				return v;
			}

			IList list = v as IList;
			if (list != null && (v is Array || (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))))
			{
				Type elem = v is Array ? v.GetType().GetElementType() : v.GetType().GetGenericArguments()[0];
				if (!typeof(Object).IsAssignableFrom(elem))
				{
					if (v is Array)
						return ((Array)v).Clone();
					return Activator.CreateInstance(v.GetType(), v);
				}

				IList copy = v is Array ? (IList)Array.CreateInstance(elem, list.Count) : (IList)Activator.CreateInstance(v.GetType());
				for (int i = 0; i < list.Count; i++)
				{
					object e = Remap(list[i], map);
					if (v is Array)
						copy[i] = e;
					else
						copy.Add(e);
				}
				return copy;
			}
			return v;
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return true;
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer)
				return false;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()) && !t.GetElementType().IsArray;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(t.GetGenericArguments()[0]);
			if (t.Assembly == typeof(object).Assembly)
				return false;
			if (t.Assembly == s_Engine)
				return t.IsValueType || t.IsSerializable;
			return t.IsSerializable && !t.IsAbstract;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a serializable class of the game stays null in this stub; Unity
			// serializes no null for such a class, so its copy gets a new default instance.
			if (v == null)
				return null;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Object)
				return Remap(v, map);
			// As with engine fields, an event held by a script comes out empty here, while Unity
			// keeps its persistent listeners.
			if (v is Events.UnityEventBase)
				return Activator.CreateInstance(t, true);
			// Values nested more than seven levels below a field come out null in this stub;
			// Unity's serializer cuts off at a depth of ten.
			if (depth > 7)
				return null;
			if (v is Array)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)v;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in list)
					copy.Add(CopyValue(e, map, depth + 1));
				return copy;
			}
			// An instance of an engine class is shared by the original and the copy in this stub;
			// Unity's Instantiate gives the copy its own deserialized instance.
			if (t.IsValueType || t.Assembly == s_Engine)
				return v;
			object obj;
			try
			{
				obj = Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return v;
			}
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(Fields))
				{
					if (f.IsLiteral || f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !IsSerializable(f.FieldType))
						continue;
					f.SetValue(obj, CopyValue(f.GetValue(v), map, depth + 1));
				}
			}
			return obj;
		}
	}

	public partial class Component
	{
		// Engine parts that hold objects of their own (lists, events) make them fresh here after a clone.
		internal virtual void AfterClone(Component original)
		{
		}
	}
}
