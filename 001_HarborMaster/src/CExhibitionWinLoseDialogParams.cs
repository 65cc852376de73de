/*
 * Parameters for a win or lose dialog: the exhibition link and its reward table; optionalReward
 * stays null unless it is assigned after construction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


using Dralavia;
using HorseFarm.Exhibitions;

public class CExhibitionWinLoseDialogParams : CLogicParams
{

    public CExhibitionLink exhibitionLink;
    public CResourceTable reward;
    public CResourceTable optionalReward;

    public CExhibitionWinLoseDialogParams(CExhibitionLink _exhibitionLink, CResourceTable _reward)
    {
        exhibitionLink = _exhibitionLink;
        reward = _reward;
    }
}
