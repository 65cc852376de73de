/*
 * Holds a delegate of type T behind a class wrapper. Add and Remove change this wrapper in place.
 * The + and - operators leave their operand unchanged and return a new wrapper. SystemDelegate,
 * Invoke and fire all return the same stored delegate.
 */
using System;
using System.Collections.Generic;

public class CDralaviaGenericDelegate<T> where T : class
{
    private T m_Delegate;
    

    public CDralaviaGenericDelegate(T deleg)
    {
        this.m_Delegate = deleg;
    }
    public CDralaviaGenericDelegate()
    {

    }
    
    static CDralaviaGenericDelegate()
    {
        // Runs once per closed type T and throws for a non-delegate T. Concrete delegate types
        // pass because they derive from MulticastDelegate, which derives from Delegate.
        if (!typeof(T).IsSubclassOf(typeof(System.Delegate)))
        {
           throw new System.ArgumentException(typeof(T).FullName + " is used in CDralaviaGenericDelegate but is not typeof delegate!");
        }
    }

    public T SystemDelegate
    {
        get { return m_Delegate; }
    }



    public T Invoke
    {
        get { return m_Delegate; }
    }

    public T fire
    {
        get { return m_Delegate; }
    }
    public bool Valid
    {
        get { return m_Delegate != null; }
    }
    /// <summary>
    /// set to null without beeing Syncronized (LOCK)
    /// </summary>
    public void Clear()
    {
        this.m_Delegate = null;
    }
    public bool Contains(T deleg)
    {
        Delegate dlgt = deleg as Delegate;

        if (this.Valid)
        {
            // Each entry in the invocation list is compared with ==, which for Delegate matches on
            // target and method.
            Delegate[] list = (m_Delegate as Delegate).GetInvocationList();
            
            foreach (Delegate check in list)
            {
                if (check == dlgt)
                    return true;
            }
            return false;
        }
        return false;
    }
    
    public void Add(T deleg)
    {
        // Combine with a null side returns the other side. Removing the last handler yields null,
        // so Valid turns false.
        m_Delegate = Delegate.Combine(m_Delegate as Delegate, deleg as Delegate) as T;
    }

    public void Remove(T deleg)
    {
        m_Delegate = Delegate.Remove(this.m_Delegate as Delegate, deleg as Delegate) as T;
    }

    public static bool IsValid(CDralaviaGenericDelegate<T> wrapper)
    {
        if (wrapper == null)
            return false;
        return wrapper.Valid;
    }


    public static CDralaviaGenericDelegate<T> operator +(CDralaviaGenericDelegate<T> lhs, T del)
    {
        // A null left operand counts as empty, so "w = w + handler" also works on an unassigned
        // field.
        if (lhs == null)
            lhs = new CDralaviaGenericDelegate<T>();

        T newDelegate = Delegate.Combine(lhs.m_Delegate as Delegate, del as Delegate) as T;
        return new CDralaviaGenericDelegate<T>(newDelegate);
    }

    public static CDralaviaGenericDelegate<T> operator -(CDralaviaGenericDelegate<T> lhs, T del)
    {
        if (lhs != null)
        {
            T newDelegate = Delegate.Remove(lhs.m_Delegate as Delegate, del as Delegate) as T;

            if (newDelegate != null)
            {
                if ((newDelegate as Delegate).GetInvocationList().Length == 0)
                {
                    newDelegate = null;
                }
            }

            return new CDralaviaGenericDelegate<T>(newDelegate);
        }

        // Subtracting from a null wrapper gives null, not an empty wrapper.
        return null;
    }
}
