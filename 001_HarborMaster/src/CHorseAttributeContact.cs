/*
 * Node contact holding a horse property value, registered with the contact factory.
 */
using UnityEngine;

[ContactFactoryAttribute("Horse Attribute Contact")]
public class CHorseAttributeContact : CGenericNodeContactValue<CRTypes.EHorseProperty> {}
