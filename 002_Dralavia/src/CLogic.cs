using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One step of the logic stack that CLogicManager runs. The manager calls OnPostConstruct when the
/// logic is added, OnParams and OnLoad when it joins the stack, OnStart before its first update,
/// OnUpdate and PostUpdate each frame, and OnRemove and OnEnd when it leaves. OnLoad loads the
/// logic's Scene additively; a screen of that scene binds itself to the logic and sets
/// m_bScreenInit (logics without screens have it set from the start). With SceneAutoRemove the
/// scene is unloaded again when the logic ends.
/// </summary>
public class CLogic
{
	public bool m_bStarted;
	public bool m_bScreenInit = true;
	/// <summary>
	/// When this logic is removed, the logics above it stay on the stack.
	/// </summary>
	public bool m_bOnlyDirectRemove;
	/// <summary>
	/// Set by the manager once it has told its listeners that the logic is fully started.
	/// </summary>
	internal bool m_bStartedReported;

	private bool m_bSceneLoaded;

	public CLogic()
	{
		SceneAutoRemove = true;
	}

	public string Scene { get; set; }

	public bool SceneAutoRemove { get; set; }

	/// <summary>
	/// Handed to the logic below when this one is removed.
	/// </summary>
	public CLogicResult Result { get; set; }

	/// <summary>
	/// Taken from the params' m_Identifier.
	/// </summary>
	public string Identifier { get; set; }

	public virtual void OnPostConstruct()
	{
	}

	public virtual void OnParams(CLogicParams _Params)
	{
		if (_Params != null)
		{
			Identifier = _Params.m_Identifier;
		}
	}

	/// <summary>
	/// A scene that is kept after its logic ended (SceneAutoRemove off) is not loaded again; its
	/// screens are bound anew by the next logic of that scene. The load completes in the next frame.
	/// </summary>
	public virtual void OnLoad()
	{
		if (string.IsNullOrEmpty(Scene) || (!SceneAutoRemove && SceneManager.GetSceneByName(Scene).isLoaded))
		{
			return;
		}
		if (!m_bScreenInit)
		{
			SceneManager.sceneLoaded += OnSceneLoaded;
		}
		SceneManager.LoadScene(Scene, LoadSceneMode.Additive);
		m_bSceneLoaded = true;
	}

	/// <summary>
	/// A scene that cannot be found loads as a blank root object named as the scene, with no screen
	/// in it. The logic waits for its screen, so the blank root is given one of this scene, which
	/// binds to the logic as a loaded screen does; a logic of the old GUI counts its screen as set up.
	/// </summary>
	private void OnSceneLoaded(UnityEngine.SceneManagement.Scene _Scene, LoadSceneMode _Mode)
	{
		if (_Scene.name != Scene)
		{
			return;
		}
		foreach (GameObject root in _Scene.GetRootGameObjects())
		{
			if (root.name != Scene || root.GetComponentsInChildren<CUGuiScreen>(true).Length > 0 || root.GetComponentsInChildren<CGuiScreen>(true).Length > 0)
			{
				continue;
			}
			SceneManager.sceneLoaded -= OnSceneLoaded;
			if (this is CLogicUGui)
			{
				root.AddComponent<CUGuiScreen>().SceneName = Scene;
				root.AddComponent<CUGuiBlankScreen>();
			}
			else
			{
				m_bScreenInit = true;
			}
			return;
		}
	}

	public virtual void OnStart()
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void PostUpdate()
	{
	}

	/// <summary>
	/// Gives the logic's result to the manager, which hands it to the logic below.
	/// </summary>
	public virtual CLogicResult OnRemove()
	{
		return Result;
	}

	public virtual void OnChildLogicRemoved(CLogicResult _Result)
	{
	}

	public virtual void OnEnd()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		if (m_bSceneLoaded && SceneAutoRemove)
		{
			SceneManager.UnloadScene(Scene);
			m_bSceneLoaded = false;
		}
	}

	#region Object helpers for logics, as a behaviour has them

	protected static Object Instantiate(Object _Original, Vector3 _Position, Quaternion _Rotation)
	{
		return Object.Instantiate(_Original, _Position, _Rotation);
	}

	protected static T Instantiate<T>(T _Original) where T : Object
	{
		return Object.Instantiate<T>(_Original);
	}

	protected static void Destroy(Object _Object)
	{
		Object.Destroy(_Object);
	}

	protected static void DestroyImmediate(Object _Object)
	{
		Object.DestroyImmediate(_Object);
	}

	#endregion
}
