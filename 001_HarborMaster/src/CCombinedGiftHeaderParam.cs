/// <summary>
/// Carries the info-text loca id for a gift header; the default -1 shows no text.
/// </summary>
public class CCombinedGiftHeaderParam
{
    public int m_iLocaId = -1;

    public CCombinedGiftHeaderParam()
    {
    }

    public CCombinedGiftHeaderParam(int _locaId)
    {
        this.m_iLocaId = _locaId;
    }
}
