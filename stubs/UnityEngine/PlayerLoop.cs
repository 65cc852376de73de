// Stand-in for Unity's player loop: keeps the live behaviours, coroutines and deferred Destroy calls and runs them frame by frame (driven by StandIn.Frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Finds and calls Unity's message methods (Awake, Start, Update, ... and SendMessage targets) by name, public or not, as Unity does.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> s_NoArg = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo m;
			if (s_NoArg.TryGetValue((type, name), out m))
				return m;
			m = null;
			for (Type t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
			{
				foreach (MethodInfo candidate in t.GetMethods(Flags))
				{
					if (candidate.Name == name && candidate.GetParameters().Length == 0 && !candidate.IsGenericMethodDefinition)
					{
						m = candidate;
						break;
					}
				}
			}
			s_NoArg[(type, name)] = m;
			return m;
		}

		internal static MethodInfo FindForMessage(Type type, string name, object value)
		{
			MethodInfo zero = null;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo candidate in t.GetMethods(Flags))
				{
					if (candidate.Name != name || candidate.IsGenericMethodDefinition)
						continue;
					ParameterInfo[] ps = candidate.GetParameters();
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value)))
						return candidate;
					if (ps.Length == 0 && zero == null)
						zero = candidate;
				}
			}
			return zero;
		}

		// Calls a message; an exception is logged and swallowed, as Unity does.
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static bool Send(Behaviour target, string name)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
				return false;
			object result = Call(target, m, null);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !target.m_Destroyed && target is MonoBehaviour)
				PlayerLoop.StartCoroutine((MonoBehaviour)target, routine, null);
			return true;
		}
	}

	internal static class PlayerLoop
	{
		struct DestroyEntry
		{
			public Object Target;
			public float Due;
		}

		static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static List<Coroutine> s_Coroutines = new List<Coroutine>();
		static List<DestroyEntry> s_Destroys = new List<DestroyEntry>();
		static List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();
		internal static List<Action> s_FrameHooks = new List<Action>();

		internal static void Register(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null)
				s_Behaviours.Add(mb);
		}

		internal static void Unregister(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null)
				return;
			StopCoroutines(mb, null);
		}

		internal static void ScheduleDestroy(Object target, float t)
		{
			s_Destroys.Add(new DestroyEntry { Target = target, Due = Time.time + t });
		}

		internal static void AddPending(AsyncOperation op)
		{
			s_PendingOps.Add(op);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			c.m_MethodName = methodName;
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == (object)owner && (methodName == null || c.m_MethodName == methodName))
					c.m_Stopped = true;
		}

		// Runs the coroutine until it yields something to wait for (or ends).
		static void Step(Coroutine c)
		{
			while (!c.m_Stopped && !c.m_Done)
			{
				if (c.m_Stack.Count == 0)
				{
					c.m_Done = true;
					break;
				}

				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.m_Done = true;
					break;
				}
				if (!more)
				{
					c.m_Stack.Pop();
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					c.m_Stack.Push(nested);
					continue;
				}
				c.m_Wait = current;
				c.m_WaitFrame = Time.frameCount;
				WaitForSeconds wfs = current as WaitForSeconds;
				if (wfs != null)
					c.m_ResumeTime = Time.time + wfs.m_Seconds;
				break;
			}
			if (c.m_Done || c.m_Stopped)
				c.m_Done = true;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (w == null)
				return Time.frameCount > c.m_WaitFrame;
			WaitForSeconds wfs = w as WaitForSeconds;
			if (wfs != null)
				return Time.frameCount > c.m_WaitFrame && Time.time >= c.m_ResumeTime;
			Coroutine other = w as Coroutine;
			if (other != null)
				return other.m_Done;
			AsyncOperation op = w as AsyncOperation;
			if (op != null)
				return op.isDone;
			return Time.frameCount > c.m_WaitFrame;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done || c.m_Stopped)
					continue;
				if (c.m_Owner == null || !c.m_Owner.m_GameObject.activeInHierarchy)
				{
					c.m_Stopped = true;
					continue;
				}
				if (Ready(c, endOfFrame))
					Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done || c.m_Stopped);
		}

		// ---- the frame ----

		static void CallOnAll(string message, bool start)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (b.m_Destroyed || !b.m_Enabled || !b.m_Awoken || !b.m_GameObject.activeInHierarchy)
					continue;
				if (start)
				{
					if (b.m_Started)
						continue;
					b.m_Started = true;
					Messages.Send(b, "Start");
				}
				else if (b.m_Started)
					Messages.Send(b, message);
			}
		}

		internal static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			foreach (AsyncOperation op in s_PendingOps.ToArray())
			{
				if (op.TryComplete())
					s_PendingOps.Remove(op);
			}
			CallOnAll(null, true);
			// FixedUpdate runs exactly once per call of Frame here, whatever deltaTime is, whereas
			// Unity runs it on its fixed timestep, zero or more times per rendered frame.
			CallOnAll("FixedUpdate", false);
			CallOnAll("Update", false);
			RunCoroutines(false);
			CallOnAll("LateUpdate", false);
			foreach (Action hook in s_FrameHooks.ToArray())
				hook();
			RunCoroutines(true);
			RunDestroys();
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			Input.EndFrame();
		}

		static void RunDestroys()
		{
			if (s_Destroys.Count == 0)
				return;
			List<DestroyEntry> due = new List<DestroyEntry>();
			foreach (DestroyEntry e in s_Destroys)
				if (Time.time >= e.Due)
					due.Add(e);
			s_Destroys.RemoveAll(e => Time.time >= e.Due);
			foreach (DestroyEntry e in due)
				if (e.Target)
					e.Target.DestroyNow();
		}

		internal static void SendToAll(string message)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (!b.m_Destroyed && b.m_GameObject.activeInHierarchy)
					Messages.Send(b, message);
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (b.m_Destroyed || !b.m_GameObject.activeInHierarchy)
					continue;
				MethodInfo m = Messages.FindForMessage(b.GetType(), message, arg);
				if (m != null)
					Messages.Call(b, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
		}

		internal static void DestroyAll(bool keepDontDestroyOnLoad)
		{
			foreach (GameObject go in GameObject.AllLive())
			{
				if (go.m_Destroyed || go.transform.parent != null)
					continue;
				if (keepDontDestroyOnLoad && go.m_DontDestroyOnLoad)
					continue;
				go.DestroyNow();
			}
		}

		// Everything goes, also what OnDisable/OnDestroy make while the scene ends.
		internal static void Reset()
		{
			for (int pass = 0; pass < 8 && GameObject.AllLive().Count > 0; pass++)
				DestroyAll(false);
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Destroys.Clear();
			s_PendingOps.Clear();
		}
	}
}
