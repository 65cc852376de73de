/*
 * A sell screen that shows each row of the cost table from its params as a resource icon.
 */
using UnityEngine;
using HarborMaster;

class CSellDialog : CDialog {
    
	CSellDialogParams		m_Params				= null;
    CCMonoBehaviour.CGuiResourceList m_costResList           = null;

    public CSellDialog() {
		Scene = "SellDialog";
        IsPopup = false;
	}

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        // A params object of any other type leaves m_Params null.
        m_Params = _Params as CSellDialogParams;
    }

	public override void OnStart()
    {
        base.OnStart();

        m_costResList = FindElement<CCMonoBehaviour.CGuiResourceList>("CostResList", true);
        CDralaviaDebug.Assert(m_costResList != null, "CostResList not found.");

        // OnParams must already have supplied a CSellDialogParams with a cost table; otherwise
        // OnStart throws before any icons are drawn.
        if (m_Params.m_CostTable == null)
        {
            throw new GameLogicException("No CostTable defined !");
        }
        InitCost(ref m_Params.m_CostTable);
    }

    void InitCost(ref CResourceTable _costTable)
    {
        // Clearing first keeps repeated calls from stacking icons; rows are then added in table
        // order.
        m_costResList.ClearResourceList();

        if (_costTable != null)
        {
            for (int i = 0; i < _costTable.GetNumRows(); i++)
            {
                CResourceTable.CTableRow row = _costTable.GetRow(i);
                m_costResList.AddResourceIcon(row);
            }
        }
    }
}
