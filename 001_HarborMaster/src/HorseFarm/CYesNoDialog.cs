/*
 * Yes/No dialog logic for the "YesNoDialog" scene. OnParams resolves the title and description
 * text from CYesNoDialogParams. OnStart writes them and the button labels into the scene's text
 * elements. A button release removes the dialog from CLogicManager, builds a CYesNoDialogResult
 * and hands it to the caller's delegate. The result carries the params object back, so the
 * callback can read its texts and m_UserData.
 */
namespace HorseFarm
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

/**
* Shows a simple dialog passed in by parameters and delegates the user response to the LMF.
*/
public class CYesNoDialog : CGuiLogicBase
{
    #region Members

        protected CYesNoDialogParams m_DialogParams;

    private Text TitleTextBox;
    private Text DescriptionTextBox;

    private string m_titleText;
    private string m_descText;

    #endregion Members

    public CYesNoDialog()
    {
        Scene = "YesNoDialog";
    }

    #region Overrides
    /**
     * Accept Parameters.
     */
    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);

       // Explicit texts take precedence; only a null text falls back to a loca lookup, so an empty
       // string is shown as empty. A parameter object of another type leaves both texts null.
       m_DialogParams = _Params as CYesNoDialogParams;
            if (m_DialogParams != null)
            {
                m_titleText = m_DialogParams.TitleText;
                if (m_titleText == null)
                {
                    m_titleText = CDralaviaLocaManager.GetInstance().Get(m_DialogParams.TitleLocaId);
                }
                m_descText = m_DialogParams.DescriptionText;
                if (m_descText == null)
                {
                    m_descText = CDralaviaLocaManager.GetInstance().Get(m_DialogParams.DescriptionLocaId, m_DialogParams.DescriptionLocaParams);
                }
            }
    }

    public override void OnStart()
    {
        base.OnStart();

        TitleTextBox = FindElement<Text>("TbTitle");
        // The title element is asserted as required, while the message and button labels are
        // optional.
        CDralaviaDebug.Assert(TitleTextBox != null, "No TbTitle element in dialog!");
        TitleTextBox.text = m_titleText;

        DescriptionTextBox = FindElement<Text>("TbMessage");
        if (DescriptionTextBox != null)
        {
            DescriptionTextBox.text = m_descText;
        }

        var yesButton = FindElement<Text>("TbBtnYes");
        if (yesButton != null)
        {
            yesButton.text = CDralaviaLocaManager.GetInstance().Get(m_DialogParams.YesButtonLocaId);

        }

        var noButton = FindElement<Text>("TbBtnNo");
        if (noButton != null)
        {
            noButton.text = CDralaviaLocaManager.GetInstance().Get(m_DialogParams.NoButtonLocaId);

        }
    }

    /**
     * User pressed something.
     */
    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        // Both the button id and its text element id count as Yes.
        if (_EventIdentifier == "BtnYes" || _EventIdentifier == "TbBtnYes")
	    {
            CDralaviaDebug.Log("YesNoDialog: Yes pressed.");

            CLogicManager.Instance.RemoveLogic(this);
            Result = new CYesNoDialogResult(m_DialogParams, true);

            // The delegate is skipped when unset or when its Valid flag is false; Result is
            // assigned either way.
            if (m_DialogParams.DelegateDialogResult != null && m_DialogParams.DelegateDialogResult.Valid)
            {
                m_DialogParams.DelegateDialogResult.Invoke(Result as CYesNoDialogResult);
            }
        }
        else if (_EventIdentifier == "BtnNo" || _EventIdentifier == "TbBtnNo" || _EventIdentifier == "BtnClose")
        {
            // BtnClose is treated as No and produces a false result.
            CDralaviaDebug.Log("YesNoDialog: No pressed.");

            CLogicManager.Instance.RemoveLogic(this);
            Result = new CYesNoDialogResult(m_DialogParams, false);

            if (m_DialogParams.DelegateDialogResult != null && m_DialogParams.DelegateDialogResult.Valid)
            {
                m_DialogParams.DelegateDialogResult.Invoke(Result as CYesNoDialogResult);
            }
        }
    }
    #endregion Overrides
}

/**
 * Parameters for custom dialogs.
 */
public class CYesNoDialogParams : CLogicParams
{
    public string TitleText;
    public string DescriptionText;

    /// <summary>
    /// Default loca ids for the button labels; callers may replace them.
    /// </summary>
    public int YesButtonLocaId = 10062;
           
    public int NoButtonLocaId = 10063;

    private CDralaviaGenericDelegate<System.Action<CYesNoDialogResult>> m_DelegateDialogResult;

    public int TitleLocaId { get; set; }
    public int DescriptionLocaId { get; set; }

    /// <summary>
    /// Format arguments for the description lookup, an empty array by default rather than null.
    /// </summary>
    public object[] DescriptionLocaParams = new object[0];

        /// <summary>
        /// Caller data that reaches the result callback through m_Params.
        /// </summary>
        public object m_UserData;

        #region Properties
        public CDralaviaGenericDelegate<System.Action<CYesNoDialogResult>> DelegateDialogResult
        {
            get { return m_DelegateDialogResult; }
            
            set
            {
                m_DelegateDialogResult = value;
            }
        }
        #endregion Properties
}

/**
 * Result for custom dialogs.
 */
public class CYesNoDialogResult : CLogicResult
{
    /// <summary>
    /// The same params instance that was passed to the dialog, so the callback can read its user
    /// data.
    /// </summary>
    public CYesNoDialogParams m_Params;

    /// <summary>
    /// True for Yes, false for No or Close.
    /// </summary>
    public bool yesPressed;

    /**
     * Contructor, accepts param as well to reflect that we finished.
     * This is not the default DRALAVIA result, it has the params included, since we support
     * dialogs on the fly for which we don't want to save a ref to logics.
     */
    public CYesNoDialogResult(CYesNoDialogParams _Params, bool _YesPressed)
    {
        m_Params = _Params;
        yesPressed = _YesPressed;
    }
}
}
