/*
 * Drives guest arrival at the reception as an auto-claiming resource producer with its own finish
 * sound and skip-cost key. All instances share one static reception progress bar. It is created
 * lazily and lent out by a counter that allows one checkout at a time, so GetProgressBar and
 * ReturnProgressBar must alternate. The overhead skip button opens an RC buy dialog priced from
 * the remaining time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


class CBuildingGuestProducer : CBuildingResourceProducer
{
    public CBuildingGuestProducer() { }


    public override void Init(CEntity _Owner)
    {
        // Base init runs first, so the settings below override whatever it set.
        base.Init(_Owner);
        m_bAutoClaim = true;
        m_fIconAutoClaimTime = 1.0f;
        m_FinishedSfxId = "sfx_reception_enter";
        m_rcSkipGlobalsKey = "RCSkipGuestArrival";
    }    


    /// <summary>
    /// Left empty, so presses routed here through the base producer have no effect.
    /// </summary>
    protected override void HandleButtonPressed(string _elementId, Selectable _button)
    {
        // do nothing in here
    }

    static CInsceneProducerProgress s_SpecialInstance;
    static int s_AviableSpecials = 0; //Cant use List or other global objects, because the bar gets deleted in a delayed way and repooled after a short moment

    public override CInsceneProducerProgress GetProgressBar()
    {
        if(s_SpecialInstance == null)
        {
            s_SpecialInstance = CMainGUI.Instance.CreateOverheadTimeProgress("OverheadUI/OverheadTimeProgressBarReception", this.OwnerVisual) as CInsceneProducerProgress;
            // The counter becomes 1 only when the bar is created. The first call creates and lends
            // it (1 to 0), a second call before a return throws, and ReturnProgressBar brings the
            // counter back to 1.
            s_AviableSpecials = 1;
        }
        if(s_AviableSpecials < 1)
            throw new GameConfigException("Cant get out special progress bar for reception while limit of cached items reached");

        CInsceneProducerProgress rResult = s_SpecialInstance;
        rResult.OnPoolGet(this);
        rResult.Owner = this;
        var syncer = rResult.GetComponent<CIsoPositionSyncer>();
        syncer.SyncToVisual = GetSyncTarget();
        syncer.Sync();
        s_AviableSpecials--;
        return rResult;
    }

    public override void ReturnProgressBar(CInsceneProducerProgress _Bar)
    {
        if(_Bar != s_SpecialInstance)
            throw new GameConfigException("Special Bar is not valid!");

        // Returning is allowed only while the bar is out, that is, while the counter is 0.
        if(s_AviableSpecials != 0)
            throw new GameConfigException("Cant repool special progress bar for reception while more repooled than initialized");

        s_SpecialInstance.OnPoolRepool();
        s_AviableSpecials++;
    }


    public override void OnEntityOverheadButtonPressed(string _elementId, UnityEngine.UI.Selectable _button)
    {          
        if (_elementId == "BtnRCskip_Reception" || ((_button != null) && (_button.name == "BtnRCskip_Reception")))
        {
            if (m_Owner != null) CQuickLinkHandler.Instance.ClearTargetIfEntityTypeMatch(m_Owner.GetType() );

            // Pricing needs a running production with a bar; otherwise the press only clears the
            // quick-link target.
            if (m_bUseProgressBar && IsRunning)
            {
                int rcCost = 0;
                STimeSpan timeLeft = GetTimeRemain();
                // The cost comes from the total remaining seconds and the key set in Init.
                rcCost = HarborMaster.CFormulas.GetSkipTimeRCCost(timeLeft.SecondsTotal, m_rcSkipGlobalsKey);

                CRCBuyRequestDialogParams param = new CRCBuyRequestDialogParams();
                param.identifier = "ShortenProductionWithRCDialog";
                param.descLocaId = 10150; // Verkürze die Restlaufzeit dieser Produktion mit Ruby-Kristallen.
                param.DescriptionLocaParams = new object[] { rcCost };
                param.rc = rcCost;

                CRCBuyRequestDialog logic = CLogicManager.Instance.AddLogicExclusive<CRCBuyRequestDialog>(param);
                logic.delegateDialogResult += OnShortenProductionWithRCDialogResult;
            }
        }
    }
}
