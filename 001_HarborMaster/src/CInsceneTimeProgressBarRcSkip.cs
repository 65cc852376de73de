/*
 * Producer progress element with an optional skip button and image whose visibility may be
 * requested before or after OnStart. Until OnStart finds them, the setters only remember the
 * requested state, and OnStart applies it once the objects are looked up.
 */
using UnityEngine;
using UnityEngine.UI;

public class CInsceneTimeProgressBarRcSkip : CInsceneProducerProgress
{
    private Image m_VcImage = null;
    private Button m_RcButton = null;

    private bool m_bRCButtonVisible = true;
    private bool m_bVCImageVisible = true;

    public CInsceneTimeProgressBarRcSkip()
        : base()
    {
    }

    public override void OnStart()
    {
        base.OnStart();

        m_RcButton = CUnityUtils.FindScript<Button>(this.gameObject, "BtnRCskip");
        if(m_RcButton != null)
        {
            SetRCButtonVisible(m_bRCButtonVisible);
        }

        m_VcImage = CUnityUtils.FindScript<Image>(this.gameObject, "image");
        if(m_VcImage != null)
        {
            SetVCImageVisible(m_bVCImageVisible);
        }
    }

    public void SetRCButtonVisible(bool _visible)
    {
        // After the lookup, requests change the object directly and the remembered flag is left as
        // it was.
        if(m_RcButton == null)
        {
            m_bRCButtonVisible = _visible;
            return;
        }

        m_RcButton.gameObject.SetActive(_visible);
    }
    public void SetVCImageVisible(bool _visible)
    {
        if (m_VcImage == null)
        {
            m_bVCImageVisible = _visible;
            return;
        }

        m_VcImage.gameObject.SetActive(_visible);
    }
}
