using UnityEngine;

/// <summary>
/// Extends the CProgressbar will providing 
/// features to get show/hide the bar and the
/// background together
/// </summary>
public class CProgressBarWithBG : CProgressBar
{

    /// <summary>
    /// initialize the bar using a guiimage as bar 
    /// and a gui-background
    /// </summary>
    /// <param name='_Background'>
    /// Background image.
    /// </param>
    /// <param name='_BarMesh'>
    /// Bar mesh.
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
    public void Init(CGuiImage _Background, Mesh _BarMesh, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        m_BackgroundImage = _Background;
        Init(_BarMesh, _bInverse, _eUVMode, _eVertMode);
    }

    /// <summary>
    /// initialize the bar using a tk2dsprite as bar 
    /// and a tk2dsprite-background
    /// </summary>
    /// <param name='_Background'>
    /// Background image.
    /// </param>
    /// <param name='_BarSprite'>
    /// Bar sprite.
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
    public void Init(CGuiImage _Background, tk2dSprite _BarSprite, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        m_BackgroundImage = _Background;
        Init(_BarSprite, _bInverse, _eUVMode, _eVertMode);
    }

    /// <summary>
    /// initialize the bar using a GUIImage as bar 
    /// and a GUIImage-background
    /// </summary>
    /// <param name='_Background'>
    /// Background image.
    /// </param>
    /// <param name='_BarSprite'>
    /// Bar sprite.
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
    public void Init(CGuiImage _Background, CGuiImage _BarSprite, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        //dont want to take care about dynamic resizes for C and CBorder-Assets. This is overkill alright right now at this point
        if (_BarSprite as CGuiImageSliced != null)
        {
            CDralaviaDebug.LogError("CProgressBarWithBG only works with guiimages not with guiimagesliced as progressbar-sprite!!!");
        }

        m_BackgroundImage = _Background;

        // The bar is driven through the image's tk2d sprite, so a CGuiImage with no sprite has no
        // mesh to fill.
        Init(_BarSprite.Sprite, _bInverse, _eUVMode, _eVertMode);
    }

    /// <summary>
    /// initialize the bar using a tk2dBaseSprite as bar 
    /// and a tk2dBaseSprite-background
    /// </summary>
    /// <param name='_Background'>
    /// Background image.
    /// </param>
    /// <param name='_BarSprite'>
    /// Bar sprite.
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
    public void Init(tk2dBaseSprite _Background, tk2dSprite _BarSprite, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        m_BackgroundSprite = _Background;
        Init(_BarSprite, _bInverse, _eUVMode, _eVertMode);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the foreground amd
    /// background is currently visible. Uses _ActiveRender
    /// property when using monohebaviours and enabled/disabled
    /// when using tk2dsprites
    /// </summary>
    /// <value>
    /// <c>true</c> if visible; otherwise, <c>false</c>.
    /// </value>
    public bool Visible
    {
        get
        {
            // Visibility is read from the background only. Without a background it reads false,
            // and the setter then changes nothing.
            if (m_BackgroundImage)
                return m_BackgroundImage.RenderActive;
            else if (m_BackgroundSprite)
                return m_BackgroundSprite.GetComponent<Renderer>().enabled;
            else
                return false;
        }
        set
        {
            if (m_BackgroundImage)
            {
                m_BackgroundImage.RenderActive = value;
                // The GUI-image path switches only the background; the bar mesh is left as it is.
                m_BackgroundImage.Enabled = value;
            }
            else if (m_BackgroundSprite)
            {
                m_BackgroundSprite.GetComponent<Renderer>().enabled = value;

                if (m_Bar != null)
                {
                    // For tk2d backgrounds the bar renderer is switched together with the
                    // background.
                    m_Bar.GetComponent<Renderer>().enabled = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets the transform of the background. Might be 
    /// null, if none was assigned
    /// </summary>
    /// <value>
    /// The transform.
    /// </value>
    public Transform Transform
    {
        get
        {
            if (m_BackgroundImage != null)
                return m_BackgroundImage.transform;
            else if (m_BackgroundSprite)
                return m_BackgroundSprite.transform;
            else
                return null;
        }
    }

    public CGuiImage BackgroundImage
    {
        get { return m_BackgroundImage; }
        set { m_BackgroundImage = value; }
    }
    /// <summary>
    /// background 
    /// </summary>
    private CGuiImage m_BackgroundImage;
    private tk2dBaseSprite m_BackgroundSprite;
}
