/*
 * Popup telling the player an exhibition was lost. It shows the exhibition's localized title and
 * the reward rows from its parameters, and plays a lose sound. OnParams must run before OnStart,
 * which reads m_Params. The OK button refreshes the main resource displays and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

using HorseFarm;
using HorseFarm.Exhibitions;
using Dralavia;
using CCMonoBehaviour;

public class CExhibitionDialogLose : CGuiLogicBase
{
    private CExhibitionWinLoseDialogParams m_Params;

    public CExhibitionDialogLose()
    {
        Scene = "DialogEventLose";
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
        // The reward table is read without a null check, so the params must always carry one.
        for (int i = 0; i < m_Params.reward.GetNumRows(); i++)
        {
            rewardResList.AddResourceIcon(m_Params.reward.GetRow(i));
        }

        CAudioManager.Instance.Play("sfx_event_lose");
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        if (_EventIdentifier == "BtnOk")
        {
            CMainGUI.Instance.SyncResourceTextFields();
            CLogicManager.Instance.RemoveLogic(this);
        }
    }
}
