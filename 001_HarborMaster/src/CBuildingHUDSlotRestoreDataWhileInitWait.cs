/*
 * Plain data holder: two destination character references and a source-clearing flag defaulting
 * true.
 */
using HarborMaster.KPI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CBuildingHUDSlotRestoreDataWhileInitWait
{
    public CEntityCharacterCore DestinationChar = null;
    public CEntityCharacterCore DestinationCharAction = null;
    public bool ClearSourceChar = true;
}
