using UnityEngine;

/// <summary>
/// represents a progress bar using any UVMode and any VertMode. It works with both, gui assets
/// and 3d-meshes.
/// </summary>
public class CProgressBar
{
    /// <summary>
    /// initialize the bar using a mesh
    /// </summary>
    /// <param name='_Mesh'>
    /// Mesh to use.
    /// </param>
    /// <param name='_bInverse'>
    /// True, if the bar wold empty from right to left or 
    /// top to bottom, false if it empties from left to right
    /// or bottom to top.
    /// </param>
    /// <param name='_eUVMode'>
    /// UV mode.
    /// </param>
    /// <param name='_eVertMode'>
    /// Vert mode.
    /// </param>
    public void Init(Mesh _Mesh, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        m_bInverse = _bInverse;
        m_eVertMode = _eVertMode;
        m_eUVMode = _eUVMode;

        m_Mesh = _Mesh;

        PostInit();
    }

    /// <summary>
    /// initialize the bar using a sprite
    /// </summary>
    /// <param name='_Sprite'>
    /// Sprite.
    /// </param>
    /// <param name='_bInverse'>
    /// True, if the bar wold empty from right to left or 
    /// top to bottom, false if it empties from left to right
    /// or bottom to top.
    /// </param>
    /// <param name='_eUVMode'>
    /// UV mode.
    /// </param>
    /// <param name='_eVertMode'>
    /// Vert mode.
    /// </param>
    public void Init(tk2dSprite _Sprite, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        m_bInverse = _bInverse;
        m_eVertMode = _eVertMode;

        m_Bar = _Sprite;
        m_eUVMode = _eUVMode;

        PostInit();
    }

    /// <summary>
    /// Called after obtaining the mesh of the sprite. That is, after all 
    /// constructors or Init was called. We now need to determine the degrees which should be full. If in UV mode 
    /// we use autodetection, we can determine it by checking the uv array of the mesh
    /// </summary>
    private void PostInit()
    {
        //m_Mesh will only be null if this object has been created
        //via the Constructor without passing the sprite. In this
        //case the sprite width must be assigned to m_Mesh
        //After that m_OrigUVs or m_Mesh are not null anymore and
        //we never reach this part again for this object
        if (m_OrigUVs == null && m_Mesh == null && m_Bar != null && m_OrigUVs == null)
        {
            // A bar sprite without a MeshFilter cannot be driven; the error is logged and PostInit
            // returns before m_OrigUVs is set, so later SetValue calls will fail on the missing
            // arrays.
            MeshFilter bar_filter = m_Bar.gameObject.GetComponent<MeshFilter>();
            if (bar_filter != null)
            {
                // The MeshFilter's mesh is handed back to the sprite so that m_Bar.Mesh below
                // refers to this same instance.
                m_Bar.Mesh = bar_filter.mesh;
            }
            else
            {
                CDralaviaDebug.LogError("CCCLifeBar.PostInit failed for object: " + m_Bar.name);
                return;
            }

        }

        // The mesh overload of Init sets m_Mesh directly; the sprite overload takes it from the
        // sprite here.
        if (m_Mesh == null)
        {
            m_Mesh = m_Bar.Mesh;
        }

        // Copies of the UVs and vertices are kept so every SetValue call computes from the
        // untouched quad, not from the last shrunk one.
        m_OrigUVs = new Vector2[m_Mesh.uv.Length];
        m_Mesh.uv.CopyTo(m_OrigUVs, 0);
        //autodetection of UV-Mode. Only works on squared UVs
        if (m_eUVMode == EUVMode.GROW_AUTODETECT && m_OrigUVs.Length > 2)
        {
            //vertical growing can only be right to left
            if (m_eVertMode == EVertMode.GROW_LEFT_TO_RIGHT || m_eVertMode == EVertMode.GROW_RIGHT_TO_LEFT)
            {
                // Equal x on UV 0 and 1 means that edge runs vertically in UV space; the mode
                // picked from it depends on the vertex mode, which makes up for atlas sprites
                // stored rotated.
                if (Mathf.Approximately(m_OrigUVs[0].x, m_OrigUVs[1].x))
                    m_eUVMode = EUVMode.GROW_TOP_TO_BOTTOM;
                else
                    m_eUVMode = EUVMode.GROW_LEFT_TO_RIGHT;
            }
            else
            {
                if (Mathf.Approximately(m_OrigUVs[0].x, m_OrigUVs[1].x))
                    m_eUVMode = EUVMode.GROW_LEFT_TO_RIGHT;
                else
                    m_eUVMode = EUVMode.GROW_TOP_TO_BOTTOM;
            }
        }

        // Size is read from corners 0, 1 and 2, so the mesh needs at least three UVs and vertices.
        // For UVs 0=(0.2,0.5), 1=(0.2,0.7), 2=(0.6,0.5) this gives x=0.4 and y=0.2.
        m_UVSize.x = m_OrigUVs[2].x - m_OrigUVs[0].x;
        m_UVSize.y = m_OrigUVs[1].y - m_OrigUVs[0].y;

        //we now make sure, that this bar is a non-rotated one, that is, the UVs are not
        //rotated. For sprites in a tk2dSpriteAtlas this might be the case a some assets
        //are rotated to produce better atlases. We set the mesh back to the non-rotated
        //mode. The result will be a rotated bar!
        if (m_UVSize.x == 0 || m_UVSize.y == 0)
        {
            // A zero extent means the corners come in the other order (rotated atlas entry), so
            // the x and y extents are taken from the opposite corners.
            m_UVSize.x = m_OrigUVs[1].x - m_OrigUVs[0].x;
            m_UVSize.y = m_OrigUVs[2].y - m_OrigUVs[0].y;
        }

        m_OrigVerts = new Vector3[m_Mesh.vertices.Length];
        m_Mesh.vertices.CopyTo(m_OrigVerts, 0);

        // Vertex 1 lies to the right of vertex 0 and vertex 2 lies below it, so the y size is
        // measured from 0 down to 2.
        m_VertSize.x = m_OrigVerts[1].x - m_OrigVerts[0].x;
        m_VertSize.y = m_OrigVerts[0].y - m_OrigVerts[2].y;
    }

    /// <summary>
    /// Sets the value of the bar. This is a prozentual value which
    /// will be normalized using the specified borders. 
    /// That is, the bar will show e.g. 50% when the value is at
    /// 25% and we have normalized borders from 0.5-1
    /// </summary>
    /// <param name='_fValue'>
    /// _ f value.
    /// </param>
    public void SetValue(float _fValue)
    {
        // Example: borders 0 and 100 with a value of 25 give (25 - 0) / (100 - 0) = 0.25. Equal
        // borders give a division by zero.
        float fNewValue = _fValue - m_fMin;
        fNewValue /= (m_fMax - m_fMin);

        SetValueNormalized(fNewValue);
    }

    /// <summary>
    /// Sets the value of the bar. A value from 0-1 will
    /// be expected
    /// </summary>
    /// <param name='_fValue'>
    /// _ f value.
    /// </param>
    public void SetValueNormalized(float _fValue)
    {
        //the UV we need to apply is normalized in this point
        float fNewNormalizedUV = m_fMinNormalized + m_fDifNormalized * _fValue;

        //invert, if requested. This will work, because the bar is normalized to be
        //at 0-1 here
        if (m_bInverse)
        {
            fNewNormalizedUV = 1 - fNewNormalizedUV;
        }

        // The output is always four corners, whatever the length of the source mesh.
        Vector2[] aUVs = new Vector2[4];

        //GROW_AUTODETECT will be resolved into GROW_LEFT_TO_RIGHT or GROW_TOP_TO_BOTTOM 
        //in PostInit, so we don't need to take care about it here.
        //check both, UVs and VertMode
        switch (m_eUVMode)
        {
            case EUVMode.GROW_TOP_TO_BOTTOM:
                {
                    //different UVs-Order for some C-Border assets (Clockwise-Order with depending on type, gui or mesh), this is the wrong order of UVs
                    if (m_OrigUVs[0].y == m_OrigUVs[2].y)
                    {
                        aUVs[0] = m_OrigUVs[0];
                        aUVs[1] = new Vector2(m_OrigUVs[0].x + 0 * m_UVSize.x, m_OrigUVs[0].y + fNewNormalizedUV * m_UVSize.y);
                        aUVs[2] = m_OrigUVs[2];
                        aUVs[3] = new Vector2(m_OrigUVs[2].x + 0 * m_UVSize.x, m_OrigUVs[2].y + fNewNormalizedUV * m_UVSize.y);
                    }
                    else
                    {
                        aUVs[0] = m_OrigUVs[0];
                        aUVs[1] = m_OrigUVs[1];
                        aUVs[2] = new Vector2(m_OrigUVs[0].x + 0 * m_UVSize.x, m_OrigUVs[0].y + fNewNormalizedUV * m_UVSize.y);
                        aUVs[3] = new Vector2(m_OrigUVs[1].x + 0 * m_UVSize.x, m_OrigUVs[1].y + fNewNormalizedUV * m_UVSize.y);
                    }
                    break;
                }
            case EUVMode.GROW_LEFT_TO_RIGHT:
                {
                    if (m_OrigUVs[0].x == m_OrigUVs[1].x)
                    {
                        aUVs[0] = m_OrigUVs[0];
                        aUVs[1] = m_OrigUVs[1];
                        aUVs[2] = new Vector2(m_OrigUVs[0].x + fNewNormalizedUV * m_UVSize.x, m_OrigUVs[0].y + 0 * m_UVSize.y);
                        aUVs[3] = new Vector2(m_OrigUVs[1].x + fNewNormalizedUV * m_UVSize.x, m_OrigUVs[1].y + 0 * m_UVSize.y);
                    }
                    else
                    {
                        aUVs[0] = m_OrigUVs[0];
                        aUVs[1] = new Vector2(m_OrigUVs[0].x + fNewNormalizedUV * m_UVSize.x, m_OrigUVs[0].y + 0 * m_UVSize.y);
                        aUVs[2] = m_OrigUVs[2];
                        aUVs[3] = new Vector2(m_OrigUVs[2].x + fNewNormalizedUV * m_UVSize.x, m_OrigUVs[2].y + 0 * m_UVSize.y);

                    }
                    break;
                }
        }

        // If m_eUVMode still holds GROW_AUTODETECT here (autodetect is skipped when there are 2
        // UVs or fewer), neither case runs and every UV stays zero.
        m_Mesh.uv = aUVs;

        Vector3[] aVerts = new Vector3[4];
        // Right to left is driven like left to right; _bInverse of Init sets the direction.
        switch (m_eVertMode)
        {
            case EVertMode.GROW_LEFT_TO_RIGHT:
            case EVertMode.GROW_RIGHT_TO_LEFT:
                {
                    //yes, its generally slower to create new arrays and asssign in the meshes
                    //vertex, but no, we don't need m_OrigVerts anymore, so we can throw it away
                    //as we're driving the mesh now, not tk2d
                    aVerts[0] = m_OrigVerts[0];
                    // The geometry shrinks together with the UVs, so the texture is cut off rather
                    // than squashed.
                    aVerts[1] = new Vector2(m_OrigVerts[0].x + fNewNormalizedUV * m_VertSize.x, m_OrigVerts[0].y);
                    aVerts[2] = m_OrigVerts[2];
                    aVerts[3] = new Vector2(m_OrigVerts[2].x + fNewNormalizedUV * m_VertSize.x, m_OrigVerts[2].y);
                    break;
                }
            case EVertMode.GROW_BOTTOM_TO_TOP:
                {
                    aVerts[0] = m_OrigVerts[0];
                    aVerts[1] = m_OrigVerts[1];
                    // Vertex y decreases from row 0 to row 2, so filling subtracts the scaled
                    // height.
                    aVerts[2] = new Vector2(m_OrigVerts[0].x + 0 * m_VertSize.x, m_OrigVerts[0].y - fNewNormalizedUV * m_VertSize.y);
                    aVerts[3] = new Vector2(m_OrigVerts[1].x + 0 * m_VertSize.x, m_OrigVerts[1].y - fNewNormalizedUV * m_VertSize.y);
                    break;
                }
        }

        m_Mesh.vertices = aVerts;
    }

    /// <summary>
    /// Sets the value of the bar as span between min and max. Both values
    /// must range from 0-1
    /// </summary>
    /// <param name='_fValueMin'>
    /// _f value minimum.
    /// </param>
    /// <param name='_fValueMax'>
    /// _f value max.
    /// </param>
    public void SetValueNormalized(float _fValueMin, float _fValueMax)
    {
        //the UV we need to apply is normalized in this point
        float fNewNormalizedUV = m_fMinNormalized + m_fDifNormalized * _fValueMax;
        float fNewNormalizedUVMin = m_fMinNormalized + m_fDifNormalized * _fValueMin;

        //invert, if requested. This will work, because the bar is normalized to be
        //at 0-1 here
        if (m_bInverse)
        {
            fNewNormalizedUV = 1 - fNewNormalizedUV;
            fNewNormalizedUVMin = 1 - fNewNormalizedUVMin;
        }

        Vector2[] aUVs = new Vector2[4];

        //GROW_AUTODETECT will be resolved into GROW_LEFT_TO_RIGHT or GROW_TOP_TO_BOTTOM 
        //in PostInit, so we don't need to take care about it here.
        switch (m_eUVMode)
        {
            // Unlike the one-value overload, this case does not check the corner order; it always
            // builds from corners 0 and 2.
            case EUVMode.GROW_TOP_TO_BOTTOM:
                {
                    aUVs[0] = new Vector2(m_OrigUVs[0].x + 0 * m_UVSize.x, m_OrigUVs[0].y + fNewNormalizedUVMin * m_UVSize.y);
                    aUVs[1] = new Vector2(m_OrigUVs[0].x + 0 * m_UVSize.x, m_OrigUVs[0].y + fNewNormalizedUV * m_UVSize.y);
                    aUVs[2] = new Vector2(m_OrigUVs[2].x + 0 * m_UVSize.x, m_OrigUVs[2].y + fNewNormalizedUVMin * m_UVSize.y);
                    aUVs[3] = new Vector2(m_OrigUVs[2].x + 0 * m_UVSize.x, m_OrigUVs[2].y + fNewNormalizedUV * m_UVSize.y);

                    break;
                }
            case EUVMode.GROW_LEFT_TO_RIGHT:
                {
                    if (m_OrigUVs[0].x == m_OrigUVs[1].x)
                    {
                        aUVs[0] = new Vector2(m_OrigUVs[0].x + fNewNormalizedUVMin * m_UVSize.x, m_OrigUVs[0].y);
                        aUVs[1] = new Vector2(m_OrigUVs[1].x + fNewNormalizedUVMin * m_UVSize.x, m_OrigUVs[1].y);
                        aUVs[2] = new Vector2(m_OrigUVs[0].x + fNewNormalizedUV * m_UVSize.x, m_OrigUVs[0].y);
                        aUVs[3] = new Vector2(m_OrigUVs[1].x + fNewNormalizedUV * m_UVSize.x, m_OrigUVs[1].y);
                    }
                    else
                    {
                        aUVs[0] = new Vector2(m_OrigUVs[0].x + fNewNormalizedUVMin * m_UVSize.x, m_OrigUVs[0].y);
                        aUVs[1] = new Vector2(m_OrigUVs[0].x + fNewNormalizedUV * m_UVSize.x, m_OrigUVs[0].y);
                        aUVs[2] = new Vector2(m_OrigUVs[2].x + fNewNormalizedUVMin * m_UVSize.x, m_OrigUVs[2].y);
                        aUVs[3] = new Vector2(m_OrigUVs[2].x + fNewNormalizedUV * m_UVSize.x, m_OrigUVs[2].y);
                    }

                    break;
                }
        }

        m_Mesh.uv = aUVs;

        Vector3[] aVerts = new Vector3[4];
        switch (m_eVertMode)
        {
            case EVertMode.GROW_LEFT_TO_RIGHT:
            case EVertMode.GROW_RIGHT_TO_LEFT:
                {
                    //yes, its generally slower to create new arrays and asssign in the meshes
                    //vertex, but no, we don't need m_OrigVerts anymore, so we can throw it away
                    //as we're driving the mesh now, not tk2d

                    aVerts[0] = new Vector2(m_OrigVerts[0].x + fNewNormalizedUVMin * m_VertSize.x, m_OrigVerts[0].y);
                    aVerts[1] = new Vector2(m_OrigVerts[0].x + fNewNormalizedUV * m_VertSize.x, m_OrigVerts[0].y);
                    aVerts[2] = new Vector2(m_OrigVerts[2].x + fNewNormalizedUVMin * m_VertSize.x, m_OrigVerts[2].y);
                    aVerts[3] = new Vector2(m_OrigVerts[2].x + fNewNormalizedUV * m_VertSize.x, m_OrigVerts[2].y);
                    break;
                }
            case EVertMode.GROW_BOTTOM_TO_TOP:
                {
                    aVerts[0] = new Vector2(m_OrigVerts[0].x + 0 * m_VertSize.x, m_OrigVerts[0].y - fNewNormalizedUVMin * m_VertSize.y);
                    aVerts[1] = new Vector2(m_OrigVerts[1].x + 0 * m_VertSize.x, m_OrigVerts[1].y - fNewNormalizedUVMin * m_VertSize.y);
                    aVerts[2] = new Vector2(m_OrigVerts[0].x + 0 * m_VertSize.x, m_OrigVerts[0].y - fNewNormalizedUV * m_VertSize.y);
                    aVerts[3] = new Vector2(m_OrigVerts[1].x + 0 * m_VertSize.x, m_OrigVerts[1].y - fNewNormalizedUV * m_VertSize.y);

                    break;
                }
        }

        m_Mesh.vertices = aVerts;
    }

    /// <summary>
    /// Sets the minimum and maximum borders. This is for 
    /// GUI assets where the C-border might use only the 
    /// 50% 100% area of the sprite and we want all values to
    /// be 0-1.
    /// Default is 0-1
    /// </summary>
    /// <param name='_fMin'>
    /// _f minimum.
    /// </param>
    /// <param name='_fMax'>
    /// _f max.
    /// </param>
    public void SetNormalizedBorders(float _fMin, float _fMax)
    {
        // No check that min is below max; a negative difference makes the bar fill the opposite
        // way.
        m_fMinNormalized = _fMin;
        m_fMaxNormalized = _fMax;
        m_fDifNormalized = m_fMaxNormalized - m_fMinNormalized;
    }

    /// <summary>
    /// Sets the minimum and maximum border, non normalized value
    /// e.g. 0-10000 or -50-100
    /// </summary>
    /// <param name='_fMin'>
    /// _f minimum.
    /// </param>
    /// <param name='_fMax'>
    /// _f max.
    /// </param>
    public void SetBorders(float _fMin, float _fMax)
    {
        m_fMin = _fMin;
        m_fMax = _fMax;
        // m_fDif is computed from the normalized borders, not from _fMin and _fMax, and SetValue
        // does not read it.
        m_fDif = m_fMaxNormalized - m_fMinNormalized;
    }

    /// <summary>
    /// min and max of the bar according to the 
    /// UV coords. 0 and 1 on the uv border would
    /// mean the bar is full everytime
    /// for CBorder-Assets we wont't want this, so we
    /// normalize between this values.
    /// _fMinNormalized must be smaller than _fMaxNormalized
    /// I.e. 0.25 and 0.5 would be the second quarter of a 
    /// cbordersprite.
    /// If you dont use a CBorder-Sprite, leave to standard
    /// </summary>
    protected float m_fMinNormalized;
    protected float m_fMaxNormalized = 1.0f;
    protected float m_fDifNormalized = 1.0f;

    /// <summary>
    /// min and max of the value used for the bar
    /// that is, the bar will show 0% at min and 100% at 
    /// max. This values dont need to be normalized. 
    /// E.g. use SetValue(_fValue) with _fValue = 0-10000
    /// It needs to be the same values as in Set(Max)HealthAmount
    /// for all health bars. Will be (0 * normalized min and 10000 * normalized max)
    /// </summary>
    protected float m_fMin;
    protected float m_fMax = 100;
    protected float m_fDif = 100;

    protected Vector2[] m_OrigUVs;
    protected Vector3[] m_OrigVerts;

    protected Vector2 m_UVSize;
    protected Vector2 m_VertSize;

    protected bool m_bInverse = false;

    protected EUVMode m_eUVMode;
    protected EVertMode m_eVertMode;

    protected Mesh m_Mesh;
    protected tk2dSprite m_Bar;
}
