/*
 * Each frame, finds the sibling tk2dSlicedSprite once it exists, and rebuilds its vertices when
 * its dimensions differ from the last recorded value, also while editing because of
 * ExecuteInEditMode.
 */
using System;
using UnityEngine;

/// <summary>
/// Delayed Init with Update
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("2D Toolkit/dralavia/tk2dSlicedSpriteDimensionUpdater")]
[System.Reflection.Obfuscation(Exclude=true)]
[Serializable]
public class CSlicedSpriteDimensionUpdate : MonoBehaviour
{
    tk2dSlicedSprite m_Sprite;
    Color m_Color = new Color(1,0,1,0);

    Vector2 m_Dimensions = new Vector2(0,0);

    void Update()
    {
        if (null == m_Sprite)
        {
            m_Sprite = gameObject.GetComponent<tk2dSlicedSprite>();
            if (null != m_Sprite)
            {
                // Seeding from the sprite means no rebuild on the frame it is first found.
                m_Dimensions = m_Sprite.dimensions;
            }
        }

        if (null != m_Sprite)
        {
            if (m_Sprite.dimensions!=m_Dimensions)
            {
                m_Dimensions = m_Sprite.dimensions;
                // Writes the dimensions back before the vertex rebuild.
                m_Sprite.dimensions = m_Dimensions;
                m_Sprite.UpdateVertices();
            }
        }
    }
}
