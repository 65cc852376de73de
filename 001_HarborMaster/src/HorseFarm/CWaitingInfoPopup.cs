/*
 * Popup logic for the "WaitingInfoPopup" scene that shows a message while freezing the map.
 * OnParams must run before OnStart. OnStart disables camera scrolling and zooming, locks selection
 * input and writes the parameter text into TbMessage. OnEnd turns scrolling, zoom and input back
 * on unconditionally.
 */
namespace HorseFarm
{
    using UnityEngine.UI;
    public class CWaitingInfoPopup : CGuiLogicBase
    {
        public Text DescriptionTextBox { get; private set; }

        private CWaitingInfoPopupParams m_Params;

        public CWaitingInfoPopup()
        {
            Scene = "WaitingInfoPopup";
        }

        #region Overrides

        /**
         * Accept Parameters.
         */
        public override void OnParams(CLogicParams _Params)
        {
            base.OnParams(_Params);

            // Anything other than CWaitingInfoPopupParams becomes null here.
            m_Params = _Params as CWaitingInfoPopupParams;
        }

        public override void OnStart()
        {
            base.OnStart();
            //Disable Scrolling, Zooming of Camera and InputOfEntitys
            CCamera2DSmooth.Instance.ActivatedScrolling = false;
            CCamera2DSmooth.Instance.ActivatedZoom = false;
            CSelectionManager.Instance.LockInput();

            //Fetch Text
            DescriptionTextBox = FindElement("TbMessage") as Text;

            // A missing TbMessage element is tolerated; the camera and input locks still apply.
            if (DescriptionTextBox != null)
            {
                DescriptionTextBox.text = m_Params.DescriptionText;
            }
        }

        /**
         * Ending, Cleanup UI, etc.
         */
        public override void OnEnd()
        {
            base.OnEnd();

            //Enable Scrolling, Zooming of Camera and InputOfEntitys
            CCamera2DSmooth.Instance.ActivatedScrolling = true;
            CCamera2DSmooth.Instance.ActivatedZoom = true;
            CSelectionManager.Instance.UnlockInput();
        }
        #endregion Overrides
    }
}
