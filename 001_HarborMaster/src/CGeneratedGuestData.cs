/// <summary>
/// Generated values for one guest.
/// </summary>
public class CGeneratedGuestData
{
    public int Level;                   // The actual level of the guest
    public int WishBudget;              // Wish budget in coins

}
