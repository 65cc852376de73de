/*
 * Registers a stationary-entity contact under the factory label "Building Contact".
 */
using UnityEngine;


[ContactFactoryAttribute("Building Contact")]
public class CBuildingContact : CGenericNodeContactValue<CEntityStationary>
{
	public CBuildingContact() { }
}
