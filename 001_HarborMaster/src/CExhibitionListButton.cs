/*
 * One entry in an exhibition list: a button showing the exhibition's category icon, an optional
 * countdown and a NEW badge. Setup hides both state icons, sets the category sprite and the timer,
 * and then applies the state from the exhibition's IsNew flag. OnUpdate refreshes the countdown
 * text each frame for time-limited exhibitions. A click is forwarded to DelegateClicked, and the
 * badge is evaluated again afterwards so any change to IsNew made by the handler shows at once.
 */
using UnityEngine;
using UnityEngine.UI;
using Dralavia.Utils;

public class CExhibitionListButton : CGuiLogicComponent
{
    /// <summary>
    /// Receives the clicked button itself; it is invoked only when it is set and Valid.
    /// </summary>
    public CDralaviaGenericDelegate<System.Action<CExhibitionListButton>> DelegateClicked = null;

    //--------------------------------------------------------
    // CTOR

    public CExhibitionListButton(HorseFarm.Exhibitions.CExhibition _exhib)
    {
        m_Exhibition = _exhib;
    }

    //--------------------------------------------------------
    // CGuiLogicComponent overrides

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        m_Button = FindElement<Button>("Button");

        m_Button.onClick.AddListener(this.OnButtonClicked);

        m_IconDone = FindTransform("INFO_DONE");
        m_IconDone.gameObject.SetActive(false);
        m_IconNew = FindTransform("INFO_NEW");
        m_IconNew.gameObject.SetActive(false);

        // exh category sprite
        Image img = FindElement<Image>("Image", false);
        
        if (img != null)
        {        
            img.sprite = CExhibitionCategorySpriteInfo.GetInstance().GetCategoryIconSprite(Exhibition.Category);
        }

        // The time container and timer text are looked up the same way. The container is shown
        // only for time-limited exhibitions, and the timer update skips a missing text.
        RectTransform timeElm = FindTransform("time", false);        
        m_TxtTimer = FindElement<Text>("txt_Timer", false);
        if(timeElm != null)
        {
            timeElm.gameObject.SetActive(Exhibition.IsTimeLimited);
        }

        // Fills the countdown now so the text is right before the first OnUpdate.
        if (Exhibition.IsTimeLimited)
        {
            UpdateTimerGui();
        }
        
        UpdateState();
    }
    
    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (Exhibition.IsTimeLimited)
        {
            UpdateTimerGui();
        }
    }

    //--------------------------------------------------------
    // member access

    public HorseFarm.Exhibitions.CExhibition Exhibition
    {
        get { return m_Exhibition; }
        set { m_Exhibition = value; }
    }

    //--------------------------------------------------------
    // Member functions

    /// <summary>
    /// Updates the state icons of this element depending on whether the underlying exhibition is new
    /// </summary>
    public void UpdateState()
    {
        // This only sets the state; the state setter then shows or hides the icons.
        if (Exhibition.IsNew)
        {
            state = EState.NEW;
        }
        else
        {
            state = EState.NORMAL;
        }
    }

    public void Select()
    {
        m_Button.Select();
    }
        
    
    //--------------------------------------------------------
    // Internal Member functions

    private void UpdateTimerGui()
    {

        if (m_TxtTimer != null)
        {
            m_TxtTimer.text = Exhibition.AvailableTimeLeft.GetTimeString();
        }
    }

    /// <summary>
    /// NONE is only the starting value before the first UpdateState; the setter changes no icon for
    /// it.
    /// </summary>
    public enum EState
    {
        NONE = -1,
        NEW,
        NORMAL,        
    }

    /// <summary>
    /// Each assignment applies its icons, even when the value is unchanged. The DONE icon is hidden
    /// in both handled states, and only NEW shows the NEW icon.
    /// </summary>
    private EState state
    {
        get { return m_state; }
        set
        {
            m_state = value;

            switch (m_state)
            {
                case EState.NEW:
                    m_IconDone.gameObject.SetActive(false);
                    m_IconNew.gameObject.SetActive(true);
                    break;
                case EState.NORMAL:
                    m_IconDone.gameObject.SetActive(false);
                    m_IconNew.gameObject.SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// The delegate runs before UpdateState so that the badge reflects whatever the handler did to
    /// the exhibition.
    /// </summary>
    private void OnButtonClicked()
    {
        if (DelegateClicked != null && DelegateClicked.Valid)
        {
            DelegateClicked.Invoke(this);
        }
        UpdateState();
    }

    //--------------------------------------------------------
    // Members

    private HorseFarm.Exhibitions.CExhibition m_Exhibition;
    private EState m_state = EState.NONE;
    private Button m_Button = null;
    private RectTransform m_IconDone = null;
    private RectTransform m_IconNew = null;

    private Text m_TxtTimer = null;
}
