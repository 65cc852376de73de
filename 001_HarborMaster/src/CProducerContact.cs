/*
 * Declares a contact, tagged "Producer Contact" for the contact factory, whose node value is a
 * CRProducerBase.
 */
using Dralavia;
using Dralavia.Xml;

[ContactFactoryAttribute("Producer Contact")]
public class CProducerContact: CGenericNodeContactValue<CRProducerBase> 
{
}
