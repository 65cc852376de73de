/*
 * On Awake, copies m_AmbientLight (white by default) into Unity's global ambient light.
 */
using UnityEngine;

public class CRenderSettings : MonoBehaviour {
    
    public Color m_AmbientLight = Color.white;

    private void Awake()
    {
        RenderSettings.ambientLight = m_AmbientLight;
    }
}
