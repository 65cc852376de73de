/// <summary>
/// Carries the message text and fatal flag that CLogicShowError copies in OnParams.
/// </summary>
public class CLogicShowErrorParams : CLogicParams
{
    public string m_ErrorMessage;
    public bool m_bFatal;

    public CLogicShowErrorParams(string _ErrorMessage, bool _bFatal)
    {
        m_ErrorMessage = _ErrorMessage;
        m_bFatal = _bFatal;
    }
}
