/*
 * Each frame, finds the sibling tk2dSprite once it exists and compares its color and scale with
 * cached copies, calling UpdateColors or UpdateVertices only for whichever one changed.
 */
using System;
using UnityEngine;

/// <summary>
/// Delayed Init with Update
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("2D Toolkit/dralavia/tk2dSpriteUpdater")]
[System.Reflection.Obfuscation(Exclude=true)]
[Serializable]
public class CSpriteColorUpdate : MonoBehaviour
{
    tk2dSprite m_Sprite;
    /// <summary>
    /// Not seeded from the sprite, so the first check rebuilds colors unless the sprite's color
    /// equals this value.
    /// </summary>
    Color m_Color = new Color(1,0,1,0);

    // Default is 1
    Vector3 m_Scale = new Vector3(1,1,1);

    void Update()
    {
        if (null == m_Sprite)
        {
            m_Sprite = gameObject.GetComponent<tk2dSprite>();
            if (null != m_Sprite)
            {
                // Scale is seeded, so no vertex rebuild happens on the first frame.
                m_Scale = m_Sprite.scale;
            }
        }

        if (null != m_Sprite)
        {
            if (m_Sprite.color!=m_Color)
            {
                m_Sprite.UpdateColors();
                m_Color = m_Sprite.color;
            }

            if (m_Sprite.scale!=m_Scale)
            {
                m_Sprite.UpdateVertices();
                m_Scale = m_Sprite.scale;
            }
        }
    }
}
