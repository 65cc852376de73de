/*
 * Holds two folder paths set in the inspector and turns each into a path for Resources.Load by
 * cutting everything up to and including "Resources/". CAudioManager appends a sound or
 * random-container name to these runtime forms, which are computed on first read and then cached.
 */
using UnityEngine;
using System;
using System.Reflection;                // Obfuscation

[System.Reflection.Obfuscation(Exclude = true)]
public class CAudioManagerSettings : MonoBehaviour
{	
	[SerializeField]
	private string m_PrefabPath = null;

	[SerializeField]
	private string m_RandomContainerPath = null;
	
	/// <summary>
	/// An empty string means not yet computed, and later PrefabPath or RandomContainerPath changes
	/// do not refresh a cached value.
	/// </summary>
	private string m_RuntimePrefabPath = String.Empty;
	private string m_RuntimeContainerPath = String.Empty;
	
	public string PrefabPath
	{
		get
		{
			return m_PrefabPath;
		}
		set
		{
			m_PrefabPath = value;
		}
	}
	public string RandomContainerPath
	{
		get
		{
			return m_RandomContainerPath;
		}
		set
		{
			m_RandomContainerPath = value;
		}
	}
	
	public string RuntimePrefabPath
	{
		get
		{
			if (m_RuntimePrefabPath == String.Empty)
			{
				m_RuntimePrefabPath = CreateRuntimePath( m_PrefabPath );
			}
			return m_RuntimePrefabPath;
		}
	}
	
	public string RuntimeRandomContainerPath
	{
		get
		{
			if (m_RuntimeContainerPath == String.Empty)
			{
				m_RuntimeContainerPath = CreateRuntimePath( m_RandomContainerPath );
			}
			return m_RuntimeContainerPath;
		}
	}
	
	private string CreateRuntimePath(string _RawPath)
	{
		string lResult;
		
		// Remove everything up to and including Resources/
		int lResIndex = _RawPath.IndexOf("Resources/");
		// Example: "Assets/Sounds/Resources/Sfx/" finds index 14, so removing 14 + 10 characters
		// leaves "Sfx/".
		if(lResIndex >= 0)
		{	// Resources found: Remove path
			lResult = _RawPath.Remove(0, lResIndex + "Resources/".Length );
		}
		else
		{	// Resources not found. assume plain path
			lResult = _RawPath;
		}
		
		return lResult;
	}
}
