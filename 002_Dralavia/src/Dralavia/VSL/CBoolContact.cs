/*
 * Registers a bool-valued node contact under the factory name Bool Contact.
 */
#region Using directives


#endregion Using directives

namespace Dralavia.VSL
{
    [ContactFactory("Bool Contact")]
    public class CBoolContact : CGenericNodeContactValue<bool>
    {
    }
}
