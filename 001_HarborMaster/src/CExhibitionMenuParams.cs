/*
 * Carries the loading point that the exhibition menu uses as the building for every setup it
 * starts.
 */
using UnityEngine;


//----------------------------------------------------------------------------
public class CExhibitionMenuParams : CLogicParams
{
	public CEntityLoadingPoint loadingPoint;

    //------------------------------------------------------------------------
	public CExhibitionMenuParams(CEntityLoadingPoint _loadingPoint)
    {
		loadingPoint = _loadingPoint;
    }
}
