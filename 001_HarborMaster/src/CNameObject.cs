/*
 * Pairs a name with an object. The object is either passed in or built by an assign function on
 * first read and then cached; Reset clears it so the next read or Resolve builds it again.
 */
using System;

public class CNameObject<T> : CNamedId
	where T : class
{
	private T m_Object;
	private Func<CNamedId, T> m_AssignAction;
	
	public CNameObject(string _Name, Func<CNamedId, T> _AssignAction)
		: base(_Name)
	{
		m_AssignAction = _AssignAction;
	}	
	
	public CNameObject(string _Name, T _Object)
		: base(_Name)
	{
		m_Object = _Object;
	}
	
	public T Object
	{
		get
		{
			if (m_Object == null)
			{
				m_Object = m_AssignAction(this);
				
				// A null result is logged and returned, and the assign function runs again on the
				// next read.
				if (m_Object == null)
				{
					CDralaviaDebug.LogError("Could not assign object for CNamedObject: " + AsString);
				}
			}
			return m_Object;
		}
	}
	
	public void Reset()
	{
		m_Object = null;
	}
	
	public void Resolve()
	{
		if (m_Object == null)
		{
			m_Object = m_AssignAction(this);
		}
	}
}
