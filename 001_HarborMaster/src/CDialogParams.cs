/*
 * Base parameter set for dialogs: texts, loca ids, button and exit flags, user data and the result
 * delegate. CDialogResult pairs these params with whether the dialog ended with OK.
 */
using System;

public class CDialogParams : CLogicParams
{
    public string TitleText;
    public string DescriptionText;

    private CDralaviaGenericDelegate<Action<CDialogResult>> m_DelegateDialogResult;

    /// <summary>
    /// An empty default means loca formatting never receives a null parameter array.
    /// </summary>
    public object[] DescriptionLocaParams = new object[0];
    public bool m_bHasOkButton = true;
    public bool m_bAllowExit = true;
    public bool m_bCloseOnOk = true;
    public object m_UserData;

    /// <summary>
    /// -1 for every loca id means no localized text; callers usually set TitleText and
    /// DescriptionText directly.
    /// </summary>
    public CDialogParams(string _Identifier) : this(_Identifier, -1, -1, -1)
    {
    }

    /// <summary>
    /// This overload always uses 1 as the OK button id.
    /// </summary>
    public CDialogParams(string _Identifier, int titleID, int descriptionID) : this(_Identifier, titleID, descriptionID, 1)
    {
    }

    public CDialogParams(string _Identifier, int titleID, int descriptionID, int okButtonID )
    {
        m_Identifier = _Identifier;
        TitleLocaId = titleID;
        DescriptionLocaId = descriptionID;
        OkButtonID = okButtonID;
    }

    public int TitleLocaId { get; set; }
    public int DescriptionLocaId { get; set; }
    public int OkButtonID { get; set; }

    public CDralaviaGenericDelegate<Action<CDialogResult>> DelegateDialogResult
    {
        get { return m_DelegateDialogResult; }
        set { m_DelegateDialogResult = value; }
    }
}

public class CDialogResult : CLogicResult
{
    public CDialogParams m_DialogParams;
    public bool m_bOk;

    public CDialogResult(CDialogParams _DialogParams, bool _Ok)
    {
        m_DialogParams = _DialogParams;
        m_bOk = _Ok;
    }
}
