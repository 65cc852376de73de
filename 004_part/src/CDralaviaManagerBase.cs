/*
 * Base class for managers in which every hook is an empty virtual method, so subclasses override
 * only what they need; CDralaviaLogFileManager, for example, uses OnAddManager and
 * OnRemoveManager. The finalizer logs an entry under the Memory log type when the object is
 * collected.
 */
using System;

public class CDralaviaManagerBase
{
    private string m_Name;

    protected internal CDralaviaManagerBase()
    {
    }

    ~CDralaviaManagerBase()
    {
        // Logs ToString(), which gives the type name unless a subclass overrides it, not Name.
        CDralaviaDebug.Log("~" + this.ToString(), CDralaviaLogType.Memory);
    }

    protected internal virtual void OnAddManager()
    { 
    }

    protected internal virtual void OnRemoveManager()
    {
    }

    protected internal virtual void OnUpdateManager(float aTimeElapsed)
    { 
    }

    protected internal virtual void OnLateUpdateManager()
    {
    }

    public System.Type m_EditorType = null;

    protected internal virtual void OnApplicationFocus(bool _Focus)
    {
    }

    protected internal virtual void OnApplicationPause(bool _PauseStatus)
    {
    }

    public virtual void OnApplicationQuit()
    {
    }

    public virtual void OnDrawGizmos()
    {
    }

    public string Name
    {
        get
        {
            return m_Name;
        }
        set
        {
            m_Name = value;
        }
    }
}
