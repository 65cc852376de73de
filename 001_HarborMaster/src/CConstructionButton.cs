/*
 * Shop button for one construction category. Awake finds the category label, icon and button among
 * the children, plus the root element. FromGlobals then fills them from a global value entry, so
 * Awake must have run before FromGlobals or SetTitleText is called.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class CConstructionButton : CBaseShopButton {

	// internal
	private CGuiTextBox m_TBCategory = null;
	private CGuiImage m_CategoryIcon = null;

	private CGuiButton m_CategoryButton = null;
	public CGuiButton CategoryButton
	{
		get
		{
			return m_CategoryButton;
		}
		set
		{
			m_CategoryButton = value;
		}
	}

	public void Awake()
	{
		// find child elements
		m_TBCategory = CUnityUtils.FindScript<CGuiTextBox>( gameObject, "TBCategory" );
		CDralaviaDebug.Assert( m_TBCategory != null );
		m_CategoryIcon = CUnityUtils.FindScript<CGuiImage>( gameObject, "ImgIcon" );
		CDralaviaDebug.Assert( m_CategoryIcon != null );
		m_CategoryButton = CUnityUtils.FindScript<CGuiButton>( gameObject, "BtnCategory" );
		CDralaviaDebug.Assert( m_CategoryButton != null );

		rootElement = GetComponent<CGuiElement>();
		CDralaviaDebug.Assert( rootElement != null );
	}

	public void SetTitleText( int _locaId )
	{
		m_TBCategory.LocaId = _locaId;
	}

	/// <summary>
	/// The event identifier becomes "BtnCat:" plus the global's name, so a global named X fires
	/// "BtnCat:X". The icon sprite is swapped within its current sprite collection.
	/// </summary>
	public void FromGlobals( string _GlobalValueName, CGlobalValue _Global )
	{
		// set category eventidentifier
		m_CategoryButton.EventIdentifier = "BtnCat:"+_GlobalValueName;

		// load icon
		string iconName = _Global.GetString( "SpriteName" );
		int titleId = _Global.GetInt( "LocaId" );

		// assign properties
		CUnityUtils.ChangeSpriteSameCollection( m_CategoryIcon.Sprite, iconName);
		m_TBCategory.LocaId = titleId;
	}
}
