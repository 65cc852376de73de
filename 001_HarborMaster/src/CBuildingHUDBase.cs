/*
 * Remembers the last stationary visual, its flip state and its grid position, so subclasses can
 * skip work when none of them changed.
 */
using UnityEngine;
using UnityEngine.UI;


public class CBuildingHUDBase : CGuiLogicBase
{
    private CVisualStationary m_curStationary;
    private bool m_bLastStationaryFlipped;
    private SGridPos m_lastStationaryPosition = SGridPos.Invalid;

    public CBuildingHUDBase() : base()
    {
    }
    
    /// <summary>
    /// Returns true only when the visual, flip or position differs from the stored one. Null clears
    /// the stored visual and returns false, so the next non-null call always reports true.
    /// </summary>
    public bool UpdateStationary(CVisualStationary _stationary)
    {
        bool bForceUpdate = false;

        if (_stationary == null)
        {
            m_curStationary = null;
            bForceUpdate = false;
            return bForceUpdate;
        }

        if (_stationary != m_curStationary || 
            _stationary.Flipped != m_bLastStationaryFlipped || 
            _stationary.GridPosition != m_lastStationaryPosition)
        {
            bForceUpdate = true;

            m_curStationary = _stationary;
            m_bLastStationaryFlipped = _stationary.Flipped;
            m_lastStationaryPosition = _stationary.GridPosition;
        }

        return bForceUpdate;
    }
}
