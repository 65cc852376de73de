/*
 * Lazily builds a value. The first GetValue call, or implicit conversion to T, runs the factory,
 * stores the result and drops the factory, so later reads return the stored value. With no
 * factory, the result is default(T).
 */
using System;

public class CCachedValue<T>
{

    public Func<T> CreateValueFunc
    {
        get
        {
            return m_CreateValue;
        }
        // Assigning a factory after the value was built makes the next read recompute it once.
        set
        {
            m_CreateValue = value;
        }
    }

    public CCachedValue() { }

    public CCachedValue(Func<T> _CreateValue)
    {
        m_CreateValue = _CreateValue;
    }

    public T GetValue()
    {
        if (m_CreateValue != null)
        {
            m_Value = m_CreateValue();
            m_CreateValue = null;
        }

        return m_Value;
    }

    override public string ToString()
    {
        // Reports "null" while the factory is pending, so ToString does not run it.
        if (m_CreateValue != null)
        {
            return "null";
        }

        return m_Value.ToString();
    }

    public static implicit operator T(CCachedValue<T> _CachedValue)
    {
        return _CachedValue.GetValue();
    }

    private T m_Value;
    private Func<T> m_CreateValue;
}
