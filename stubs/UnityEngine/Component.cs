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

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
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

		public Component GetComponent(string type)
		{
			return m_GameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public void GetComponents<T>(List<T> results)
		{
			m_GameObject.GetComponents<T>(results);
		}

		public Component[] GetComponents(Type type)
		{
			return m_GameObject.GetComponents(type);
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentInChildren<T>(includeInactive);
		}

		public Component GetComponentInChildren(Type t)
		{
			return m_GameObject.GetComponentInChildren(t);
		}

		public Component GetComponentInChildren(Type t, bool includeInactive)
		{
			return m_GameObject.GetComponentInChildren(t, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			m_GameObject.GetComponentsInChildren<T>(results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			m_GameObject.GetComponentsInChildren<T>(includeInactive, results);
		}

		public Component[] GetComponentsInChildren(Type t)
		{
			return m_GameObject.GetComponentsInChildren(t);
		}

		public Component[] GetComponentsInChildren(Type t, bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren(t, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}

		public Component GetComponentInParent(Type t)
		{
			return m_GameObject.GetComponentInParent(t);
		}

		public T[] GetComponentsInParent<T>()
		{
			return m_GameObject.GetComponentsInParent<T>();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInParent<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			m_GameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_GameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName)
		{
			m_GameObject.SendMessageUpwards(methodName);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessageUpwards(methodName, value, options);
		}

		public void BroadcastMessage(string methodName)
		{
			m_GameObject.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			m_GameObject.BroadcastMessage(methodName, parameter);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.BroadcastMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			m_GameObject.BroadcastMessage(methodName, parameter, options);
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
				m_GameObject.m_Components.Remove(this);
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
