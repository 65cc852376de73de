//-----------------------------------------------------------------------
// CRUpgradeDialog.cs
//-----------------------------------------------------------------------
using SimpleJSON;

internal class CRUpgradeDialog : CRBuyDialog
{
    protected override void PrepareResult(bool b)
    {
		// Packs the dialog outcome with the entity and target stage from the parameters.
		// m_Parameters must be an UpgradeStageParams; otherwise the as-cast gives null and reading
		// its fields throws.
		UpgradeResult Result = new UpgradeResult();
		Result.m_Successfull = b;
		Result.Entity = (m_Parameters as UpgradeStageParams).m_Entity;
		Result.newStage = (m_Parameters as UpgradeStageParams).newStage;
		base.Result = Result;
    }
}
