using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents an available visitor's wish in the accommodation.
/// ##################################################################
public class CSlotStatePanelAccomodationVisitorWishAvailable : CSlotStatePanelAccomodationVisitorWishNotAvailable
{
    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelAccomodationVisitorWishAvailable()
    {
    }
}
