using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using UnityEngine;

/// <summary>
/// The MasterManagerImpl class.
/// Base class for custom C# manager classes which are invoked by the
/// Unity update cycle.
/// </summary>
public class CDralaviaMasterManager
{

	/// <summary>
	/// Optional callback fired after every manager has received OnApplicationFocus; it is skipped
	/// when unset or not Valid.
	/// </summary>
	private CDralaviaGenericDelegate<Action<bool>> m_OnLateApplicationFocusChanged;
	
	/// <summary>
	/// Sets the on late application focus changed.
	/// </summary>
	/// <value>The on late application focus changed.</value>
	public CDralaviaGenericDelegate<Action<bool>> OnLateApplicationFocusChanged
	{
		set
		{
			m_OnLateApplicationFocusChanged = value;
		}
		get
		{
			return m_OnLateApplicationFocusChanged;
		}
	}



/// <summary>
	/// Store one manager instance with meta information.
	/// </summary>
	public class CManagerEntry
	{
		/// <summary>
		/// The on update enabled flag
		/// </summary>
		public bool m_UpdateActive;

		/// <summary>
		/// The on late update enabled flag.
		/// </summary>
		public bool m_LateUpdateActive;

		/// <summary>
		/// The manager object.
		/// </summary>
		public CDralaviaManagerBase m_Manager;

		/// <summary>
		/// Initializes a new instance of the <see cref="CManagerEntry"/> class and activates the callbacls.
		/// </summary>
		/// <param name="_Manager"></param>
		public CManagerEntry(CDralaviaManagerBase _Manager)
		{
			// New entries start with both update and late update enabled.
			m_Manager = _Manager;
			m_UpdateActive = true;
			m_LateUpdateActive = true;
		}
	}

	#region Singleton

	//===============================
	//=       singleton
	//===============================
	protected static CDralaviaMasterManager instance;

	/// <summary>
	/// Instance Property of the MasterManagerImpl.
	/// </summary>
	public static CDralaviaMasterManager Instance
	{
		get
		{
			// The first access also spawns the updater GameObject that drives OnUpdate and
			// OnLateUpdate each frame.
			if (instance == null)
			{
				instance = new CDralaviaMasterManager();
				CreateUpdater();
			}
			return instance;
		}
	}

	/// <summary>
	/// Destructor.
	/// </summary>
	~CDralaviaMasterManager()
	{
	}


	/// <summary>
	/// This method should be called on Application.Quit
	/// </summary>
	public void OnApplicationQuit ()
	{
		CDralaviaDebug.Log ("CDralaviaMasterManager() On application quit caught removing all managers!");
		DestroyAllManagers ();
	}
	#endregion //singleton

	#region Master-Manager
	//===============================
	//         master manager
	//===============================
	private static void CreateUpdater ()
	{
		// Only creates the updater while playing and only if no object with that exact name exists
		// yet.
		if ((GameObject.Find ("MasterManagerUpdater") == null) && Application.isPlaying)
		{
			GameObject updater = new GameObject (CUtils.GetSystemStringPrefix("MasterManagerUpdater"));
			updater.AddComponent<CDralaviaMasterManagerUpdater> ();
		}
	}

	private static List<KeyValuePair<Type, Type>> m_EditorEntryCache;

	/// <summary>
	/// Reused scratch array so per-frame iteration does not allocate; it grows when more managers
	/// are registered than it can hold.
	/// </summary>
	private CManagerEntry[] m_ManagersCopy = new CManagerEntry[64];
	private List<CManagerEntry> m_Managers = new List<CManagerEntry>();

	private void CopyManagers ()
	{
		if (m_ManagersCopy.Length < m_Managers.Count)
		{
			m_ManagersCopy = new CManagerEntry[m_Managers.Count];
		}
		m_Managers.CopyTo (m_ManagersCopy, 0);
	}

	/// <summary>
	/// The name is set and the entry is registered before OnAddManager runs, so the manager can
	/// already be found by Get inside that callback.
	/// </summary>
	public T AddManager<T> (string aManagerName) where T : CDralaviaManagerBase, new ()
	{
		// create a new manager instance
		T newManager = new T ();
		CDralaviaDebug.Log ("Adding manager: " + newManager + " as \"" + aManagerName + "\"");
		newManager.Name = aManagerName;
		newManager.m_EditorType = SearchCustomEditorType (newManager.GetType ());
		m_Managers.Add (new CManagerEntry (newManager));
		newManager.OnAddManager ();
		return newManager;
	}

	/// <summary>
	/// Gets the specified manager form the name passed in.
	/// </summary>
	/// <param name="aManagerName">A manager name.</param>
	/// <returns>A manager as CDralaviaManagerBase.</returns>
	public CDralaviaManagerBase Get (string aManagerName)
	{
		if (aManagerName == null)
		{
			CDralaviaDebug.LogError ("CDralaviaMasterManager::Get() invalid parameter!");
		}

		// A null name falls through to the unfiltered lookup and returns the first registered
		// manager.
		return Get<CDralaviaManagerBase> (aManagerName);
	}

	/// <summary>
	/// Gets the specified manager.
	/// </summary>
	/// <typeparam name="T">The generic manager type.</typeparam>
	/// <returns>A manager of specified type.</returns>
	public T Get<T>() where T : CDralaviaManagerBase
	{
		// Returns the first registered manager assignable to T, including subclasses of T.
		return Get<T>(null);
	}

	/// <summary>
	/// Gets the manager of the specified type.
	/// </summary>
	/// <typeparam name="T">The specified type.</typeparam>
	/// <param name="aManagerName">A manager name.</param>
	/// <returns>A manager of the specified type.</returns>
	public T Get<T>( string aManagerName ) where T : CDralaviaManagerBase
	{
		foreach(CManagerEntry entry in m_Managers)
		{
			var self = entry.m_Manager as T;
			if (self != null)
			{
				if (aManagerName == null)
				{
					// instead of checking "self != null" (MOSync problem with ==)
					// on the "self" object just return what the cast did.
					return self;
				}
				if (entry.m_Manager.Name == aManagerName)
				{
					// instead of checking "self != null" (MOSync problem with ==)
					// on the "self" object just return what the cast did.
					return self;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Matches the exact runtime type only, unlike Get&lt;T&gt;, which also accepts derived types.
	/// </summary>
	public CManagerEntry GetManagerEntry(Type _T, string aManagerName)
	{
		foreach(CManagerEntry entry in m_Managers)
		{
			if(entry.m_Manager.GetType () == _T)
			{
				if (aManagerName == null)
				{
					return entry;
				}
				if (entry.m_Manager.Name == aManagerName)
				{
					return entry;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Removes the manager with the given manager name.
	/// </summary>
	/// <param name="aManagerName">A manager name.</param>
	/// <returns>True if removed, false otherwise.</returns>
	public bool RemoveManager (string aManagerName)
	{
		foreach (CManagerEntry entry in m_Managers)
		{
			// Removes only the first manager with this name; it returns right away, so removing
			// from the list inside the foreach never reaches the enumerator again.
			if (entry.m_Manager.Name == aManagerName)
			{
				CDralaviaDebug.Log ("Removing manager: \"" + entry.m_Manager.Name + "\"");
				entry.m_Manager.OnRemoveManager ();
				m_Managers.Remove (entry);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Destroys all managers.
	/// </summary>
	public void DestroyAllManagers ()
	{
		// Managers are notified in reverse order of registration before the list is cleared.
		for (int i = m_Managers.Count - 1; i >= 0; --i)
		{
			m_Managers [i].m_Manager.OnRemoveManager ();
		}

		m_Managers.Clear ();
	}

	/// <summary>
	/// Update the specific management sub systems.
	/// </summary>
	/// <remarks>
	/// This function will update all the managers that are
	/// registered with this manager system.
	/// </remarks>
	public void OnUpdate ()
	{
		float deltaTime = CUtils.UpdateTimer();
		OnUpdate(deltaTime);
	}

    public void OnUpdate(float timeElapsed)
    {
        if (m_Managers != null)
        {
            int managerCount = m_Managers.Count;

            // Iterating a snapshot lets managers add or remove entries during their update;
            // entries added this frame run next frame, and removed ones still run once.
            CopyManagers();

            // Store the count here - since this might be called during the update of a manager.

            for (int i = 0; i < managerCount; ++i)
            {
                var entry = m_ManagersCopy[i];
                if (entry.m_UpdateActive)
                {
                    entry.m_Manager.OnUpdateManager(timeElapsed);
                }
            }
        }
    }

	/// <summary>
	/// Called just before rendering the ...
	/// </summary>
	public void OnLateUpdate ()
	{
		if (m_Managers != null)
		{
			int managerCount = m_Managers.Count;

			CopyManagers ();

			// Store the count here - since this might be called during the update of a manager.
			for (int i = 0; i < managerCount; ++i)
			{
				if (m_ManagersCopy [i].m_LateUpdateActive )
				{
					m_ManagersCopy [i].m_Manager.OnLateUpdateManager ();
				}
			}
		}
	}

	/// <summary>
	/// Called from MonoBehaviour interface.
	/// </summary>
	public void OnDrawGizmos ()
	{
		if (m_Managers != null)
		{
			int managerCount = m_Managers.Count;

			// Allocates a fresh array each call instead of using the shared buffer, so it cannot
			// overflow at 64 entries.
			CManagerEntry[] copyOnDrawGizmos = new CManagerEntry[m_Managers.Count];
			m_Managers.CopyTo (copyOnDrawGizmos, 0);

			for (int i = 0; i < managerCount; ++i)
			{
				if(copyOnDrawGizmos[i] != null)
				{
					// Gizmo drawing is gated by the late-update flag, not by a separate flag.
					if (copyOnDrawGizmos[i].m_LateUpdateActive)
					{
						copyOnDrawGizmos[i].m_Manager.OnDrawGizmos ();
					}
				}
			}
		}
	}
	#endregion //master manager

	#region CDralaviaMasterManager Hookup
	private Type SearchCustomEditorType (System.Type aEditorFor)
	{
		// Editor types are only resolved in the editor; in builds m_EditorType is always null.
		if (!CDralaviaAppInfo.IsInEditor ())
		{
			return null;
		}

		// The reflection scan over every loaded assembly runs once per domain and is cached
		// statically; types loaded later are not seen.
		if (m_EditorEntryCache == null)
		{
			// It is currently a small number - no gain in add to each list based on their base class.
			m_EditorEntryCache = new List<KeyValuePair<Type, Type>> (32);

			dralaviaCustomManagerEditorAttributes agea = null;

			var assemblies = AppDomain.CurrentDomain.GetAssemblies ();
			foreach (Assembly ass in assemblies)
			{
				var types = ass.GetTypes ();

				// go through all types and verify one if it has an attribute that is of the type
				// dralaviaCustomManagerEditorAttributes
				foreach (Type t in types)
				{
					var attributes = t.GetCustomAttributes (true).ToArray ();

					foreach (var o in attributes)
					{
						agea = o as dralaviaCustomManagerEditorAttributes;
						if (agea != null)
						{
							//			  Key									Value
							// the type that the editor is made for  the editor script type
							m_EditorEntryCache.Add (new KeyValuePair<Type, Type> (agea.IsEditorFor, t));
						}
					}
				}
			}
		}

		// Linear search; the first editor registered for a type wins.
		foreach (KeyValuePair<Type, Type> pair in m_EditorEntryCache)
		{
			if (pair.Key == aEditorFor)
			{
				return pair.Value;
			}
		}

		return null;
	}

	public void OnApplicationFocus (bool _Focus)
	{
		if (m_Managers != null)
		{
			int iAppQuitCallbackCount = m_Managers.Count;

			// Focus is delivered to every manager regardless of its update flags.
			CopyManagers ();
			for (int iAppQuitCallback = 0; iAppQuitCallback < iAppQuitCallbackCount; ++iAppQuitCallback)
			{
				m_ManagersCopy [iAppQuitCallback].m_Manager.OnApplicationFocus (_Focus);
			}
		}

		if ((m_OnLateApplicationFocusChanged != null) && (m_OnLateApplicationFocusChanged.Valid ))
		{
			m_OnLateApplicationFocusChanged.fire (_Focus);
		}
	}

	public void OnApplicationPause (bool _PauseStatus)
	{
		// Also written to the console and flushed, so the message is output even if the process is
		// suspended right after.
		Console.WriteLine ("OnApplicationPause Begin: " + _PauseStatus);
		Console.Out.Flush ();

		CDralaviaDebug.Log ("OnApplicationPause Begin: " + _PauseStatus);

		// pause or resume depending on Status that we have received
		if (m_Managers != null)
		{
			int iAppQuitCallbackCount = m_Managers.Count;

			CopyManagers ();
			for (int iAppQuitCallback = 0; iAppQuitCallback < iAppQuitCallbackCount; ++iAppQuitCallback)
			{
				m_ManagersCopy [iAppQuitCallback].m_Manager.OnApplicationPause (_PauseStatus);
			}
		}

		CDralaviaDebug.Log ("OnApplicationPause End");
	}

	public void EnableUpdateForAllManagers (bool _bEnable)
	{
		foreach (CManagerEntry entry in m_Managers)
		{
			entry.m_UpdateActive = _bEnable;
		}
	}

	public void EnableLateUpdateForAllManagers (bool _bEnable)
	{
		foreach (CManagerEntry entry in m_Managers)
		{
			entry.m_LateUpdateActive = _bEnable;
		}
	}

	public void EnableUpdateForManager (Type _T, bool _bEnable)
	{
		CManagerEntry entry = GetManagerEntry (_T, null);
		// GetManagerEntry matches the exact type; a base type or an unregistered type leaves entry
		// null, and the next line then throws.
		CDralaviaDebug.Assert (entry != null);
		entry.m_UpdateActive = _bEnable;
	}

	public void EnableLateUpdateForManager (Type _T, bool _bEnable)
	{
		CManagerEntry entry = GetManagerEntry (_T, null);
		CDralaviaDebug.Assert (entry != null);
		entry.m_LateUpdateActive = _bEnable;
	}
	#endregion //CDralaviaMasterManager Hookup

	/// <summary>
	/// The currently registered managers in the master manager 
	/// 
	/// See also ManagersNameSorted.
	/// </summary>
	/// <value>The master managers generic list of manager</value>
	public List<CManagerEntry> Managers
	{
		get { return m_Managers; }
		set { m_Managers = value; }
	}

	/// <summary>
	/// Gets a copy of the Managers generic list which is sorted by name.
	/// 
	/// This call might be slow depending on the number of manager. 
	/// It is not recommended to be used in the update cycle. 
	/// See also: Managers.
	/// </summary>
	/// <value>The managers name sorted.</value>
	public List<CManagerEntry> ManagersNameSorted
	{
		get
		{
			List<CManagerEntry> newMan = new List<CManagerEntry> ();

			foreach (CManagerEntry ce in m_Managers)
			{
				newMan.Add (ce);
			}

			// Sorts a shallow copy; the entries are shared with m_Managers, so flag changes on
			// them affect the real list.
			newMan.Sort ((x, y) => string.Compare (x.m_Manager.Name, y.m_Manager.Name));
			return newMan;
		}
	}

}
