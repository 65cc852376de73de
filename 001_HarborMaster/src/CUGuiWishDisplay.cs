/*
 * Shows at most one wish indicator for a horse. It first hides every part and the root, then picks
 * one icon group from the horse's wish state. The root is shown only if a wish id of zero or more
 * was found. A wish linked to a building takes precedence and uses an id derived from that
 * building. Otherwise production wishes use the action or product group, and building wishes use
 * the building group. UpdateIcon fills the shared wish icon, and each group is shown only when
 * that succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using HarborMaster;
using HarborMaster.KPI;

//-------------------------------------------------------------------------
public class CUGuiWishDisplay : MonoBehaviour
{
    public Image m_IconWish;

    public Image m_wishAction;
    public CUGuiImageSwitcher m_wishProduct;
    public CUGuiImageSwitcher m_wishBuilding;

    //-------------------------------------------------------------------------
    public void UpdateWishIcon(CEntityHorse _horse)
	{
        if (m_wishAction != null)
        {
            m_wishAction.gameObject.SetActive(false);
        }
        if (m_wishProduct != null)
        {
            m_wishProduct.gameObject.SetActive(false);
        }
        if (m_wishBuilding != null)
        {
            m_wishBuilding.gameObject.SetActive(false);
        }

        if (m_IconWish != null)
        {
            m_IconWish.gameObject.SetActive(false);
        }
        gameObject.SetActive(false);

        // -1 means no wish; a null horse keeps this value, so the whole display stays hidden.
        int wishId = -1;

        if (_horse != null)
        {
            wishId = _horse.WishId;
        }


        if (_horse != null)
        {
            if (_horse.WishLinkUID != -1)
            {
                CWishLink wishLink = CCharacterManager.Instance.GetWishlinkByUID(_horse.WishLinkUID);
                if (wishLink != null)
                {
                    CEntityStationaryWithSlots building = CEntityManager.Instance.GetEntityByUID(wishLink.BuildingId) as CEntityStationaryWithSlots;
                    if (building != null)
                    {
                        // The building's id replaces the horse's own WishId. If its icon can't be
                        // shown, this value is kept for the checks below and for the final
                        // visibility.
                        wishId = CCharacterWishManager.Instance.CalcBuildingWishId(building.DescriptionContainer.Id);
                        if ((m_wishAction != null) && UpdateIcon(wishId))
                        {
                            m_wishAction.gameObject.SetActive(true);
                            gameObject.SetActive(wishId >= 0);
                            return;
                        }
                    }
                }
            }


            if (_horse.IsWishProduction)
            {
                if (_horse.IsVirtualBirthdayWish)
                {
                    if ((m_wishAction != null) && UpdateIcon(wishId))
                    {
                        m_wishAction.gameObject.SetActive(true);
                        gameObject.SetActive(wishId >= 0);
                    }
                } else if ((m_wishProduct != null) && UpdateIcon(wishId))
                {
                    // Image 0 is used when the current wish is grantable, image 1 when it is not.
                    m_wishProduct.SwitchImage(_horse.IsCurrentWishGrantable() ? 0 : 1);
                    m_wishProduct.gameObject.SetActive(true);
                }
            } else if (_horse.IsWishBuilding && (m_wishBuilding != null) && UpdateIcon(wishId))
            {
                m_wishBuilding.SwitchImage(_horse.IsCurrentWishGrantable() ? 0 : 1);
                m_wishBuilding.gameObject.SetActive(true);
            }
        }

        // Reached whenever no early return happened. For example, a horse with WishId 4 but no
        // matching icon name still shows the root, with every icon group hidden.
        gameObject.SetActive(wishId >= 0);
    }

    /// <summary>
    /// Sets the shared wish sprite from the icon name of _wishId, shows it and returns true. With
    /// no icon image, a negative id or an empty icon name, it hides the icon (if present) and
    /// returns false, so callers leave their group hidden.
    /// </summary>
    private bool UpdateIcon(int _wishId)
    {
        if (m_IconWish == null)
        {
            return false;
        }
        if (_wishId >= 0)
        {
            string iconName = CCharacterWishManager.Instance.GetIconNameCore(_wishId);
            if (!string.IsNullOrEmpty(iconName))
            {
                m_IconWish.sprite = CWishSpriteInfo.Instance.GetSpriteByName(iconName);
                m_IconWish.gameObject.SetActive(true);
                return true;
            }
        }
        m_IconWish.gameObject.SetActive(false);
        return false;
    }
}
