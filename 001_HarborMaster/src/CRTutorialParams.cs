/*
 * Logic parameters carrying a single integer text ID field, zero by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class CRTutorialParams : CLogicParams
{
    public int textLocaID = 0;
}
