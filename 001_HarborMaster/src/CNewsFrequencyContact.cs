/*
 * Generic node contact for an ENewsFrequency value, named News Frequency Contact by its factory
 * attribute.
 */
using UnityEngine;

[ContactFactory( "News Frequency Contact" )]
public class CNewsFrequencyContact: CGenericNodeContactValue<ENewsFrequency>
{
}
