/*
 * Holds behavior shared by grid-placed buildings: the current stage, the extra-building flag, and
 * a five-cell array of attached building part ids with one cell per part category. Part arrays are
 * sorted into their category cells before use. SetBuildingParts and OnDeSerialize recompute XP as
 * the parts' summed prestige and refresh the visual part helper. CreateVisualObject builds the
 * stage prefab under the shared root object and fills empty cells with default part ids. The class
 * also forwards position and visual changes to its producers, starts resource production with the
 * stage efficiency, sums harbor values, and saves parts as per-cell user data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using HarborMaster.KPI;

[System.Reflection.ObfuscationAttribute( Exclude = true )]
public class CEntityStationary : CEntityGridObject
{
  /// <summary>
  /// A value of -1, or any value of 0 or below, marks an empty cell. A part id's category is id /
  /// 10000000, and category c belongs in cell c-1.
  /// </summary>
  protected int[] m_iBuildingParts = new int[] { -1, -1, -1, -1, -1 };
  /// <summary>
  /// Static, so every stationary entity shares it as the parent of its visual. It must be set
  /// before CreateVisualObject runs.
  /// </summary>
  protected static GameObject m_EntityRootObject;
  /// <summary>
  /// Extra buildings count as premium and are saved and loaded with the entity.
  /// </summary>
  protected bool m_bIsExtraBuilding;
  protected int m_CurrentStage = 0;
  protected Animation m_SelectionAnimation;


  public CEntityStationary() {
    dirty = true;
  }

  public static GameObject EntityRootObject {
    set {
      m_EntityRootObject = value;
    }
    get {
      return m_EntityRootObject;
    }
  }

  public override bool IsPremium { 
    get{ 
      return base.IsPremium || m_bIsExtraBuilding;
    }
  }
  public bool IsExtraBuilding {
    get{ 
      return m_bIsExtraBuilding;
    }
  }
  
  /// <summary>
  /// Returns a copy that callers may edit freely, whereas BuildingParts returns the live array.
  /// </summary>
  public int[] BuildingPartsClone {
    get {
      return m_iBuildingParts.Clone() as int[];
    }
  }

  public int[] BuildingParts {
    get {
      return m_iBuildingParts;
    }
  }

  /// <summary>
  /// Moves each part into the cell its category names. Example: in {20000005, -1, ...}, category 2
  /// sits in cell 0, so it is cleared and then placed into cell 1. A misplaced part whose target
  /// cell is already taken throws.
  /// </summary>
  public void RefineBuildingPartsToCategorieCell( ref int[] _buildingParts ){
    List<int> lSwapped = new List<int>();
    for( int i = 0; i < _buildingParts.Length; i++ ){
      if( _buildingParts[i] > 0 ){
        int lUtilCategoryId = _buildingParts[i] / 10000000;
        if( lUtilCategoryId != (i+1) ){
          lSwapped.Add(_buildingParts[i]);
          _buildingParts[i] = -1;
        }
      }
    }
    // All misplaced parts are cleared before any is re-placed, so two parts sitting in each
    // other's cells both land correctly.
    if( lSwapped.Count > 0 ){
      foreach( int lSwapBuildingPartId in lSwapped ){
        int lSwapCategoryId = lSwapBuildingPartId / 10000000; 
        if( _buildingParts[lSwapCategoryId-1] <= 0 ){
          _buildingParts[lSwapCategoryId-1] = lSwapBuildingPartId;
        }else{
          throw new Exception("Refine Partlist failed while two items of one Category is attached !!!");
        }
      }
    }
  }

  public void SetBuildingParts( int[] _buildingParts, bool _dispatchEvents ) {
    // A longer array is accepted, but only its first cells are copied.
    if( _buildingParts.Length < m_iBuildingParts.Length ){
      throw new GameConfigException("Cant assign PartListArray while size mismatch expected size !!!");
    }

    RefineBuildingPartsToCategorieCell( ref _buildingParts );

    int i;
    
    // Array Equals compares references, so this check is true unless the entity's own array is
    // passed in, as OnNewStage does. In that case copying is skipped.
    if( ! _buildingParts.Equals( BuildingParts ) ){
      for( i = 0; i < m_iBuildingParts.Length; i++ ){
        m_iBuildingParts[i] = _buildingParts[i];
      }
      dirty = true;
    }
    
    // XP is reset to the summed prestige even when the parts did not change.
    int _BuildingPrestige = GetBuildingPrestige( m_iBuildingParts );
    SetXP( _BuildingPrestige, _dispatchEvents );
    
    RefreshVisualParts();
  }
  
  public Boolean GetPartColor( String _partName, out Color _color ){
    _color = Color.white;
    CVisualStationaryPartHelper lHelper = Visual.GetComponent<CVisualStationaryPartHelper>();
    if( lHelper == null ){
      return false;
    }
    return lHelper.GetPartColor(_partName, out _color);
  }
  
  /// <summary>
  /// Sums the PRESTIGE harbor value of each part that has a known description, truncating each
  /// value to int. Unknown or empty ids add 0, and a null list gives 0.
  /// </summary>
  public int GetBuildingPrestige( int[] _itemList ) {
    if( _itemList == null ) {
      return 0;
    }
    
    int _BuildingValueResult = 0;
    // Gather the Values from the given BuildingPart List!
    for( int i = 0; i < _itemList.Length; i++ ){
      CEntityDescriptionBuildingPart lBuildingPartDescription = CDescriptionRegistry.Instance.GetBuildingPartDescriptionOrNull( _itemList[i] );
      if( lBuildingPartDescription != null ){
        _BuildingValueResult += (int)lBuildingPartDescription.GetHarborValue( CRTypes.EHarborValue.PRESTIGE );
      }
    }  
    return _BuildingValueResult;
  }
  
  public void RefreshVisualParts() {
    if( Visual != null && m_iBuildingParts != null ) {
      CVisualStationaryPartHelper helper = Visual.GetComponent<CVisualStationaryPartHelper>();
      if( helper != null ) {
        helper.UpdateVisibility( m_iBuildingParts );
      }
    }
  }

  protected virtual void OnNewStage( int _CurrentStage ) {
    // Re-applies the current parts, which recomputes XP and refreshes visuals for the new stage.
    SetBuildingParts(m_iBuildingParts, false);
    dirty = true;
  }

  public CVisualStationary VisualStationary {
    get {
      return m_Visual as CVisualStationary;
    }set {
      m_Visual = value;
    }
  }

  public int CurrentStage {
    get {
      return m_CurrentStage;
    }
  }

  public virtual bool IsStationaryEmpty() {
    return true;
  }

  public override void FromDescription(CEntityDescriptionContainer _Description) {
    base.FromDescription(_Description);
  }

  public override void CreateVisualObject() {
    CEntityDescriptionStationary lStationaryDescription = m_DescriptionContainer.StationaryDescription;
    CDralaviaDebug.Assert( lStationaryDescription != null, "entity description is not a stationary description");

    // A stage index past the described stages creates no visual and leaves m_Visual unchanged.
    if( m_CurrentStage < lStationaryDescription.m_Stages.Length ) {
      CVisualStationary lVisualStationary = CEntityFactory.Instance.CreateBuildingVisual( lStationaryDescription.m_Stages[m_CurrentStage].m_PrefabName );
      lVisualStationary.EntityGridObject  = this;
      lVisualStationary.transform.SetParent( EntityRootObject.transform, false );
      m_Visual = lVisualStationary;
      
      // Parts are sorted into cells before validation, so defaults fill only cells that are really
      // empty.
      RefineBuildingPartsToCategorieCell( ref m_iBuildingParts );
      for( int i = 0; i < m_iBuildingParts.Length; i++ ){
        if( m_iBuildingParts[i] > 0 ){
          // An unknown part id is cleared so the default for that cell can take its place.
          if( CDescriptionRegistry.Instance.GetBuildingPartDescriptionOrNull( m_iBuildingParts[i] ) == null ) {
            CDralaviaDebug.LogWarning("Attached PartObject not Found. Try Reset to Default");
            m_iBuildingParts[i] = -1;
          }
        }
        if( m_iBuildingParts[i] <= 0 ){
          // Example: cell 1 with description id 42 gives 2*10000000 + 42*10000 = 20420000. The
          // default is used only if a part description with that id exists.
          int lDefaultId = (i+1) * 10000000 + DescriptionContainer.Description.GetId() * 10000;
          if( CDescriptionRegistry.Instance.GetBuildingPartDescriptionOrNull( lDefaultId ) != null ) {
            m_iBuildingParts[i] = lDefaultId;
          }
        }
      }
      
      RefreshVisualParts();
    }
  }

  public override void OnPosChanged() {
    this.ForEachProducer( _OnPosChanged );
  }

  public void _OnPosChanged( CRProducerBase _Producer ){
    _Producer.OnPosChanged( GridPosition );
  }

  public virtual void OnVisualsChanged() {
    this.ForEachProducer( _OnVisualsChanged );
  }

  public void _OnVisualsChanged( CRProducerBase _Producer ){
    _Producer.OnVisualsChanged();
  }


  protected override void OnInit() {
    base.OnInit();
    // The visual is positioned at the tile center before grid placement, and a failed placement is
    // only logged.
    VisualStationary.GridPosition = GridPosition;
    VisualStationary.transform.position = CTerrain.TileMap.GetTileCenterPosition(
      GridPosition.x, GridPosition.y
    );

    if( Grid != null && Grid.EntityGrid != null ) {
      if( ! PlaceOnGrid( Grid, GridPosition, EntityFlipped ) ) {
        CDralaviaDebug.LogWarning( "Entity " + ToString() + " was in savegame which can not be placed! Very bad, should NEVER happen!!!" );
      }
    } 
  }

  public override void RemoveFromGrid( CGrid _Grid ) {
    base.RemoveFromGrid( _Grid );
  }

  public virtual bool PlaceOnGrid( CGrid _Grid, SGridPos _GridPos, bool _flipped )
  {
    bool lSuccess = base.PlaceOnGrid( _Grid, _GridPos, _flipped );
    return lSuccess;
  }

  public bool IsUpgradable() {
    CEntityDescriptionStationary lStationaryDescription = m_DescriptionContainer.StationaryDescription;
    return lStationaryDescription.IsUpgradable( CurrentStage + 1 );
  }

  public bool TryStartResourceProduction() {
    CResourceProducer lResourceProducer = GetResourceProducer();
    
    if( lResourceProducer == null )
      return false;

    // A producer that is not ready shows a message and returns false.
    if( !lResourceProducer.IsReadyForProduction ) {
       CMessageHUD.Instance.DisplayMessage( CDralaviaLocaManager.GetInstance().Get( 30000 ), MessageHUDStyle.MessageBox, MessageHUDType.INSTANT );
      return false;
    }

    CEntityDescriptionStationary lStationaryDescription = DescriptionContainer.StationaryDescription;
    // Efficiency is set from the current stage before starting, so production runs with that
    // stage's efficiency.
    lResourceProducer.m_Efficiency = lStationaryDescription.GetStageEfficiency(m_CurrentStage);
  
    return lResourceProducer.TryStartProduction();
  }

  public CResourceProducer GetResourceProducer() {
    CResourceProducer lResourceProducer = null;
    // When residing in a foreign game, the CForeignGameProducer is used instead of the plain
    // resource producer.
    if( m_IsResidingInForeignGame ) {
      lResourceProducer = GetProducer<CForeignGameProducer>();
    } else {
      lResourceProducer = GetProducer<CResourceProducer>();
    }    
    
    return lResourceProducer;
  }

  public bool IsResourceProducer() {
    // Uses GetProducerOrNull and ignores the foreign-game switch in GetResourceProducer.
    CResourceProducer lResourceProducer = GetProducerOrNull<CResourceProducer>();
    return (lResourceProducer == null)? false : true;
  }
  
  public bool IsProducingResources() {
    CResourceProducer lResourceProducer = GetProducerOrNull<CResourceProducer>();
    if( lResourceProducer != null && lResourceProducer.IsRunning )
      return true;
    return false;
  }

  public void PlaySelectionAnimation() {
    if( m_SelectionAnimation != null )
      m_SelectionAnimation.Play();
  }

  public override CSerializedEntity Serialize() {
    CSerializedStationary _Serialized = new CSerializedStationary();
    CSerializedEntity _BaseSerialized = _Serialized;
    // The record is passed by ref through the override chain, and each override rejects records
    // that are not CSerializedStationary.
    OnSerializeEntityInto( ref _BaseSerialized );
    return _BaseSerialized;
  }

  protected override void OnSerializeEntityInto( ref CSerializedEntity _data ) {
    if( ! ( _data is CSerializedStationary ) )
      throw new GameConfigException( "CEntityStationary OnSerialize => Object is not of Type CSerializedStationary or NULL !" );

    base.OnSerializeEntityInto(ref _data);

    CSerializedStationary serializedEntity = _data as CSerializedStationary;
    // Destroyed entities save only base data. Only non-empty part cells are written, under the key
    // P plus the cell index.
    if( !IsDestroyed ) {
      serializedEntity.stage = CurrentStage;
      serializedEntity.IsExtraBuilding = m_bIsExtraBuilding;

      for( int i = 0; i < m_iBuildingParts.Length; i++ ){
        if( m_iBuildingParts[i] > 0 ){
          serializedEntity.m_UserData.SetUserData( "P"+i.ToString(), m_iBuildingParts[i] );
        }
      }
    }
  }


  public override void OnDeSerialize( CSerializedEntity _data ) {
    if( ! ( _data is CSerializedStationary ) )
      throw new GameConfigException( "CEntityStationary OnDeSerialize => Object is not of Type CSerializedStationary or NULL !" );

    base.OnDeSerialize( _data );

    CSerializedStationary serializedEntity = _data as CSerializedStationary;
    if( !IsDestroyed ) {
      m_CurrentStage = serializedEntity.stage;
      m_bIsExtraBuilding = serializedEntity.IsExtraBuilding;

      // A missing key means an empty cell, so every cell is overwritten and none keeps an earlier
      // value. XP is then recomputed from the loaded parts without dispatching events.
      for( int i = 0; i < m_iBuildingParts.Length; i++ ){
        if( serializedEntity.m_UserData.HasUserData( "P"+i.ToString() ) ){
          m_iBuildingParts[i] = serializedEntity.m_UserData.GetUserDataInt( "P"+i.ToString(), m_iBuildingParts[i] );
        }else{
          m_iBuildingParts[i] = -1;
        }
      }

      int _BuildingPrestige = GetBuildingPrestige( m_iBuildingParts );
      SetXP( _BuildingPrestige, false );

      RefreshVisualParts();
    }
  }

  public override String ToString() {
    CEntityDescriptionStationary lStationaryDescription = DescriptionContainer.StationaryDescription;
    return lStationaryDescription.m_Name + " uid:" + uid + " id:" + lStationaryDescription.m_Id;
  }

  public override String ToStringDetailed() {
    CEntityDescriptionStationary lStationaryDescription = DescriptionContainer.StationaryDescription;
    return lStationaryDescription.m_Name + " uid:" + uid + " id:" + lStationaryDescription.m_Id + 
      " lvl: " + Level.ToString() + " stage:" + m_CurrentStage + " at [" + GridPosition.x + "," + GridPosition.y + "]" +
      m_SlotManager.ToStringDetailed();
  }

  /// <summary>
  /// For each harbor value type except NONE, adds (base + current stage value) * stage efficiency
  /// into _Values. Example: base 10, stage 5 and efficiency 0.5 add 7.5. A type counts when the
  /// base description defines it or its stage value is non-zero. The dictionary must already hold
  /// each such key, because += reads the key first.
  /// </summary>
  public virtual void CollectHarborValues( Dictionary<CRTypes.EHarborValue,float> _Values ) {
    CEntityDescriptionStationary lStationaryDescription = DescriptionContainer.StationaryDescription;
    CHarborValuesDescription lHarborValueDescription = lStationaryDescription.GetHarborValuesDescription();

    if( lHarborValueDescription == null )
      return;

    CRTypes.EHarborValue[] lHarborValueTypes = (CRTypes.EHarborValue[])Enum.GetValues( typeof(CRTypes.EHarborValue) );
    float lEfficiency = lStationaryDescription.GetStageEfficiency( m_CurrentStage );
    foreach( CRTypes.EHarborValue eHarborValueType in lHarborValueTypes ) {
      if( eHarborValueType == CRTypes.EHarborValue.NONE )
        continue;

      bool lApplyEfficiency = true;

      CHarborValuesDescription lCurrentStageHarborValueDescription = lStationaryDescription.GetStageHarborValuesDescription( m_CurrentStage );
      float lCurrentStageValue = 0f;
      float lBaseValue = 0f;
      if( lCurrentStageHarborValueDescription != null ) {
        lCurrentStageHarborValueDescription.GetHarborValue( eHarborValueType, ref lCurrentStageValue );
      }
      if( lHarborValueDescription.GetHarborValue( eHarborValueType, ref lBaseValue ) || lCurrentStageValue != 0 ) {
        _Values[eHarborValueType] += (lBaseValue + lCurrentStageValue) * ( lApplyEfficiency ? lEfficiency : 1f );
      }
    }
  }

  public virtual void ProcessSellStationary() {
    // For each part whose id has non-zero last four digits, adds that part to the inventory and
    // removes the item whose id has those digits zeroed. Example: part 20420003 is added and
    // 20420000 removed.
    foreach( int partId in m_iBuildingParts.Where( part => part > 0 && part % 10000 > 0 ) ) {
      CInventoryManager.Instance.Inventory.AddItem( partId, 1, new CResourceKPI( EKPIReason.REASON_UPGRADE, uid, EntityId ) );
      CInventoryManager.Instance.Inventory.RemoveItem( partId / 10000 * 10000, 1, new CResourceKPI( EKPIReason.REASON_UPGRADE, uid, EntityId ) );
    }
  }
}
