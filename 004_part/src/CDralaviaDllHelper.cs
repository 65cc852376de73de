using UnityEngine;

using System;
using System.Reflection;

/// <summary>
/// CDralaviaDllHelper sind achmal funktionalitäten
/// um asset namen zu ändern, zb löschen, umbennen etc.
/// Zu diesem Zweck ist das dll um editor apis herumgewrapped
/// damit diese auch im WebPlayer geladen werden können
/// </summary>
public class CDralaviaDllHelper : CSingleton<CDralaviaDllHelper>
{

    /// <summary>
    /// Cached after the first successful lookup. While the assembly is missing, every call scans
    /// all loaded assemblies again.
    /// </summary>
    private Assembly m_Dll = null;


    /// <summary>
    /// Sucht die editor dll assembly unter den geladenen assemblies
    /// und merkt sie sich für weitere aufrufe
    /// </summary>
    /// <returns>returned null wenn die dll assembly nicht gefunden wurde</returns>
    public Assembly GetAssembly( )
    {
        // first look for assembly reference that we know...
        if (m_Dll == null)
        {
            // look in all dynamically loaded assemblies / domains:
            foreach (Assembly check in AppDomain.CurrentDomain.GetAssemblies())
            {
                // ToString gives the qualified name
                string assemblyString = check.ToString();
                // Matching is by substring of the full assembly name, so the first loaded assembly
                // whose name contains this text wins.
                if (assemblyString.Contains("PRG_CommonUnityEditor"))
                {
                    m_Dll = check;
                    break;
                }
            }
        }
        return m_Dll;
    }



    public string GUIDToAssetPath(string aGUID)
    {
        Assembly dll = GetAssembly();
        if ( dll != null ) {
		    // A new CDralaviaAssetDBAccess is created by name on every call. If that type is missing or
		    // does not derive from CDralaviaAssetDBAccessBase, the call quietly returns null.
		    CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
		    if (baseInstance != null)
		    {
		        return baseInstance.GUIDToAssetPath(aGUID);
		    }
        }
        // Returns null when no editor assembly is found, while the base class returns an empty
        // string. Callers must handle both values.
        return null;

    }

    public string GetAssetPath(UnityEngine.Object aObject)
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
                return baseInstance.GetAssetPath(aObject);
            }
        }
        return null;
    }
    
    public string AssetPathToGUID(string aAssetPath)
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
                return baseInstance.AssetPathToGUID(aAssetPath);
            }
        }
        return null;
    }

    public void AssetDatabaseRefresh()
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
                baseInstance.AssetDataBaseRefresh();
            }
        }
    }

    public string GenerateUniqueAssetPath(string _s)
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
                return baseInstance.GenerateUniqueAssetPath(_s);
            }
        }
        // Unlike the other string members, this one returns an empty string, not null, when the
        // editor assembly is absent.
        return string.Empty;
    }
    
    public virtual bool DeleteAsset( string _Asset )
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
            	return baseInstance.DeleteAsset(_Asset);
            }
        }
        return false;
    }

    public virtual GameObject FindValidUploadPrefabInstanceRoot( GameObject _go )
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
            	return baseInstance.FindValidUploadPrefabInstanceRoot(_go);
            }
        }
        return null;
        
    }
    
    public virtual UnityEngine.Object GetPrefabParent( GameObject _go )
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
            	return baseInstance.GetPrefabParent(_go);
            }
        }
        return null;
    }

    /// <summary>
    /// The enum values are cast to int across the assembly boundary, so their numbers must stay in
    /// step with whatever the editor subclass expects.
    /// </summary>
    public virtual GameObject ReplacePrefab(GameObject _go0, UnityEngine.Object _TargetPrefab, ReplacePrefabOptions _Options )
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
            	return baseInstance.ReplacePrefab(_go0, _TargetPrefab, ((int) _Options) );
            }
        }
        return null;
    }
    
    /// <summary>
	/// Replace Options
	/// </summary>
	public enum ReplacePrefabOptions {
		Default = 0, /// <summary> Replace the prefab and generate a new Objects with reconnected references.</summary>
		ConnectToPrefab = 1, /// <summary> Connect to the prefab instead when saving the changes back into the prefab. </summary>
		ReplaceNameBased = 2, /// <summary> When replacing the old objects, search for objects with equal names next to references pointing to the old objects and connect them. </summary>
	}
	
	// --- Stuff for assets---------------------
	public void CreateAsset(UnityEngine.Object _Asset, string _Path)
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
            	baseInstance.CreateAsset(_Asset,_Path);
            }
        }
    }
    public void EditorUtilitySetDirty(UnityEngine.Object _Object)
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
            	baseInstance.SetDirty(_Object);
            }
        }    
    }
    public void EditorApplicationSetPause(bool _bPause)
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
            	baseInstance.SetPause(_bPause);
            }
        }
    }
    public UnityEngine.Object LoadAssetAtPath(string path, System.Type t)
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
            	return (baseInstance.LoadAssetAtPath(path,t));
            }
        }    
        return null;
    }

    public string GetEditorPrefsString(string key, string def)
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
            	return (baseInstance.GetEditorPrefsString(key, def));
            }
        }    
        // Returns null, not def, when the editor assembly is absent.
        return null;
    }
    public UnityEngine.Object InstantiatePrefab(UnityEngine.Object target)
    {
        Assembly dll = GetAssembly();
        if (dll != null)
        {
            CDralaviaAssetDBAccessBase baseInstance = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
            if (baseInstance != null)
            {
            	return (baseInstance.InstantiatePrefab(target));
            }
        }    
        return null;
    }
    // -----Asset stuff ends here ---
}
