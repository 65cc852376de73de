using UnityEngine;

[ExecuteInEditMode]
public class CGuiImage : CGuiElement
{
    protected tk2dBaseSprite m_Sprite;

    /// <summary>
    /// Returns the tk2dSprite
    /// </summary>
    /// <value>The sprite.</value>
    public tk2dSprite Sprite
    {
        get
        {
            if (m_Sprite == null)
            {
                m_Sprite = gameObject.GetComponent<tk2dSprite>();
            }
            // Returns null if m_Sprite holds another sprite type, for example a sliced sprite.
            return m_Sprite as tk2dSprite;
        }
        set
        {
            m_Sprite = value;
        }
    }

    /// <summary>
    /// Recalculates the size from set sprite.
    /// 
    /// </summary>
    public void RecalculateSize()
    {
        if (m_Sprite)
        {
            bool bNormal = true;
            // Non-legacy sliced sprites report their size directly through dimensions; legacy ones
            // fall back to the mesh measurement.
            if (m_Sprite is tk2dSlicedSprite)
            {
                tk2dSlicedSprite slicedSprite = m_Sprite as tk2dSlicedSprite;
                if (!slicedSprite.legacyMode)
                {
                    bNormal = false;
                    Size = slicedSprite.dimensions;
                }
            }
            if (bNormal)
            {
                tk2dSpriteDefinition spriteDefinition = m_Sprite.collection.spriteDefinitions[m_Sprite.spriteId];
                if (spriteDefinition != null)
                {
                    // Width is taken from vertex 1 minus vertex 0 and height from vertex 2 minus
                    // vertex 1, scaled by the sprite scale.
                    if (spriteDefinition.positions.Length >= 4)
                    {
                        Size = new Vector2((spriteDefinition.positions[1].x - spriteDefinition.positions[0].x) * m_Sprite.scale.x, (spriteDefinition.positions[2].y - spriteDefinition.positions[1].y) * m_Sprite.scale.y);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Instancing shared mesh of Image
    /// </summary>
    public void InstantiateMesh()
    {
        // Gives this object its own mesh copy so vertex edits do not change other users of the
        // shared mesh.
        GetComponent<MeshFilter>().mesh = Instantiate(GetComponent<MeshFilter>().sharedMesh) as Mesh;
    }

    #region methods

    /// <summary>
    /// Adds a private sprite component if no sprite is set
    /// </summary>
    public override void Start()
    {
        // guarantee right settings
        CheckAndAddComponent();
        // The sprite component must exist before base.Start runs OnResize and the vertex update.
        base.Start();
    }

    /// <summary>
    /// Checks the and add component.
    /// </summary>
    protected virtual void CheckAndAddComponent()
    {
        m_Sprite = gameObject.GetComponent<tk2dSprite>();
        if (!m_Sprite)
        {
            m_Sprite = gameObject.AddComponent<tk2dSprite>();
        }
    }

    #endregion methods

    #region transfromation

    /// <summary>
    /// Scales to Horizontal size.
    /// </summary>
    /// <param name="_fSizeH">The New size to set.</param>
    public void ScaleToHSize(float _fSizeH)
    {
        RecalculateSize();

        // Example: a measured width of 50 and a target of 100 gives 2, doubling both axes of the
        // sprite scale to keep the aspect ratio.
        float fMultiplier = _fSizeH / m_vSize.x;
        // Both sizes are updated because the scale changes on both axes.
        m_Sprite.scale *= fMultiplier;
        Vector2 vSize = Size;
        vSize *= fMultiplier;
        Size = vSize;
    }


    /// <summary>
    /// Scales to vertical size.
    /// </summary>
    /// <param name="_fSizeV">The new size to set.</param>
    public void ScaleToVSize(float _fSizeV)
    {
        RecalculateSize();

        float fMultiplier = _fSizeV / m_vSize.y;
        m_Sprite.scale *= fMultiplier;
        Vector2 vSize = Size;
        vSize *= fMultiplier;
        Size = vSize;
    }

    /// <summary>
    /// Scales to size.
    /// </summary>
    /// <param name="_NewSize">The new size to set.</param>
    public void ScaleToSize(Vector2 _NewSize)
    {
        RecalculateSize();

        // A measured size of zero makes these multipliers infinite or NaN.
        float HMultiplier = _NewSize.x / m_vSize.x;
        float VMultiplier = _NewSize.y / m_vSize.y;

        Vector3 vScale = m_Sprite.scale;
        vScale.x *= HMultiplier;
        vScale.y *= VMultiplier;

        m_Sprite.scale = vScale;
        Size = _NewSize;
    }

    /// <summary>
    /// Scales to size.
    /// </summary>
    /// <param name="_fSizeX">The new horizontal size.</param>
    /// <param name="_fSizeY">The new vertical size.</param>
    public void ScaleToSize(float _fSizeX, float _fSizeY)
    {
        ScaleToSize(new Vector2(_fSizeX, _fSizeY));
    }

    #endregion transfromation

    #region gui_behavior

    /// <summary>
    /// Overrides vertices to set anchor and update vertices
    /// </summary>
    public override void UpdateVertices()
    {
        if (m_Sprite)
        {
            // Set Anchor 
            m_Sprite.AnchorOffset = GetRelativeAnchor();
            // The anchor is divided by the sprite scale because the sprite applies its scale to
            // the offset; example: anchor 50 at scale 2 becomes 25.
            m_Sprite.AnchorOffset = new Vector3(m_Sprite.AnchorOffset.x / m_Sprite.scale.x, m_Sprite.AnchorOffset.y / m_Sprite.scale.y, m_Sprite.AnchorOffset.z / m_Sprite.scale.z);
            m_Sprite.UpdateVertices();
        }
    }
    #endregion gui_behavior
}
