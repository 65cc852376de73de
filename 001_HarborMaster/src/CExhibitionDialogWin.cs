/*
 * Popup for a won exhibition that shows the localized title, the reward rows and, when present,
 * the optional reward rows, and plays a win sound. The parameters arrive through OnParams before
 * OnStart. OK syncs the main GUI's resource text and removes this logic.
 */
using UnityEngine;
using UnityEngine.UI;

using HorseFarm;
using HorseFarm.Exhibitions;
using Dralavia;
using CCMonoBehaviour;

public class CExhibitionDialogWin : CGuiLogicBase
{
    private CExhibitionWinLoseDialogParams m_Params;

    public CExhibitionDialogWin()
    {
        Scene = "DialogEventWin";
        IsPopup = true;
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        m_Params = (CExhibitionWinLoseDialogParams)_Params;
    }

    public override void OnStart()
    {
        base.OnStart();
        
        Text titleText = FindElement<Text>("TbMessage", true);
        titleText.text = CDralaviaLocaManager.GetInstance().Get(m_Params.exhibitionLink.Exhibition.TitleLocaId);

        CGuiResourceList rewardResList = FindElement<CGuiResourceList>("RewardResList", true);
        for (int i = 0; i < m_Params.reward.GetNumRows(); i++)
        {
            rewardResList.AddResourceIcon(m_Params.reward.GetRow(i));
        }

        CGuiResourceList optRewardResList = FindElement<CGuiResourceList>("OptRewardResList", true);
        // The optional reward may be null, which leaves its list empty; the main reward table
        // above has no such check.
        if (m_Params.optionalReward != null)
        {
            for (int i = 0; i < m_Params.optionalReward.GetNumRows(); i++)
            {
                optRewardResList.AddResourceIcon(m_Params.optionalReward.GetRow(i));
            }
        }

        CAudioManager.Instance.Play("sfx_event_win");
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        if (_EventIdentifier == "BtnOk")
        {
            // Resource texts are synced before the logic is removed, so the main GUI's resource
            // fields are refreshed as the popup closes.
            CMainGUI.Instance.SyncResourceTextFields();
            CLogicManager.Instance.RemoveLogic(this);
        }
    }
}
