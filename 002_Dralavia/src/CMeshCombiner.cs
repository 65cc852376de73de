/*
 * Replaces the child meshes of this GameObject with one combined mesh per group and draws those
 * meshes itself every frame. Start or UpdateMeshes marks the meshes dirty, and the next LateUpdate
 * rebuilds them. A rebuild hides each child MeshRenderer, groups the children by an optional
 * params component, and bakes their world transforms into the combined meshes. LateUpdate then
 * submits each combined mesh with Graphics.DrawMesh at the identity matrix on this object's layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class CMeshCombiner : MonoBehaviour
{
    private bool m_MeshesDirty = false;
    /// <summary>
    /// Group number mapped to its combined mesh and material; filled by _UpdateMeshes and drawn in
    /// LateUpdate.
    /// </summary>
    private Dictionary<int, CRenderInfo> m_GroupedMeshs = new Dictionary<int, CRenderInfo>(128);
    /// <summary>
    /// Per-group lists of meshes and transforms, rebuilt from scratch each time _UpdateMeshes runs.
    /// </summary>
    Dictionary<int, CCombineInfo> m_CombineInfoGroups = new Dictionary<int, CCombineInfo>(128);
    private System.Type m_ParamHolderType = null;

    private class CCombineInfo
    {
        internal List<CombineInstance> m_CombinerList = null;
        internal Material m_Material = null;
    }

    private class CRenderInfo
    {
        internal Mesh m_Mesh;
        internal Material m_Material;
    }

    private int m_LastChecksum = int.MinValue;

    public void Awake()
    {

    }

    public void Start()
    {
        m_MeshesDirty = true;
    }

    public void UpdateMeshes(System.Type _ParamHolder)
    {
        m_MeshesDirty = true;
        // Components of this type on each child may assign the child to a group; null puts every
        // child in group 0.
        m_ParamHolderType = _ParamHolder;
    }

    public void Update()
    {

    }

    private void _UpdateMeshes()
    {
        MeshFilter[] mfs = GetComponentsInChildren<MeshFilter>();
        m_CombineInfoGroups.Clear();
        int nextNegativeGroup = -1;
        int checksum = 0;
        for (int i = 0; i < mfs.Length; i++)
        {
            Mesh mesh = mfs[i].mesh;
            MeshRenderer renderer = mfs[i].GetComponent<MeshRenderer>();
            // Children are hidden because their geometry is drawn through the combined meshes
            // instead.
            renderer.enabled = false;
            int group = 0;

            if (m_ParamHolderType != null)
            {
                IMeshCombinerParams comp = mfs[i].GetComponent(m_ParamHolderType) as IMeshCombinerParams;
                if (comp != null)
                {
                    group = comp.GetCombinerGroup();
                    if (group < 0)
                    {
                        // Each negative group gets its own number from -1 downward, so such a
                        // child is never merged with another; two children both returning -5
                        // become groups -1 and -2.
                        group = nextNegativeGroup--;
                    }
                }
            }
            // Example: the child at index 3 in group 2 adds 2 * 3000 * 1000 + 3 = 6000003.
            checksum += group * (i * 1000) * 1000 + i;

            var combinerInfo = default(CCombineInfo);
            if (!m_CombineInfoGroups.TryGetValue(group, out combinerInfo))
            {
                combinerInfo = new CCombineInfo();
                combinerInfo.m_CombinerList = new List<CombineInstance>(32);
                // The group uses the shared material of its first child; later children's
                // materials are not used.
                combinerInfo.m_Material = renderer.sharedMaterial;
                m_CombineInfoGroups.Add(group, combinerInfo);
            }
            CombineInstance ci = new CombineInstance();
            ci.mesh = mesh;
            ci.transform = mfs[i].transform.localToWorldMatrix;
            combinerInfo.m_CombinerList.Add(ci);
        }

        // When the sum equals m_LastChecksum, the existing combined meshes are kept and none are
        // rebuilt.
        if (checksum == m_LastChecksum)
        {
            return;
        }

        m_GroupedMeshs.Clear();
        foreach (var group in m_CombineInfoGroups.Keys)
        {
            var combineInfo = m_CombineInfoGroups[group];
            var combinedMesh = new Mesh();
            var renderer = new CRenderInfo();
            renderer.m_Mesh = combinedMesh;
            renderer.m_Material = combineInfo.m_Material;
            m_GroupedMeshs[group] = renderer;
            // Both flags true merge all parts into one submesh and apply each world matrix, which
            // is why the mesh is drawn at the identity matrix below.
            combinedMesh.CombineMeshes(combineInfo.m_CombinerList.ToArray(), true, true);
        }
    }

    public void LateUpdate()
    {
        if (m_MeshesDirty)
        {
            _UpdateMeshes();
            m_MeshesDirty = false;
        }

        if (m_GroupedMeshs != null)
        {
            // Render by calling Graphics.DrawMesh:
            int drawCount = 0;
            foreach (var renderer in m_GroupedMeshs.Values)
            {
                // DrawMesh submits the mesh for this frame only, so it must be called in every
                // LateUpdate for the mesh to stay visible.
                Graphics.DrawMesh(renderer.m_Mesh, Matrix4x4.identity, renderer.m_Material, gameObject.layer, null, 0);
                ++drawCount;
            }
        }
    }
}
