/*
 * Input for the cost dialog: the time span to show (zero hides it), the lacking and original cost
 * tables, an out table returned in callbacks, and an internal result delegate.
 */
using System;

public class CCostDialogParams : CDialogParams
{
	private CDralaviaGenericDelegate< System.Action< CDialogResult, CDialogHelperCallbackParams > > m_DelegateResultInternal;

	public STimeSpan m_TimeSpan = STimeSpan.Zero;
	public CResourceTable m_LackingTable;
	public CResourceTable m_OrigTable;
	public CResourceTable m_OutTable;
	
	public CCostDialogParams( string _Identifier ) : base( _Identifier )
	{
	}

	public CDralaviaGenericDelegate< System.Action< CDialogResult, CDialogHelperCallbackParams > > DelegateDialogResultInternal
	{
		get {
			return m_DelegateResultInternal;
		}
		set {
			m_DelegateResultInternal = value;
		}
	}
}
