using System;
using UnityEngine;

/// <summary>
/// Fallback for builds without the editor assembly: every member answers with an empty string,
/// false or null and does nothing else. The editor assembly supplies a subclass named
/// CDralaviaAssetDBAccess that overrides these members.
/// </summary>
public class CDralaviaAssetDBAccessBase
{
    public virtual string GUIDToAssetPath( string aGUID )
    {
        return string.Empty;
    }

    public virtual string GetAssetPath( UnityEngine.Object aObject)
    {
        return string.Empty;
    }

    public virtual string AssetPathToGUID( string aAssetPath )
    {
        return string.Empty;
    }
    
    public virtual void AssetDataBaseRefresh()
    {
    }

    public virtual string GenerateUniqueAssetPath(string _s)
    {
        return string.Empty;
    }
    
    public virtual bool DeleteAsset( string _Asset )
    {
        return false;
    }

    public virtual GameObject FindValidUploadPrefabInstanceRoot( GameObject _go )
    {
        return null;
    }
    
    public virtual UnityEngine.Object GetPrefabParent( GameObject _go )
    {
        return null;
    }

    /// <summary>
    /// _Options travels as a plain int so this base class needs no editor enum type. Callers pass
    /// the value of CDralaviaDllHelper.ReplacePrefabOptions cast to int.
    /// </summary>
    public virtual GameObject ReplacePrefab(GameObject _go0, UnityEngine.Object _TargetPrefab, int _Options )
    {
        return null;
    }

    public virtual void CreateAsset(UnityEngine.Object _asset, string _path)
    {
    }
    public virtual void SetDirty(UnityEngine.Object _Object)
    {
    }
    public virtual void SetPause(bool _bPause)
    {
    }
    public virtual UnityEngine.Object LoadAssetAtPath(string path, Type t)
    {
        return null;
    }
    /// <summary>
    /// The fallback returns an empty string, not def.
    /// </summary>
    public virtual string GetEditorPrefsString(string key, string def)
    {
        return string.Empty;
    }
    public virtual UnityEngine.Object InstantiatePrefab(UnityEngine.Object target)
    {
        return null;
    }
}
