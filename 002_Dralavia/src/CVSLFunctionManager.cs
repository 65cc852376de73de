/*
 * Keeps a static table from name checksums to the names of text assets in the Data/Functions
 * resource folder. The table is built when the type is first used and rebuilt by every
 * GetFunctionNames call. The static helpers work without an instance; Instance is set only while
 * the manager is added.
 */
using System.Collections.Generic;

using UnityEngine;

public class CVSLFunctionManager : CDralaviaManagerBase
{
    #region static member
    static CVSLFunctionManager s_Instance;

    static readonly string FunctionPrefix = "Data/Functions/";
    static Dictionary<int, string> m_FunctionIds = new Dictionary<int, string>();
    #endregion static member

    #region static properties
    public static CVSLFunctionManager Instance
    {
        get { return s_Instance; }
    }
#endregion static properties

    #region static methods

    static CVSLFunctionManager()
    {
        LoadFunctions();
    }

    public static void LoadFunctions()
    {
        m_FunctionIds.Clear();

        var resources = Resources.LoadAll<TextAsset>(FunctionPrefix);
        
        foreach(var resource in resources)
        {
            // Two names with the same checksum throw, leaving the table holding only the entries
            // read before the clash.
            var hash = CChecksumCalculator.Instance.ComputeChecksum(resource.name);
            if (!m_FunctionIds.ContainsKey(hash))
            {
                m_FunctionIds.Add(hash, resource.name);
            }
            else
            {
                throw new System.Exception(
                    "Function of name: '" + resource.name
                    + "' and function of name '" + m_FunctionIds[hash]
                    + "' produces the same hash ('" + hash.ToString() + "')! RENAME of one Quest is needed!");

            }
        }
    }

    public static string[] GetFunctionNames()
    {
        // Reloading first means names added to or removed from the folder show up here, at the
        // cost of a full resource load per call.
        LoadFunctions();

        var names = new string[m_FunctionIds.Count];
        m_FunctionIds.Values.CopyTo(names, 0);
        return names;
    }

    public static TextAsset GetFunctionAssetByName(string name)
    {
        // Loads straight from the resource path, so the name need not be in the checksum table.
        return Resources.Load<TextAsset>(FunctionPrefix + name);
    }
#endregion static methods

    #region CDralaviaManagerBase
    protected override void OnAddManager()
    {
        base.OnAddManager();

        s_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();

        s_Instance = null;
    }
#endregion CDralaviaManagerBase
}
