/*
 * Generic node contact for an ENewsType value, named News Type Contact by its factory attribute.
 */
using UnityEngine;

[ContactFactory("News Type Contact")]
public class CNewsTypeContact : CGenericNodeContactValue<ENewsType>
{

}
