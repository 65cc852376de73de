/*
 * Lazily creates one shared T through its parameterless constructor on the first GetInstance,
 * Instance or CreateSingleton call, and returns that same object afterwards.
 */
using UnityEngine;

/// <summary>
/// Generic singleton base class.
/// </summary>
public class CSingleton<T> where T : class, new()
{
	protected static T instance;

	public static T Instance { get { return GetInstance(); } }

	public static T GetInstance()
	{
		if (instance == null)
		{
			CreateInstance ();
		}
		return instance;
	}

	private static void CreateInstance()
	{
		if ( instance == null )
		{
			instance = new T();
		}
	}

	public static void CreateSingleton()
	{
		CreateInstance ();
	}
}
