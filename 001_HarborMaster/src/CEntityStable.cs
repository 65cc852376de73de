/*
 * Lets a stable accept horse wish links. LinkBuildingWishAction checks the link, the horse, its
 * horse slot, the paired sleep action slot and a ready action producer. It then registers the
 * link, moves the horse to the visit position, spawns the wish reward and starts the producer with
 * the link uid. StartActionAnimation plays the sleeping animation on horses in sleep slots that
 * have a wish link. The radial menu gains horse buttons, and the bonus text shows the level's
 * horse wish delay factor. Four size subclasses add no members.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;


using Dralavia;
using EnumExtensions;
using HarborMaster.KPI;


[System.Reflection.ObfuscationAttribute( Exclude = true )] 
public class CEntityStable : CEntityBuilding 
{
  public CEntityStable() {
  }

  protected override void OnBuildingRadialMenu( CBuildingHUDMainParam _params ) {
    base.OnBuildingRadialMenu( _params );
    _params.AddButton( EBuildingRadialButton.HORSEBUY );
    _params.AddButton( EBuildingRadialButton.HORSEMOVE );
  }

  public override void StartActionAnimation() {
    m_SlotManager.ForeachSlot( _slot => {
      // Only occupants of horse sleep slots with a non-negative wish link uid are animated.
      if( _slot is CSlotActionHorseSleep ) {
        CEntityCharacter character = (_slot as CSlotActionHorseSleep).Entity as CEntityCharacter;
        if( character == null || character.WishLinkUID < 0 )
          return;
        // animations.
        CAnimSetDefinition animSet = new CAnimSetDefinition();
        animSet.m_sAnimList.Add( "sleeping" );
        animSet.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
        character.VisualCharacter.PlayAnimationSet( animSet );
      }
    });
  }

  /// <summary>
  /// Every check logs an error and returns false before any state is changed. Only when all checks
  /// pass are the link, slot, horse and producer updated.
  /// </summary>
  public override bool LinkBuildingWishAction( CWishLink _link ) {
    if( _link == null ) {
      CDralaviaDebug.LogError( "Cant Add Building WishLink while given link is null" );
      return false;
    }

    // Only horse wishes are accepted; a link carrying any character id other than -1 is refused.
    if( _link.CharId != -1 ) {
      CDralaviaDebug.LogError( "Cant link to Stable with an Human in Wish" );
      return false;
    }

    CEntityHorse lHorse = _link.HorseId < 0 ? null : CEntityManager.Instance.GetEntityByUID( _link.HorseId ) as CEntityHorse;
    if( lHorse == null ) {
      CDralaviaDebug.LogError( "Cant Add Stable Building WishLink while Horse is null" );
      return false;
    }
    
    CSlotEntityBase lHorseSlot = GetSlotUsing( CRTypes.ESlotType.HORSE, _link.HorseId ) as CSlotEntityBase;
    if( lHorseSlot == null ) {
      CDralaviaDebug.LogError( "Cant Add Stable Building WishLink while HorseSlot not found" );
      return false;
    }
    // The sleep action slot is the one that shares its visit id with the horse's own slot, which
    // pairs each horse place with its sleep place.
    CSlotEntityBase lActionSlot = GetSlotUsingVisitId( CRTypes.ESlotType.ACTIONHORSESLEEP, lHorseSlot.VisitId ) as CSlotEntityBase;
    if( lActionSlot == null ) {
      CDralaviaDebug.LogError( "Cant Add Stable Building WishLink while Actionslot is not free" );
      return false;
    }
    
    CBuildingActionProducer lActionProducer = null;
    List<CBuildingActionProducer> lActionProducers = this.GetProducers<CBuildingActionProducer>();
    if( lActionProducers == null ) {
      CDralaviaDebug.LogError( "Cant Add Stable Building WishLink while no Action Producer is defined" );
      return false;
    }
      
    // Takes the first non-null producer that is ready for production, and the loop stops once one
    // is found.
    for( int i = 0; i < lActionProducers.Count && lActionProducer == null; ++i ) {
      if( lActionProducers[i] == null )
        continue;
      if( lActionProducers[i].IsReadyForProduction ) {
        lActionProducer = lActionProducers[i];
      }
    }
    
    if( lActionProducer == null ) {
      CDralaviaDebug.LogError( "Cant Add Stable Building WishLink while no Action Producer is free" );
      return false;
    }
    // State changes start here in a fixed order. The link is bound to this building and
    // registered. The horse fills the action slot and is moved to its visit position. The reward
    // spawns, scaled by building efficiency. Finally the producer starts under the link uid.
    _link.BuildingId = uid;

    CCharacterManager.Instance.RegisterWishLink( _link );
    lActionSlot.Entity = lHorse;
    lHorse.WishLinkUID = _link.uid;

    this.PlaceCharToVisititPosition( lHorse, lActionSlot.VisitId );
    
    lHorse.dirty = true;

    SEntityWishes lWishDescription = DescriptionContainer.Description.WishDefinition;
    lHorse.SpawnResources( lWishDescription.m_BuildingWish.m_Reward, this.GetBuildingEfficiencyXpVc() );

    lActionProducer.StartActionProducer( _link.uid );
    lHorse.OnBuildingWishActionStarted( lActionProducer );

    // Records the start as a KPI event; HorseSlotIdx holds the action slot's UID.
    CWishActionKPI kpi = new CWishActionKPI( EKPIType.WISH_ACTION_STARTED );
    kpi.HorseUID = lHorse.uid;
    kpi.HorseSlotIdx = lActionSlot.UID;
    kpi.BuildingUID = uid;
    kpi.BuildingID = EntityId;
    kpi.WishLinkUID = _link.uid;
    kpi.ProducerUID = lActionProducer.uid;
    CKPIManager.Instance.AddKPI( kpi );
    
    dirty = true;
    return true;
  }

  public override string GetBuildingBonusTextForLevel( int _Level ) {
    string lBonusText = string.Empty;
    // Negative levels are clamped to 0. Levels above MaxSubLevel give an empty string.
    if( _Level< 0 )
      _Level = 0;
    if( _Level <= CStaticDataManager.Instance.GetInt("MaxSubLevel") ){
      // The horse wish delay factor for the level is formatted as a percentage into the localized
      // text.
      float hwdFactor = CStaticDataManager.Instance.GetBuildingLevelTable().GetHorseWishDelayFactor( _Level );
      lBonusText = string.Format( 
        CDralaviaLocaManager.GetInstance().Get( 21013 ),
        GetPercentageStringFromFactor( hwdFactor )
      );
    }
    return lBonusText;
  }
}

/// <summary>
/// The size variants add no members and exist only as distinct types.
/// </summary>
public class CEntityStableSmall : CEntityStable 
{
}

public class CEntityStableMedium : CEntityStable 
{
}

public class CEntityStableLarge : CEntityStable 
{
}

public class CEntityStableExtraLarge : CEntityStable 
{
}
