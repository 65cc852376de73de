using System;

/// <summary>
/// Sidebar Button category.
/// </summary>
public enum EPremiumPackagesBarButtonCategory
{
    /// <summary>
    /// Buttons are used for infopages.
    /// </summary>
    INFOPAGE_LINKS,
    ICONIZED_NEWS = INFOPAGE_LINKS,
    /// <summary>
    /// Buttons will implicitly use the Premium Package/Starter Pack implementation
    /// to handle any button press event.
    /// </summary>
    ITEM_PACKAGES
}

/// <summary>
/// Indicator data class for Sidebar Buttons.
/// 
/// Will populate the in-game Sidebar.
/// </summary>
public class CPremiumPackagesBarButtonData
{
    /// <summary>
    /// Sidebar Context Id, determined by who created us.
    /// </summary>
    public EPremiumPackagesBarButtonCategory CategoryId;
    /// <summary>
    /// Sprite To be displayed in the Sidebar.
    /// 
    /// Will be downloaded lazily.
    /// </summary>
    public CAsyncTextureHolder Sprite = new CAsyncTextureHolder();
    /// <summary>
    /// Sprite compound id.
    /// </summary>
    public String SpriteId = string.Empty;
    /// <summary>
    /// Tag of this infomation
    /// Tags are used for sorting
    /// </summary>
    public String Tag = string.Empty;
    /// <summary>
    /// Callback invoked when the button is clicked.
    /// </summary>
    public Action<object> Callback;
    /// <summary>
    /// User Data to be returned in the click callback. Main usages would be identifying the actual link to be called.
    /// </summary>
    public object UserData;

}
