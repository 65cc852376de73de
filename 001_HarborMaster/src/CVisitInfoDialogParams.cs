/*
 * Parameter object carrying the visits summary data the visit info dialog reads.
 */
using UnityEngine;

public class CVisitInfoDialogParams : CLogicParams
{
    public CSerializedVisitsSummaryData visitsData;

}
