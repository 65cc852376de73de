using UnityEngine;


/// <summary>
/// CGuiImageSliced Class provides functionality for sliced gui sprite elements
/// </summary>
public class CGuiImageSliced : CGuiImage
{
    /// <summary>
    /// Gets or sets the sliced sprite.
    /// </summary>
    /// <value>The sliced sprite.</value>
    public tk2dSlicedSprite SlicedSprite
    {
        get
        {
            if (m_Sprite == null)
            {
                m_Sprite = gameObject.GetComponent<tk2dSlicedSprite>();
            }
            return m_Sprite as tk2dSlicedSprite;
        }
        set
        {
            m_Sprite = value;
        }
    }

    /// <summary>
    /// Checks for a sliced sprite component and adds one if missing.
    /// </summary>
    protected override void CheckAndAddComponent()
    {
        // A sprite added here starts with legacy mode off so RecalculateSize reads dimensions
        // instead of the mesh.
        m_Sprite = gameObject.GetComponent<tk2dSlicedSprite>();
        if (m_Sprite == null)
        {
            tk2dSlicedSprite slicedSprite = gameObject.AddComponent<tk2dSlicedSprite>();
            // guarantte that legacy mode is off
            slicedSprite.legacyMode = false;
            m_Sprite = slicedSprite;
        }
    }

    #region gui_behavior
    /// <summary>
    /// Updates the vertices.
    /// </summary>
    public override void UpdateVertices()
    {
        if (m_Sprite != null)
        {
            // Set Anchor
            m_Sprite.AnchorOffset = GetRelativeAnchor();
            m_Sprite.AnchorOffset = new Vector3(m_Sprite.AnchorOffset.x / m_Sprite.scale.x, m_Sprite.AnchorOffset.y / m_Sprite.scale.y, m_Sprite.AnchorOffset.z / m_Sprite.scale.z);
            m_Sprite.UpdateVertices();
        }
    }
    #endregion gui_behavior

    /// <summary>
    /// Sets the dimensions.
    /// </summary>
    /// <param name="_NewSize">The new size.</param>
    public void SetDimensions(Vector3 _NewSize)
    {
        // Legacy sliced sprites are sized through scale; otherwise the dimensions are set directly
        // and the sprite scale is left unchanged.
        if (SlicedSprite.legacyMode)
        {
            ScaleToSize(_NewSize);
        }
        else
        {
            Size = _NewSize;
            SlicedSprite.dimensions = _NewSize;
            UpdateVertices();
        }
    }
}
