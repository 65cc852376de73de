using UnityEngine;

/// <summary>
/// Bool and field.
/// True, if every bool is true.
/// </summary>
public struct CBoolAndField
{
	/// <summary>
	/// Null for a default-constructed struct, so converting a default instance to bool throws.
	/// </summary>
	private bool[] m_Bools;
	
	public CBoolAndField(int _NumFields)
	{
		m_Bools = new bool[_NumFields];
	}
	
	/// <summary>
	/// A field of length 0 converts to true.
	/// </summary>
	public static implicit operator bool(CBoolAndField _BoolField)
	{
		for (int i = 0; i < _BoolField.m_Bools.Length; ++i)
		{
			if (_BoolField.m_Bools[i] == false)
				return false;
		}
		return true;
	}
    
	/// <summary>
	/// Copies of the struct share one array, so setting a value through one copy is visible in all
	/// of them.
	/// </summary>
	public bool this[int i]
	{ 
		get { return m_Bools[i]; }
		set { m_Bools[i] = value; } 
	}
}
