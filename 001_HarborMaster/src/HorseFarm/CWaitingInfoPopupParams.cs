/*
 * Parameters for CWaitingInfoPopup: the base identifier plus the message text shown in its
 * TbMessage element.
 */
namespace HorseFarm
{
    /**
 * Parameters for custom dialogs.
 */
    public class CWaitingInfoPopupParams : CLogicParams
    {
        #region Members
        public string DescriptionText { get; set; }
        #endregion Members

        #region Constructor
        public CWaitingInfoPopupParams(string _Identifier, string _descText)
        {
            m_Identifier = _Identifier;
            DescriptionText = _descText;
        }
        #endregion Constructor
    }
}
