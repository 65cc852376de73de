// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: parts attached to a GameObject; Behaviour adds the enabled flag and the Awake/OnEnable/OnDisable/OnDestroy calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject != null ? m_GameObject.m_Transform : null; }
		}

		public override string name
		{
			get { return m_GameObject != null ? m_GameObject.name : base.name; }
			set
			{
				if (m_GameObject != null)
					m_GameObject.name = value;
				else
					base.name = value;
			}
		}

		public bool CompareTag(string tag)
		{
			return m_GameObject.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_GameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed)
				return;
			if (this is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}

			Behaviour b = this as Behaviour;
			if (b != null)
				b.RunOnDestroy();
			m_Destroyed = true;
			if (m_GameObject != null)
				RemoveByReference(m_GameObject.m_Components, this);
		}
	}

	public partial class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_Awoken;
		internal bool m_OnEnableCalled;
		internal bool m_Started;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (m_Destroyed || m_GameObject == null || !m_Awoken || !m_GameObject.activeInHierarchy)
					return;
				if (value && !m_OnEnableCalled)
				{
					m_OnEnableCalled = true;
					Messages.Send(this, "OnEnable");
				}
				else if (!value && m_OnEnableCalled)
				{
					m_OnEnableCalled = false;
					Messages.Send(this, "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; }
		}

		internal void OnBecameActive()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				Messages.Send(this, "Awake");
				if (m_Destroyed || !m_GameObject.activeInHierarchy)
					return;
			}
			if (m_Enabled && !m_OnEnableCalled)
			{
				m_OnEnableCalled = true;
				Messages.Send(this, "OnEnable");
			}
		}

		internal void OnBecameInactive()
		{
			if (m_OnEnableCalled)
			{
				m_OnEnableCalled = false;
				Messages.Send(this, "OnDisable");
			}

			MonoBehaviour mb = this as MonoBehaviour;
			if (mb != null)
				PlayerLoop.StopCoroutines(mb, null);
		}

		internal void RunOnDestroy()
		{
			if (m_Destroyed)
				return;
			if (m_OnEnableCalled)
			{
				m_OnEnableCalled = false;
				Messages.Send(this, "OnDisable");
			}
			if (m_Awoken)
				Messages.Send(this, "OnDestroy");
			m_Destroyed = true;
			PlayerLoop.Unregister(this);
		}
	}
}
