/*
 * Carries the setup data, the starting category and an optional close callback into
 * CExhibitionEquipmentMenu, which reads them in OnParams; Show overwrites m_InitialCategory.
 */
using System;

using Dralavia;
using UnityEngine;

using HorseFarm.Exhibitions;

public class CExhibitionEquipmentMenuParams : CLogicParams
{
    public CExhibitionEquipmentMenuParams(CExhibitionSetupData _setupData, EExhibitionAssignCategory _categ)
    {
        m_SetupData = _setupData;
        m_InitialCategory = _categ;
    }

    public CExhibitionSetupData m_SetupData;
    public EExhibitionAssignCategory m_InitialCategory;

    public CDralaviaGenericDelegate<System.Action> delegateMenuClosed;
}
