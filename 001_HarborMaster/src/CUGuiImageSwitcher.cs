/*
 * Swaps the sprite of the Image on the same GameObject by index into a configured sprite list, and
 * reports which list index the shown sprite has.
 */
using UnityEngine;
using UnityEngine.UI;
using Dralavia;
using System.Collections.Generic;

public class CUGuiImageSwitcher : MonoBehaviour 
{
    [SerializeField]
    public List<Sprite> m_SpriteList = null;

    /// <summary>
    /// bReport controls only whether a missing Image is logged; the result is null either way.
    /// </summary>
    private Image FetchImageComponent(bool bReport)
    {
        UnityEngine.UI.Image iComp = GetComponent<UnityEngine.UI.Image>();
        if( iComp == null )
        {
            if(bReport)
                CDralaviaDebug.LogWarning("Image Switcher has no Image Component: "+name);
            return null;
        }
        return iComp;
    }

    public void SwitchImage( int _uiId )
    {
        UnityEngine.UI.Image iComp = FetchImageComponent(true);

        if( iComp == null )
            return;

        if(m_SpriteList == null)
        {
            CDralaviaDebug.LogWarning("Image Switcher has no Sprite List Definition: "+name);
            return;
        }

        // Invalid indices, including negatives, log a warning and leave the current sprite
        // unchanged.
        if(_uiId < 0 || _uiId >= m_SpriteList.Count)
        {
            CDralaviaDebug.LogWarning("Image Switcher id exceeds defined count in: "+name);
            return;
        }
        iComp.sprite = m_SpriteList[_uiId];

    }

    /// <summary>
    /// Returns -1 when there is no Image, the list is null or empty, or the shown sprite is not in
    /// the list; if a sprite appears twice, its first index is returned.
    /// </summary>
    public int GetCurrentImageId()
    {
        UnityEngine.UI.Image iComp = FetchImageComponent(false);
        if( iComp == null )
            return -1;
        if(m_SpriteList == null || m_SpriteList.Count == 0)
            return -1;
        for( int _imgId = 0 ; _imgId < m_SpriteList.Count ; _imgId++ )
        {
            if(m_SpriteList[_imgId] == iComp.sprite)
                return _imgId;
        }
        return -1;
    }
}
