/*
 * Visual script trigger node that, in play mode, subscribes to CEntityManager's wish fulfilled
 * event in Initialize and unsubscribes in OnFinished. For each character that passes the entity
 * filter, it queues a record holding the wish id, the stationary building and the reward table.
 * ProcessEvent later copies those three values onto the node's output contacts.
 */
using System;
using UnityEngine;

using Dralavia.VSL;


[VSLNodeAttribute( "Character Wish Fulfilled", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false )]
public class CCharacterWishFulfilledEventNode : CEntityEventNodeBase
{
    //=================================================
    #region Output Contacts
    //======

    [NodeOutputContactFieldAttribute( "Wish Id" )]
    private CIntContact m_OutputContactWishId;

    [NodeOutputContactFieldAttribute( "Building" )]
    private CEntityContact m_OutputContactBuilding;

    [NodeOutputContactFieldAttribute( "Reward" )]
    private CResourceContact m_OutputContactReward;

    #endregion

    //=================================================
    #region Init

    public CCharacterWishFulfilledEventNode()
    {
        // Do nothing
    }

    public override void Initialize( int id, string name )
    {
        base.Initialize( id, name );

        if( Application.isPlaying )
        {
            // Subscribes only while playing. Outside play mode the node stays silent.
            CEntityManager.Instance.OnCharacterWishFulfilled += OnCharacterWishFulfilled;
        }
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // The unsubscribe is skipped when no manager instance exists.
        if( CEntityManager.Instance != null )
        {
            CEntityManager.Instance.OnCharacterWishFulfilled -= OnCharacterWishFulfilled;
        }
    }

    #endregion

    //=================================================
    #region Event filters

    private void OnCharacterWishFulfilled( CCharacterWish _wish, CEntityStationary _building, CResourceTable _reward )
    {
        // Events for characters that fail the entity filter are ignored and queue nothing.
        if( EntityMatchesFilter(_wish.Char) )
        {
            // The id is copied as an int at event time, while the building and reward are stored
            // as references, so later changes to those objects show in the queued data.
            CWishFulfilledEventData cEventData = new CWishFulfilledEventData( _wish.Char, _wish.WishId, _building, _reward );
            AddEventData( cEventData );
        }
    }

    #endregion

    //=================================================
    #region Event Data

    protected override void ProcessEvent( CEventNodeBase.IEventData _evt )
    {
        base.ProcessEvent( _evt );

        // The direct cast assumes the queued data is CWishFulfilledEventData, the only type this
        // node adds.
        CWishFulfilledEventData evt = (CWishFulfilledEventData)_evt;
        m_OutputContactWishId.Value = evt.wishId;
        // Outputs are written in order of id, building, then reward. Each is set before the node's
        // outputs are read for this event.
        m_OutputContactBuilding.Value = evt.building;
        m_OutputContactReward.Value = evt.reward;
    }

    public class CWishFulfilledEventData : CEntityEventNodeBase.CEntityEventData
    {
        public int wishId;
        public CEntityStationary building;
        public CResourceTable reward;

        public CWishFulfilledEventData(CEntityCharacter _Character, int _wishId, CEntityStationary _Building, CResourceTable _reward) : base(_Character)
        {
            this.wishId = _wishId;
            this.building = _Building;
            this.reward = _reward;
        }
    }

    #endregion
}
