using UnityEngine.UI;


//##################################################################
/// <summary>
/// \brief Slot state: Represents a horse with an available wishLink in the accommodation.
/// ##################################################################
public class CSlotStatePanelAccomodationHorseWishAvailable : CSlotStatePanelAccomodationHorseWishNotAvailable
{
    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelAccomodationHorseWishAvailable()
    {
    }
}
