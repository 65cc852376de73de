// Stand-in for UnityEngine.Transform: the hierarchy (parent, children, Find by name or path) and local/world position, rotation and scale (real math).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		public bool hasChanged { get; set; }

		internal virtual Vector3 GetLocalPosition()
		{
			return m_LocalPosition;
		}

		internal virtual void SetLocalPosition(Vector3 value)
		{
			m_LocalPosition = value;
		}

		public Vector3 localPosition
		{
			get { return GetLocalPosition(); }
			set
			{
				SetLocalPosition(value);
				hasChanged = true;
			}
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set
			{
				m_LocalRotation = value;
				hasChanged = true;
			}
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set
			{
				m_LocalScale = value;
				hasChanged = true;
			}
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(GetLocalPosition(), m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? GetLocalPosition() : m_Parent.localToWorldMatrix.MultiplyPoint3x4(GetLocalPosition()); }
			set { localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Scales are multiplied per axis and rotation is ignored, so under a rotated,
			// non-uniformly scaled parent this can differ from Unity, which derives lossyScale
			// from the world matrix.
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null)
					t = t.m_Parent;
				return t;
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		[Obsolete("use Transform.childCount instead.")]
		public int GetChildCount()
		{
			return m_Children.Count;
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
				throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public int GetSiblingIndex()
		{
			// A root always gives 0 here, while Unity gives a root's index among the scene's root
			// objects.
			return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == (object)m_Parent)
				return;
			for (Transform t = p; t != null; t = t.m_Parent)
			{
				if (t == (object)this)
				{
					Debug.LogError("Cannot set the parent of " + name + " to itself or a child.");
					return;
				}
			}

			GameObject go = m_GameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			if (m_Parent != null)
				RemoveByReference(m_Parent.m_Children, this);
			m_Parent = p;
			if (p != null)
				p.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				if (p != null)
				{
					Vector3 ps = p.lossyScale;
					m_LocalScale = new Vector3(ps.x != 0f ? worldScale.x / ps.x : 0f, ps.y != 0f ? worldScale.y / ps.y : 0f, ps.z != 0f ? worldScale.z / ps.z : 0f);
				}
				else
					m_LocalScale = worldScale;
			}
			hasChanged = true;
			bool nowActive = go.activeInHierarchy;
			if (wasActive != nowActive)
				go.PropagateActivation(nowActive);
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (t == (object)p)
					return true;
			return false;
		}

		// Finds a child by name or by path "a/b" (inactive children too). A placeholder makes the missing child once and keeps it (with a RectTransform, so that UI parts added later keep the same transform).
		public Transform Find(string n)
		{
			Transform found = FindExisting(n);
			if (found == null && m_Placeholder_GameObject)
				found = MakePlaceholderPath(n);
			return found;
		}

		bool m_Placeholder_GameObject
		{
			get { return m_GameObject != null && m_GameObject.m_Placeholder; }
		}

		internal Transform FindExisting(string path)
		{
			return path == null ? null : FindExisting(path.Split('/'), 0, false);
		}

		// The path's parts from the index on; where siblings share a name, each is tried in turn (with activeOnly
		// only those active in the hierarchy), so that a live object further on is found.
		internal Transform FindExisting(string[] parts, int index, bool activeOnly)
		{
			if (m_Destroyed || (activeOnly && !m_GameObject.activeInHierarchy))
				return null;
			while (index < parts.Length && parts[index].Length == 0)
				index++;
			if (index == parts.Length)
				return this;
			if (parts[index] == "..")
				return m_Parent == null ? null : m_Parent.FindExisting(parts, index + 1, activeOnly);
			foreach (Transform child in m_Children)
			{
				if (child.m_GameObject.name != parts[index])
					continue;
				Transform found = child.FindExisting(parts, index + 1, activeOnly);
				if (found != null)
					return found;
			}
			return null;
		}

		Transform MakePlaceholderPath(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = current.FindExisting(part);
				if (next == null)
				{
					GameObject child = new GameObject(part);
					child.m_Placeholder = true;
					child.layer = current.m_GameObject.layer;
					child.MakeRectTransform();
					child.transform.SetParent(current, false);
					next = child.transform;
				}
				current = next;
			}
			return current;
		}

		// ---- space conversions ----

		public Vector3 TransformPoint(Vector3 p)
		{
			return localToWorldMatrix.MultiplyPoint3x4(p);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			return worldToLocalMatrix.MultiplyPoint3x4(p);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 TransformVector(Vector3 vector)
		{
			return localToWorldMatrix.MultiplyVector(vector);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(m_Children).GetEnumerator();
		}

		// Takes the place of another transform of the same object (Transform turned RectTransform).
		internal virtual void TakeOver(Transform old)
		{
			m_Parent = old.m_Parent;
			if (m_Parent != null)
			{
				int idx = m_Parent.m_Children.IndexOf(old);
				m_Parent.m_Children[idx] = this;
			}
			foreach (Transform child in old.m_Children)
			{
				child.m_Parent = this;
				m_Children.Add(child);
			}
			old.m_Children.Clear();
			m_LocalRotation = old.m_LocalRotation;
			m_LocalScale = old.m_LocalScale;
			SetLocalPosition(old.m_LocalPosition);
		}
	}
}
