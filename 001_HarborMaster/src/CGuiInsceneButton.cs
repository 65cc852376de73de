/*
 * Wraps the first Button under an overhead element and registers it with a GUI screen. A
 * visibility set before the button is found is stored and applied once Start finds it.
 */
using UnityEngine;
using UnityEngine.UI;

class CGuiInsceneButton : COverheadElement
{
	private Button		m_Button = null;
	private bool		m_ButtonVisible = true;

    public void Awake()
    {
    }
	
	public void Start () 
	{
		// OnAddToGui also calls Start, so the lookup runs only once.
		if( m_Button != null )
		{
			return;
		}
		m_Button = this.gameObject.GetComponentInChildren<Button>();
        CDralaviaDebug.Assert( m_Button != null );
        SetButtonVisible( m_ButtonVisible );
    }

	public Button GetButton()
	{
		return m_Button;
	}

	public void SetButtonVisible( bool _Visible )
	{
		if( m_Button == null )
		{
			m_ButtonVisible = _Visible;
			return;
		}

		m_Button.gameObject.SetActive( _Visible );
	}

	public override void OnAddToGui( CUGuiScreen _Screen )
	{
		Start();
		if( m_Button != null ) 
		{
			_Screen.SetupCallbackReceiver( m_Button );
		}
		else
		{
			CDralaviaDebug.LogError( "OnAddGui skipped" );
		}
	}
}
