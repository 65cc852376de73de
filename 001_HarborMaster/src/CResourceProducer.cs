/*
 * Base for producers that turn an input resource table into output resources over a timed cycle,
 * with the tables and time picked per sub-product dataset. FromDescription loads the per-dataset
 * in, out and time tables. TryStartProduction picks a dataset and amount, checks and consumes the
 * player's resources, sets the time span and restarts the cycle. Finishing notifies the production
 * manager, and claiming spawns the output: efficiency is applied, then each item goes to the
 * inventory, the owning factory or the player's resources, with a claim icon and notifications.
 * Efficiency is the one value this class adds to serialized state.
 */
using System;
using System.Collections.Generic;
using HarborMaster;
using HarborMaster.KPI;
using UnityEngine;
using System.Reflection;

[Obfuscation(Exclude = true)]
public abstract class CResourceProducer : CRProducerBase
{
    /// <summary>
    /// Listeners called with this producer and the final spawned list, only after
    /// OnResourcesSpawned accepts a spawn; DeInit clears them.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CResourceProducer, List<CResourceItemData>>> delegateResourcesSpawned;
    
    /// <summary>
    /// Multiplier for output amounts at spawn time, rounded to the nearest integer; XP,
    /// collectables and products are exempt; saved in userdata1.
    /// </summary>
    public float m_Efficiency = 1.0f;
    
    public int EnergyCost = 1;
    
    /// <summary>
    /// Per-dataset tables indexed by sub-product, taken from the producer description and read
    /// through the GetSave accessors, which return scaled clones.
    /// </summary>
    private CResourceTable[] m_InTable;
    protected CResourceTable[] m_OutTable;
    /// <summary>
    /// Per-dataset production times in seconds; a missing, out-of-range or non-positive entry falls
    /// back to the description's time span.
    /// </summary>
    protected int[] m_TimeTable;

    /// <summary>
    /// Set only when OnResourcesSpawned accepts a spawn, and holds the list after efficiency.
    /// </summary>
    protected List<CResourceItemData> m_lastSpawnedResources;

    /// <summary>
    /// Returns a clone of the dataset's input table scaled by the current production amount. It
    /// returns an empty table when the array, index or entry is missing, so callers never get null.
    /// Example: a row of 3 with m_iProductionAmount 2 returns 6, and the stored row stays 3.
    /// </summary>
    public CResourceTable GetSaveInTable(int idx)
    {
        if (m_InTable == null)
        {
            return new CResourceTable();
        }

        if (idx < 0 || idx >= m_InTable.Length)
        {
            return new CResourceTable();
        }

        if (m_InTable[idx] == null)
        {
            return new CResourceTable();
        }

        // Clone first so the multiplication below changes only the copy and never the
        // description's shared table.
        CResourceTable retVal = m_InTable[idx].Clone();

        // adjust amount
        if (m_iProductionAmount > 1)
        {
            for (int i = 0; i < retVal.GetNumRows(); i++)
            {
                CResourceTable.CTableRow r = retVal.GetRow(i);
                r.amount *= m_iProductionAmount;
            }
        }

        return retVal;
    }
    
    /// <summary>
    /// Mirrors GetSaveInTable for the output side, so input and output scale by the same production
    /// amount.
    /// </summary>
    public CResourceTable GetSaveOutTable(int idx)
    {
        if (m_OutTable == null)
        {
            return new CResourceTable();
        }
        
        if (idx < 0 || idx >= m_OutTable.Length)
        {
            return new CResourceTable();
        }
        
        if (m_OutTable[idx] == null)
        {
            return new CResourceTable();
        }
        
        CResourceTable retVal = m_OutTable[idx].Clone();
        
        // adjust amount
        if (m_iProductionAmount > 1)
        {
            for (int i = 0; i < retVal.GetNumRows(); i++)
            {
                CResourceTable.CTableRow r = retVal.GetRow(i);
                r.amount *= m_iProductionAmount;
            }
        }
        
        return retVal;
    }

    /// <summary>
    /// Example: with a time table {0, 120}, index 1 gives 120, while index 0 or 5 gives the
    /// description's total seconds.
    /// </summary>
    public int GetSaveProductionTime(int idx)
    {
        if (m_TimeTable == null)
        {
            return m_DescriptionTimeSpan.SecondsTotal;
        }

        if (idx < 0 || idx >= m_TimeTable.Length)
        {
            return m_DescriptionTimeSpan.SecondsTotal;
        }

        if (m_TimeTable[idx] <= 0)
        {
            return m_DescriptionTimeSpan.SecondsTotal;
        }
        
        return m_TimeTable[idx];
    }
    
    /// <summary>
    /// Input, output and time all use the dataset last chosen by TryStartProduction.
    /// </summary>
    public virtual CResourceTable GetInTable()
    {
        return GetSaveInTable(m_iProductionDataset);
    }

    public CResourceTable OutTable
    {
        get { return GetSaveOutTable(m_iProductionDataset); }
    }

    public int GetProductionTime
    {
        get { return GetSaveProductionTime(m_iProductionDataset);}
    }

    public override void Init(CEntity _Owner)
    {        
        base.Init(_Owner);
    }

    /// <summary>
    /// Drops all spawn listeners before the base teardown runs.
    /// </summary>
    public override void DeInit()
    {
        if (delegateResourcesSpawned != null)
        {
            delegateResourcesSpawned.Clear();    
        }
        
        base.DeInit();
    }

    /// <summary>
    /// Scales the dataset's time by the factor and rounds up; a factor of zero or below counts as
    /// 1. Example: 90 s at 0.333 gives ceil(29.97) = 30.
    /// </summary>
    public int CalcProductionTime(float _fTimeFactor, int _iSubProductIdx)
    {
        if (_fTimeFactor <= 0.0f)
        {
            _fTimeFactor = 1.0f;
        }
        int iTime = GetSaveProductionTime(_iSubProductIdx);

        // The unscaled case returns the stored integer with no float round trip.
        if (_fTimeFactor == 1.0f)
        {
            return iTime;
        }
        
        return Mathf.CeilToInt((float)iTime * _fTimeFactor);
    }

    public STimeSpan CalcProductionTimeSpan(float _fTimeFactor, int _iSubProductIdx)
    {
        return new STimeSpan(CalcProductionTime(_fTimeFactor, _iSubProductIdx));
    }
    
    /// <summary>
    /// Charges overrideCost instead of the dataset's input table. This path does not call
    /// PreStartProduction, and it takes its time span from CalcProductionTimeSpan with the given
    /// factor.
    /// </summary>
    public virtual bool TryStartProduction(CResourceTable overrideCost, int subProduct, int Amount, float _fTimeFactor)
    {
        // Clamps the inputs: an Amount of 0 becomes 1 and a negative subProduct becomes 0. These
        // fields stay set even when the check below returns false.
        m_iProductionAmount = Mathf.Max(1, Amount);
        m_iProductionDataset = Mathf.Max(0, subProduct);
        
        CResourceTable InTable = GetInTable();
        // A null override cost passes the check.
        if (!CheckResources(overrideCost))
        {
            return false;
        }

        // finally consume in-table
       CPlayerManager.Instance.ConsumeResources(overrideCost, new CResourceKPI(EKPIReason.REASON_PRODUCTION, uid, Owner.EntityId));

       m_TimeSpan = CalcProductionTimeSpan(_fTimeFactor, subProduct); // overwrite configured production time span				
        Restart();
        return true;  
    }
    
    /// <summary>
    /// Uses dataset 0 and amount 1.
    /// </summary>
    public virtual bool TryStartProduction()
    {
        return TryStartProduction(0, 1);
    }
    
    /// <summary>
    /// Checks the scaled input table, lets a subclass prepare the dataset, consumes the input, and
    /// then restarts with the base TimeSpan.
    /// </summary>
    public virtual bool TryStartProduction(int subProduct, int Amount)
    {
        m_iProductionAmount = Mathf.Max(1, Amount);
        m_iProductionDataset = Mathf.Max(0, subProduct);

        CResourceTable InTable = GetInTable();
        if (!CheckResources(InTable))
        {
            return false;
        }
        
        // Runs after the check and before consumption, so a subclass sees the chosen dataset while
        // nothing has been spent yet.
        PreStartProduction();
        
        // finally consume in-table
        if (InTable != null)
        {
            CPlayerManager.Instance.ConsumeResources(InTable, new CResourceKPI(EKPIReason.REASON_PRODUCTION, uid, Owner.EntityId));
        }

        m_TimeSpan = TimeSpan; // overwrite configured production time span				
        Restart();
        return true;  
    }

    /// <summary>
    /// Returns true for null. Otherwise the player manager returns a shortfall table, and any row
    /// in it means the player lacks something.
    /// </summary>
    protected bool CheckResources(CResourceTable _InTable)
    {
        if (_InTable != null)
        {
            CResourceTable resDiff = CPlayerManager.Instance.CheckResources(_InTable);
            if (resDiff.HasRows())
            {
                return false;
            }
        }

        return true;
    }
    
    // called by TryStart before in-resources are consumed. a possibility for loading dataset specific out-tables and similar stuff
    protected virtual void PreStartProduction()
    {
    }

    /// <summary>
    /// Keeps references to the description's arrays; the accessors clone before scaling, so these
    /// shared arrays are not changed.
    /// </summary>
    public override void FromDescription(CProducerDescription _Desc)
    {
        m_InTable = _Desc.m_inTable;
        m_OutTable = _Desc.m_outTable;
        m_TimeTable = _Desc.m_TimeTable;

        base.FromDescription(_Desc);
    }

    protected override void OnStarted()
    {
        base.OnStarted();
    }
    
    /// <summary>
    /// The base runs first, then the production manager is told this resource producer finished.
    /// </summary>
    protected override void OnFinished()
    {
        base.OnFinished();
        CProductionManager.Instance.NotifyResourceProductionFinished(this);
    }
    
    /// <summary>
    /// Output is spawned on claim, after the base claim handling.
    /// </summary>
    protected override void OnClaim()
    {
        base.OnClaim();
        
        SpawnResourcesImpl();
    }

    /// <summary>
    /// Subclasses can override this to change the spawn level; the default uses the owner's level.
    /// </summary>
    protected virtual void SpawnResourcesImpl()
    {
        SpawnResources(m_Owner.Level);
    }
    
    /// <summary>
    /// Returns the type of the first product in the current out table, generated without a spawn
    /// level, or NONE if the table holds no product.
    /// </summary>
    public CRTypes.EResourceType FetchFirstProductType()
    {
        List<CResourceItemData> outTable = OutTable.GenerateResourceItems();

        //fetch table for one resource:
        List<CResourceItemData> singleResItem = new List<CResourceItemData>();

        for (int j = 0; j < outTable.Count; j++)
        {
            // if first element is product use this type
            if (CRTypes.IsProduct(outTable[j].type))
            {
                return outTable[j].type;
            }
        }

        return CRTypes.EResourceType.NONE;
    }

    /// <summary>
    /// Generates output for the level and applies efficiency to clones. OnResourcesSpawned can then
    /// veto the spawn; otherwise each item is granted and gets a claim icon.
    /// </summary>
    protected void SpawnResources(int _spawnLevel)
    {
        if (OutTable == null)
        {
            return;
        }

        List<CResourceItemData> outResources = OutTable.GenerateResourceItems(_spawnLevel);
        
        // only apply efficiency for resources not the same as this producer produce
        List<CResourceItemData> resourcesAfterEfficiencyApplied = new List<CResourceItemData>();
        for (int i = 0; i < outResources.Count; i++)
        {
            // The clone takes the efficiency change, so the generated items stay as they were.
            CResourceItemData resItem = outResources[i].Clone();
            if (resItem.type != CRTypes.EResourceType.XP && // exception: the player XP stacks up to achieve an additional level boost, so every Resources that generates XP will ignore efficiency
                resItem.type != CRTypes.EResourceType.COLLECTABLE &&  // exeption: collecting should always yield full amount
                !CRTypes.IsProduct(resItem.type))     // exception: a product should never be actually changed my multiplicative factors on resource level
            {
                // Example: amount 4 at efficiency 0.6 gives RoundToInt(2.4) = 2.
                resItem.amount = Mathf.RoundToInt(resItem.amount * m_Efficiency);                
            }
            resourcesAfterEfficiencyApplied.Add(resItem);
        }

        // A false return drops the whole spawn: no listeners, grants, icons or notifications.
        if (OnResourcesSpawned(resourcesAfterEfficiencyApplied))
        {
            m_lastSpawnedResources = resourcesAfterEfficiencyApplied;
            if (delegateResourcesSpawned != null && delegateResourcesSpawned.Valid)
            {
                delegateResourcesSpawned.Invoke(this, resourcesAfterEfficiencyApplied);
            }
            CPlayerManager.Instance.NotifyResourceGenerated(CRTypes.EResourceGenerationCause.Production, resourcesAfterEfficiencyApplied);
            for (int i=0; i < resourcesAfterEfficiencyApplied.Count; i++)
            {
                CResourceItemData resItem = resourcesAfterEfficiencyApplied[i];
          
                CResourceKPI resKPI = new CResourceKPI(EKPIReason.REASON_PRODUCTION, uid, Owner.EntityId);
                resKPI.affectedProducer = typeId;
                // Collectables go to the inventory under their sub-resource type, products go to
                // the owning factory, and everything else adjusts the player's resources.
                if (resItem.type == CRTypes.EResourceType.COLLECTABLE)
                {
                    CInventoryManager.Instance.Inventory.AddItem(resItem.subResourceType, resItem.amount, resKPI);
                }
				else if (CRTypes.IsProduct(resItem.type))
				{
					CEntityBuildingFactory factory = m_Owner as CEntityBuildingFactory;

					if (factory != null)
					{
						// One AddProduct call per unit, so a product of amount 3 is added three
						// times.
						for (int j = 0; j < resItem.amount; j++)
						{
							factory.AddProduct(resItem.type);
						}
					}else
					{
						CDralaviaDebug.LogWarning("Producing of Product cant add Spawned Products to Factory, cause Factory is NULL!");
					}
				}else
				{     
                    CPlayerManager.Instance.AdjustResourceAmount(resItem.type, resItem.amount, false, resKPI);
                }

                // Every item gets a claim icon and a produced notification whichever branch it
                // took, even when the factory was missing.
                CClaimIcon2 claimIcon = CMainGUI.Instance.CreateClaimIcon(resItem, OwnerVisual.GetClaimPosition(), Owner);
                claimIcon.SetIconClaimTime(m_fIconAutoClaimTime);
                // The position and layer come from the owner's visual, so the icon sits at the
                // owner's claim point in the owner's render layer.
                claimIcon.transform.position = m_Owner.Visual.GetClaimPosition();
                claimIcon.gameObject.layer = m_Owner.Visual.gameObject.layer;

                CProducedResource producedResource = new CProducedResource(resItem, this);
                CProductionManager.Instance.NotifyResourceProduced(producedResource);
            }
        }
    }
    
    /// <summary>
    /// Subclass hook to inspect or veto the final list; returning false cancels every grant and
    /// notification.
    /// </summary>
    protected virtual bool OnResourcesSpawned(List<CResourceItemData> _resources)
    {
        return true;
    }
    
    //--------------------------------------------------
    // serialization
    //--------------------------------------------------
    public override CSerializedProducer Serialize()
    {
        CSerializedProducer serialData = base.Serialize();
        // Efficiency travels in userdata1; OnDeSerialize reads it back from the same slot after
        // the base restore.
        serialData.userdata1 = m_Efficiency;
        return serialData;
    }

    public override void OnDeSerialize(CSerializedProducer _serialData)
    {
        base.OnDeSerialize(_serialData);
        m_Efficiency = _serialData.userdata1;
    }
}
