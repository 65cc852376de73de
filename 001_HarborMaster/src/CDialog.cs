/*
 * Runs a small dialog whose title, message and OK label come from CDialogParams, either as ready
 * text or as localization ids. OnParams resolves the strings. OnStart writes them into the scene's
 * text elements and hides the close controls when exit is not allowed. Button releases then set a
 * CDialogResult, may remove the dialog, and notify the params' result delegate. CDialogError
 * reuses all of this with a different scene.
 */
using Dralavia;
using Dralavia.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class CDialog : CGuiLogicBase
{
    protected CDialogParams m_DialogParams;
    protected Text			TitleTextBox;
    protected Text			DescriptionTextBox;
	private string			m_OkButtonText;
	private Button			m_ButtonOK;
    private string          m_titleText;
    private string          m_descText;


	/// <summary>
	/// Subclasses choose their own scene by assigning Scene after this constructor has run, as
	/// CDialogError does.
	/// </summary>
	public CDialog()
	{
		Scene = "SmallDialog";
	}
	
    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
		m_DialogParams = _Params as CDialogParams;
        if( m_DialogParams != null )
        {
            // Explicit text wins over a localization id. An id of -1 or less means unset, which
            // leaves the field null so that OnStart keeps the scene's own text.
            if( m_DialogParams.TitleText != null )
            {
                m_titleText = m_DialogParams.TitleText;
            }
            else if( m_DialogParams.TitleLocaId > -1 )
            {
                m_titleText = CDralaviaLocaManager.GetInstance().Get(m_DialogParams.TitleLocaId);
            }
            if( m_DialogParams.DescriptionText != null )
            {
                m_descText = m_DialogParams.DescriptionText;
            }
            else if( m_DialogParams.DescriptionLocaId > -1 )
            {
                // Only the description lookup passes format parameters to the localization
                // manager.
                m_descText = CDralaviaLocaManager.GetInstance().Get(m_DialogParams.DescriptionLocaId, m_DialogParams.DescriptionLocaParams);
            }
            if( m_DialogParams.OkButtonID > -1 )
            {
                m_OkButtonText = CDralaviaLocaManager.GetInstance().Get(m_DialogParams.OkButtonID);
            }
        }
    }
	
	/// <summary>
	/// Relies on OnParams having run first, because it reads the resolved strings and
	/// m_DialogParams.
	/// </summary>
	public override void OnStart()
	{
        base.OnStart();
		TitleTextBox                = FindElement<Text>("TbTitle");
        CDralaviaDebug.Assert(TitleTextBox != null, "No TbTitle element in dialog!");
	    if( m_titleText != null )
	    {
			TitleTextBox.text       = m_titleText;
		}
        DescriptionTextBox          = FindElement<Text>("TbMessage");
		if( m_descText != null )
		{
			DescriptionTextBox.text	= m_descText;
		}
        // When exit is not allowed, the close button and the background click-catcher are hidden,
        // so the dialog can only be left through OK. This assumes m_DialogParams is not null.
        if (!m_DialogParams.m_bAllowExit)
        {
            UIBehaviour close       = FindElement("BtnClose");
            if (close != null)
            {
                close.gameObject.SetActive(false);
            }
            UIBehaviour closeBg     = FindElement("CloseBG");
            if (closeBg != null)
            {
                closeBg.gameObject.SetActive(false);
            }
        }
        if (m_DialogParams.m_bHasOkButton)
        {
            m_ButtonOK              = FindElement<Button>("BtnOk");
            CDralaviaDebug.Assert(m_ButtonOK != null, "No BtnOk element in dialog!");

			// The label is replaced only when the button has a TB text child and an OK label id
			// was given; otherwise the scene's label stays.
			Text buttonText			= CUnityUtils.FindScript<Text>(m_ButtonOK.gameObject, "TB");
			if( buttonText != null && m_OkButtonText != null )
			{
				buttonText.text		= m_OkButtonText;
			}
        }
    }


    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        CDralaviaDebug.Log("Button released: " + _Button.name + " Ident:" + _EventIdentifier);
        HandleButtonInput(_EventIdentifier);
    }


    public override void OnEnd()
    {
        base.OnEnd();
    }



    protected virtual void HandleButtonInput(string _EventIdentifier)
    {
        // All three identifiers count as a cancel. Result is set to false even when exit is
        // blocked, but in that case the dialog stays open and the delegate is not called.
        if (_EventIdentifier == "BtnClose" || _EventIdentifier == "BtnExit" || _EventIdentifier == "ScreenDarkener")
        {
            Result = new CDialogResult(m_DialogParams, false);
            if( m_DialogParams.m_bAllowExit )
            {
                CLogicManager.Instance.RemoveLogic( this );
                if( m_DialogParams.DelegateDialogResult != null && m_DialogParams.DelegateDialogResult.Valid )
                {
                    m_DialogParams.DelegateDialogResult.Invoke( (CDialogResult)Result );
                }
            }
        }
        else if (_EventIdentifier == "BtnOk")
        {
            // OK reports true to a valid delegate whether or not the dialog closes, so with
            // m_bCloseOnOk false each press reports OK again.
            Result = new CDialogResult(m_DialogParams, true);
            if( m_DialogParams.m_bCloseOnOk )
            {
                CLogicManager.Instance.RemoveLogic( this );
            }
            if( m_DialogParams.DelegateDialogResult != null && m_DialogParams.DelegateDialogResult.Valid )
            {
                m_DialogParams.DelegateDialogResult.Invoke( (CDialogResult)Result );
            }
        }
    }
}


/// <summary>
/// Behaves exactly like CDialog but opens the DialogError scene.
/// </summary>
public class CDialogError : CDialog
{
    public CDialogError()
    {
        Scene = "DialogError";
    }
}
