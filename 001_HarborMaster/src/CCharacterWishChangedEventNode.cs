/*
 * Visual script trigger node that, while the game is playing, listens for CEntityManager's
 * character wish changed event and queues event data for characters that pass the node's entity
 * filter. The subscription is made in Initialize and removed in OnFinished. When a queued event is
 * processed, the wish id is written to the "Wish Id" output contact.
 */
using System;
using UnityEngine;

using Dralavia.VSL;


[VSLNodeAttribute( "Character Wish Changed", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false )]
public class CCharacterWishChangedEventNode : CEntityEventNodeBase
{
    //=================================================
    #region Output Contacts
    //======

    [NodeOutputContactFieldAttribute("Wish Id")]
    private CIntContact m_OutputContactWishId;

    #endregion

    //=================================================
    #region Init

    public CCharacterWishChangedEventNode()
    {
        // Do nothing
    }

    public override void Initialize( int id, string name )
    {
        base.Initialize( id, name );

        // The subscription is made only in play mode, so in the editor this node never receives
        // wish events.
        if( Application.isPlaying )
        {
            CEntityManager.Instance.OnCharacterWishChanged += OnCharacterWishChanged;
        }
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // The unsubscribe is skipped when no manager instance exists.
        if( CEntityManager.Instance != null )
        {
            CEntityManager.Instance.OnCharacterWishChanged -= OnCharacterWishChanged;
        }
    }

    #endregion

    //=================================================
    #region Event filters

    private void OnCharacterWishChanged( CCharacterWish _wish )
    {
        // Characters outside the filter are dropped here, before any data is queued.
        if( EntityMatchesFilter(_wish.Char) )
        {
            // Copies the id at event time, so later changes to the wish object do not alter the
            // queued value.
            CWishChangedEventData cEventData = new CWishChangedEventData( _wish.Char, _wish.WishId );
            AddEventData( cEventData );
        }
    }

    #endregion

    //=================================================
    #region Event Data

    protected override void ProcessEvent( CEventNodeBase.IEventData _evt )
    {
        base.ProcessEvent( _evt );

        // The direct cast throws for any other data type. This node only queues
        // CWishChangedEventData.
        CWishChangedEventData evt = (CWishChangedEventData)_evt;
        m_OutputContactWishId.Value = evt.wishId;
    }

    public class CWishChangedEventData : CEntityEventNodeBase.CEntityEventData
    {
        public int wishId;

        public CWishChangedEventData(CEntityCharacter _Character, int _wishId) : base(_Character)
        {
            this.wishId = _wishId;
        }
    }

    #endregion
}
