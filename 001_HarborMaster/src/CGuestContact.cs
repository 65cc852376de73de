/*
 * Generic node contact value over CEntityHuman, tagged "Guest Contact"; no members.
 */
using UnityEngine;

[ContactFactory("Guest Contact")]
public class CGuestContact : CGenericNodeContactValue<CEntityHuman> {

}
