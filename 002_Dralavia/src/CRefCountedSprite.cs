/*
 * Pairs a sprite with a holder count that starts at one; callers add holders with IncRefCount, and
 * DecRefCount reports when none remain.
 */
using System;
using UnityEngine;

[Serializable]
public class CRefCountedSprite
{
	public CRefCountedSprite (Sprite _Sprite)
	{
		m_RefCount = 1;
		m_Sprite = _Sprite;
	}
	
	public int RefCount
	{
		get {return m_RefCount;}
	}
	
	public Sprite Sprite
	{
		get {return m_Sprite;}
	}
	
	/// <summary>
	/// Returns true once the count reaches zero or lower, for example on a second call after
	/// construction without IncRefCount.
	/// </summary>
	public bool DecRefCount()
	{
		m_RefCount --;
		
		if (m_RefCount <= 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public void IncRefCount()
	{
		m_RefCount ++;
	}

	[SerializeField]
	private int m_RefCount;
	[SerializeField]
	private Sprite m_Sprite;
}
