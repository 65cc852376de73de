/*
 * Controls one sidebar button that CPremiumPackagesBar creates from button data. On init it takes
 * the sprite from the root's CSpriteRefStorage when a SpriteId is set, loads the picture
 * asynchronously into the INFO_NEW image, and animates only item package buttons. Clicking first
 * notifies the manager, which passes the data to delegate listeners such as the click event node,
 * then runs the data's own callback with its UserData.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller for Premium Packages Bar Buttons.
/// </summary>
public class CPremiumPackagesBarButton : CGuiLogicComponent
{
    #region Constructor
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="_data"></param>
    public CPremiumPackagesBarButton(CPremiumPackagesBarButtonData _data)
    {
        m_data = _data;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Accessor to data.
    /// </summary>
    public CPremiumPackagesBarButtonData Data
    {
        get { return m_data; }
    }
    #endregion

    #region GuiLogic Overrides
    /// <summary>
    /// Called once all gui elements are available.
    /// </summary>
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        CSpriteRefStorage spriteStorage = RootElement.GetComponent<CSpriteRefStorage>();
        CDralaviaDebug.Assert(spriteStorage != null);

        // Without a SpriteId the holder's picture is left as set by whoever built the data.
        if (!string.IsNullOrEmpty(m_data.SpriteId))
        {
            m_data.Sprite.PictureSprite = spriteStorage.GetSprite(m_data.SpriteId); 
        }

        image = FindElement<Image>("INFO_NEW");
        // The image is assigned only when the load succeeds; on failure it keeps the template's
        // sprite.
        m_data.Sprite.GetPictureAsync((Texture _texture, bool _bSuccess) =>
        {
            if (_bSuccess)
            {
                image.sprite = m_data.Sprite.GetOrCreateSprite();
            }
        });

        Button button = FindElement<Button>("Button");
        button.onClick.AddListener(OnButtonClicked);
        Animator animator = button.GetComponent<Animator>();
        // Only ITEM_PACKAGES buttons animate.
        animator.enabled = (m_data.CategoryId == EPremiumPackagesBarButtonCategory.ITEM_PACKAGES);

        stars = FindTransform("Stars").gameObject;
        GameObject background = FindTransform("ButtonBG").gameObject;

        // Stars and background appear only for buttons whose picture URL contains
        // Icon_Firstpayment.
        showStars = m_data.Sprite.PictureUrl.Contains("Icon_Firstpayment");
        stars.SetActive(showStars);
        background.SetActive(showStars);
    }

    /// <summary>
    /// Is the button was clicked it will be forwarded to the manager.
    /// </summary>
    private void OnButtonClicked()
    {
        // Listeners are notified before the callback, so they receive every click even when no
        // callback is set.
        CPremiumPackageManager.Instance.NotifyPackagesBarButtonPressed(m_data);
        if (m_data.Callback != null)
            m_data.Callback(m_data.UserData);
    }

    public override void OnUpdate()
    {
        if(showStars)
        {
            // While the image is fully transparent, the stars are hidden with it.
            if(image.color.a == 0)
            {
                stars.SetActive(false);
            }
            else
            {
                stars.SetActive(true);
            }
        }
    }
    #endregion

    #region Private Members
    /// <summary>
    /// The button's linked data.
    /// </summary>
    private CPremiumPackagesBarButtonData m_data;
    private GameObject stars;
    private Image image;
    private bool showStars;
    #endregion
}
