/*
 * Holds the outcome of a cost dialog: the base dialog result, plus which choice was picked and an
 * integer cost, both starting at zero.
 */
using UnityEngine;

/// <summary>
/// result type for cost dialogs
/// </summary>
public class CCostDialogResult : CDialogResult {

    //--------------------------------------------------------
    // enums ---------------------------------------------------
    //--------------------------------------------------------
    public enum eRESULT
    {
        /// <summary>
        /// Value 0, so a new result reports no choice until res is set.
        /// </summary>
        NONE = 0,
        BUY_WITH_RC,
        OPEN_RC_STORE,
    };
    
	public eRESULT res						= eRESULT.NONE;
	/// <summary>
	/// The constructor never sets this, so it stays 0 unless assigned afterwards.
	/// </summary>
	public int iNewCostRC					= 0;

    // -----------------------------------------------------------
    // inheritage -------------------------------------------------
    public CCostDialogResult(CCostDialogParams _DialogParams,bool _Ok) : base(_DialogParams ,_Ok) {
    }
}
