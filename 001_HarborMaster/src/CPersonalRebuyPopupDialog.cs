/*
 * Shows a non-popup reminder for a personal entity with its portrait, localized name and rebuy
 * duration. Declining, closing or clicking the darkener closes the dialog and removes the entity.
 * OK starts a buy chain with a copy of the rebuy cost, forwards the result to the entity, and
 * removes the entity only if the purchase was not confirmed. Every close path clears the entity
 * reference, removes this logic and resets the open rebuy request on CEntityPersonal.
 */
using UnityEngine;
using UnityEngine.UI;

class CPersonalRebuyPopupDialog : CDialog
{
    private CPersonalRebuyPopupDialogParam m_Params = null;

    public CPersonalRebuyPopupDialog()
        : base()
    {
        Scene = "DialogPersonalReminder";
        IsPopup = false;
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        m_Params = _Params as CPersonalRebuyPopupDialogParam;
    }

    public override void OnStart()
    {
        base.OnStart();
		GameObject costBG = GameObject.Find("BG_Costs");
        InitPersonal();
        InitTime();
        
    }

    private void InitPersonal()
    {
        var img_Portrait = FindElement<Image>("img_Personal", true);
        CDralaviaDebug.Assert(img_Portrait != null, "img_Personal not found.");

        var desc = m_Params.m_PersonalEntity.DescriptionContainer.CharacterDescription;
        // The portrait sprite is looked up by the character's prefab name.
        img_Portrait.sprite = CPortraitSpriteInfo.Instance.GetSpriteByNameUnsafe(desc.m_PrefabName);
        var text = FindElement<Text>("txt_PERSONAL", true);
        CDralaviaDebug.Assert(text != null, "txt_PERSONAL not found.");
        text.text = CDralaviaLocaManager.GetInstance().Get(desc.m_LocaId);
    }

    private void InitTime()
    {
        var text = FindElement<Text>("Duration", true);
        CDralaviaDebug.Assert(text != null, "Duration not found.");
        text.text = m_Params.m_RebuyData.m_Time.GetTimeString();
    }

    protected override void HandleButtonInput(string _EventIdentifier)
    {
        if (_EventIdentifier == "BtnClose" || _EventIdentifier == "BtnNo" || _EventIdentifier == "ScreenDarkener")
        {
            Close(true);
        }
        else if (_EventIdentifier == "BtnOk")
        {
            // The cost is passed as a clone rather than the rebuy data's own table; the outcome
            // arrives later in BuyChainResultCallback.
            CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.RC_ASK, 803118, -1, m_Params.m_RebuyData.m_Cost.Clone(), null, BuyChainResultCallback);
        }
    }

    private void BuyChainResultCallback(CDialogResult result)
    {
        m_Params.m_PersonalEntity.BuyChainResultCallback(result);
        // A confirmed purchase keeps the personal entity; any other result removes it.
        Close(!result.m_bOk);
    }

    private void Close(bool _bRemovePersonal)
    {
		if (_bRemovePersonal && m_Params.m_PersonalEntity != null) 
		{
            CEntityManager.Instance.RemoveEntity(m_Params.m_PersonalEntity);
		}
        m_Params.m_PersonalEntity = null;
        CLogicManager.Instance.RemoveLogic(this);
        CEntityPersonal.ResetOpenRebuyRequest();
    }
}
