/*
 * Node contact value that holds an entity and is registered with the contact factory by name.
 */
using HarborMaster.KPI;

[ContactFactory("Entity Contact")]
public class CEntityContact : CGenericNodeContactValue<CEntity>
{
    public CEntityContact()
        : base()
    {
    }
}
