/*
 * Factory building that tracks a connected quest, reports which products it can make and at what
 * level, starts production through a buy dialog, and shows an idle gear-wheel overhead icon when
 * it has nothing to do. A product appears in three forms: its resource type, its internal id (the
 * index into the first product producer's out tables and into the wish definition's product
 * wishes) and its wish id from CCharacterWishManager. The lookup methods convert between these
 * forms. TryStartProduction checks level, free producers and free stock, stores the chosen
 * producer in two fields and hands off to OnTryProductionResult, which runs after the dialog and
 * clears that state. Slot changes, stage changes, wish links and deserialization call
 * UpdateInactiveHandling directly, while producer claims go through a flag that OnUpdate reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HarborMaster;
using UnityEngine.UI;

public class CEntityBuildingFactory : CEntityBuilding
{
    /// <summary>
    /// Producer and internal product id chosen in TryStartProduction, held until
    /// OnTryProductionResult uses them after the buy dialog closes; the producer is reset to null
    /// there on every outcome.
    /// </summary>
    private CBuildingResourceProductProducer m_TryStartProducer = null;
    private int m_TryStartInternalProductId = 0;

    protected CQuest m_connectedQuest = null;

    public CQuest ConnectedQuest
    {
        get { return m_connectedQuest; }
        // The entity is marked dirty only on a real change, so assigning the quest it already
        // holds leaves the dirty flag untouched.
        set
        {
            if (value == m_connectedQuest)
            {
                return;
            }
            dirty = true;
            m_connectedQuest = value;
        }
    }

    /// <summary>
    /// Starts true so the first OnUpdate refreshes the idle icon; OnProducerClaimed sets it again
    /// to put off a refresh until the next update.
    /// </summary>
    private bool m_bDelayLoopInactiveTest = true;

    /// <summary>
    /// Handle of the gear-wheel overhead element currently shown, or null when none;
    /// UpdateInactiveHandling uses it to avoid adding the element twice and to know which instance
    /// to remove.
    /// </summary>
    private COverheadElement m_InactiveOverhead = null;

    public CEntityBuildingFactory() : base()
    {

    }

    public override CSerializedEntity Serialize()
    {
        return base.Serialize();
    }

    /// <summary>
    /// Writes the connected quest's uid under the user-data key "cq", or -1 when no quest is
    /// linked; a destroyed building writes nothing for it. The type check runs before the base
    /// call, so a wrong payload throws before anything is written.
    /// </summary>
    protected override void OnSerializeEntityInto(ref CSerializedEntity _data)
    {
        if (!(_data is CSerializedStationary))
        {
            throw new GameConfigException("CEntityBuildingFactory OnSerialize => Object is not of Type CSerializedStationary or NULL !");
        }
        base.OnSerializeEntityInto(ref _data);

        CSerializedStationary lData = _data as CSerializedStationary;
        
        if (!IsDestroyed)
        {
            int questUid = -1;
            if(ConnectedQuest != null)
            {
                questUid = ConnectedQuest.uid;
            }
            lData.m_UserData.SetUserData("cq", questUid);
        }
    }

    /// <summary>
    /// Restores the quest link from the "cq" key written by OnSerializeEntityInto. If there is no
    /// quest manager, the stored value is -1, or the uid no longer names an active quest, the link
    /// is cleared rather than left at its previous value.
    /// </summary>
    public override void OnDeSerialize(CSerializedEntity _data)
    {
        if (!(_data is CSerializedStationary))
        {
            throw new GameConfigException("CEntityBuildingFactory OnDeSerialize => Object is not of Type CSerializedStationary or NULL !");
        }
        base.OnDeSerialize(_data);
        
        CSerializedStationary lData = _data as CSerializedStationary;        
        if (!IsDestroyed)
        {
            if (CQuestManager.Instance == null)
            {
                ConnectedQuest = null;
                return;
            }

            int questUid = lData.m_UserData.GetUserDataInt("cq");
            if(questUid != -1)
            {
                CQuest quest = CQuestManager.Instance.GetActiveQuestOrNull(questUid);
                if (quest != null)
                {
                    ConnectedQuest = quest;
                }
                else
                {
                    ConnectedQuest = null;
                }
            }
            else
            {
                ConnectedQuest = null;
            }
        }
    }
   
    /// <summary>
    /// Counts product slots that are both bought and empty; empty slots that are not bought are
    /// left out. Example: four slots, three bought, one of those holding a product, gives 2.
    /// </summary>
    public int GetNumFreeProductSlots()
    {
        List<CSlotBase> slotList = GetSlots(CRTypes.ESlotType.PRODUCT);
        int numFreeSlots = 0;
        foreach(var slot in slotList)
        {
            if(!slot.IsUsed && slot.Bought)
            {
                numFreeSlots++;
            }
        }
        return numFreeSlots;
    }

    /// <summary>
    /// Counts product slots whose Data equals the given resource type's enum value, whether or not
    /// the slot is bought.
    /// </summary>
    public int GetNumUsedProductSlots(CRTypes.EResourceType _product)
    {
        List<CSlotBase> slotList = GetSlots(CRTypes.ESlotType.PRODUCT);
        int numFreeSlots = 0;
        foreach (var slot in slotList)
        {
            if (slot.Data == (int)_product)
            {
                numFreeSlots++;
            }
        }
        return numFreeSlots;
    }

    /// <summary>
    /// Counts bought producer slots, whether or not the producer in them is working.
    /// </summary>
    public int GetNumUsedProductProducerSlots()
    {
        List<CSlotBase> slotList = GetSlots(CRTypes.ESlotType.PRODUCTPRODUCER);
        int numFreeSlots = 0;
        foreach (var slot in slotList)
        {
            if (slot.Bought)
            {
                numFreeSlots++;
            }
        }
        return numFreeSlots;
    }

    /// <summary>
    /// The product count is the number of table definitions on the first product producer found, or
    /// 0 when the building has none.
    /// </summary>
    public int GetNumProducts()
    {
        CBuildingResourceProductProducer firstProducer = GetProducerOrNull<CBuildingResourceProductProducer>();
        if(firstProducer == null)
        {
            return 0;
        }
        return firstProducer.Description.GetNumTableDefinitions();
    }

    /// <summary>
    /// Maps an internal id to its resource type through the first producer's out table; ids at or
    /// beyond the table count give NONE.
    /// </summary>
    public CRTypes.EResourceType GetProductTypeFromInternalId(int internalProductId)
    {
        CBuildingResourceProductProducer firstProducer = GetProducerOrNull<CBuildingResourceProductProducer>();
        if (firstProducer != null && firstProducer.Description.GetNumTableDefinitions() > internalProductId)
        {
            return firstProducer.Description.GetSaveOutTable(internalProductId).GetProduct();
        }
        return CRTypes.EResourceType.NONE;
    }

    /// <summary>
    /// Out-of-range ids and a missing producer still reach the wish manager, which is then asked
    /// for the info of NONE.
    /// </summary>
    public CTexNameLocaInfo GetProductInfo(int internalProductId)
    {
        CBuildingResourceProductProducer firstProducer = GetProducerOrNull<CBuildingResourceProductProducer>();
        if (firstProducer != null && firstProducer.Description.GetNumTableDefinitions() > internalProductId)
        {
            CRTypes.EResourceType type = firstProducer.Description.GetSaveOutTable(internalProductId).GetProduct();
            return GetProductInfoByProductType(type);
        }
        return GetProductInfoByProductType(CRTypes.EResourceType.NONE);
    }

    public virtual CTexNameLocaInfo GetProductInfoByProductType(CRTypes.EResourceType type)
    {
        return CCharacterWishManager.Instance.GetProductInfo(DescriptionContainer.Id, type);
    }

    /// <summary>
    /// Linear search of the out tables. The first index whose product matches is returned, and -1
    /// when there is no match or no producer. Example: tables producing PRODUCT_3 then PRODUCT_1
    /// give 1 for PRODUCT_1.
    /// </summary>
    public int GetInternalProductIdFromType(CRTypes.EResourceType _type)
    {
        CBuildingResourceProductProducer firstProducer = GetProducerOrNull<CBuildingResourceProductProducer>();
        if (firstProducer != null)
        {
            int numProducts = firstProducer.Description.GetNumTableDefinitions();
            for (int i = 0; i < numProducts; i++)
            {
                if (_type == firstProducer.Description.GetSaveOutTable(i).GetProduct())
                {
                    return i;
                } 
            }
        }

        return -1;
    }

    /// <summary>
    /// _bAssert chooses between throwing and returning -1 for a type that is not a product; valid
    /// products get the id computed from this entity's id and the type.
    /// </summary>
    public int GetWishIdFromProductType(CRTypes.EResourceType _type, bool _bAssert)
    {
        if (!CRTypes.IsProduct(_type))
        {
            if(_bAssert)
            {
                throw new GameConfigException("Get Invalid type in GetWishIdFromProduct : " + _type.ToString());
            }
            return -1;
        }
        return CCharacterWishManager.Instance.CalcProductId(EntityId, _type);
    }

    /// <summary>
    /// Reverse of GetWishIdFromProductType: each product in the out tables is turned into a wish id
    /// and compared with _wishId. The checks run in order (production wish, same building, any
    /// products, producer present), and each failure throws when _bAssert is set or returns NONE
    /// otherwise.
    /// </summary>
    public CRTypes.EResourceType GetProductTypeFromWishId(int _wishId, bool _bAssert)
    {
        if (!CCharacterWishManager.Instance.IsWishProduction(_wishId))
        {
            if (_bAssert)
            {
                throw new GameConfigException("GetProductTypeFromWishId received invalid wish [no product wish](" + _wishId + ")!");
            }
            return CRTypes.EResourceType.NONE;
        }

        if (EntityId != CCharacterWishManager.Instance.GetWishBuildingIdCore(_wishId))
        {
            if (_bAssert)
            {
                throw new GameConfigException("GetProductTypeFromWishId received invalid wish [not for this building](" + _wishId + ")!");
            }
            return CRTypes.EResourceType.NONE;
        }

        int numProducts = GetNumProducts();
        if (numProducts <= 0)
        {
            if (_bAssert)
            {
                throw new GameConfigException("GetProductTypeFromWishId has no Products defined");
            }
            return CRTypes.EResourceType.NONE;
        }

        CBuildingResourceProductProducer firstProducer = GetProducerOrNull<CBuildingResourceProductProducer>();
        if (firstProducer == null)
        {
            if (_bAssert)
            {
                throw new GameConfigException("GetProductTypeFromWishId cant fetch ProductProducer");
            }
            return CRTypes.EResourceType.NONE;
        }

        // Out tables whose product is NONE are skipped.
        for (int i = 0; i < numProducts; i++)
        {
            CRTypes.EResourceType type = firstProducer.GetSaveOutTable(i).GetProduct();

            if (type != CRTypes.EResourceType.NONE)
            {
                int temp = CCharacterWishManager.Instance.CalcProductId(EntityId, type);
                if (temp == _wishId)
                {
                    return type;
                }
            }
        }

        if (_bAssert)
        {
            throw new GameConfigException("GetProductTypeFromWishId received invalid wish [not found in product tables](" + _wishId + ")!");
        }
        
        return CRTypes.EResourceType.NONE;
    }

    /// <summary>
    /// Checks whether a product can start and, if so, opens the buy dialog; the actual start
    /// happens later in OnTryProductionResult. The returned error carries the product's wish id and
    /// the highest-priority failure found, and it stays NOERROR while the dialog is pending.
    /// Configuration faults (no product producer, a NONE product, an owner that is not a building)
    /// throw instead of returning an error.
    /// </summary>
    public CIngameError TryStartProduction(int internalProductId, CBuildingResourceProductProducer producer)
    {
        CIngameError error = new CIngameError(EIngameError.NOERROR);

        //Fetch Total Started.
        int numProducerTotal = 0;
        CBuildingResourceProductProducer temp = null;
        List<CBuildingResourceProductProducer> producers = GetProducers<CBuildingResourceProductProducer>();
        foreach(var itTemp in producers)
        {
            // Each producer that is not ready for production counts as busy and takes one free
            // product slot in the stock check below.
            if(itTemp != null && !itTemp.IsReadyForProduction)
            {
                numProducerTotal++;
            }
            // The first non-null producer serves as the reference for product and level data.
            if(itTemp != null && temp == null)
            {
                temp = itTemp;//temp is used to get required level and total cost.
            }
        }

        if(temp != null)
        {
            CRTypes.EResourceType productType = temp.Description.GetSaveOutTable(internalProductId).GetProduct();
            if (productType != CRTypes.EResourceType.NONE && temp.Owner is CEntityBuilding)
            {
                error.WishId = CCharacterWishManager.Instance.CalcProductId(temp.Owner.EntityId, productType);
                SEntityWishes wishDefinition = temp.Owner.DescriptionContainer.Description.WishDefinition;
                SEntityWishes.SProductWishData productWish = wishDefinition.m_ProductWishes[internalProductId];
                
                // The product's required building level comes from the owner's wish definition,
                // indexed by the same internal id as the out table.
                if(productWish.m_BuildingLevel > (temp.Owner as CEntityBuilding).Level)
                {
                    error.OverrideByHigherPriority(new CIngameError(EIngameError.BUILDINGLEVEL_LOW));
                }
            }
            else
            {
                throw new GameConfigException("Fetch invalid Producer in TryStartProduction");
            }
        }
        else
        {
            throw new GameConfigException("Cant fetch any Product Producer in TryStartProduction");
        }
        
        //Fetch Free Producer...
        if(!producers.Exists(p => p != null && p.IsReadyForProduction))
        {
            // A missing free producer is recorded as an error rather than thrown, which blocks the
            // dialog path below.
            error.OverrideByHigherPriority(new CIngameError(EIngameError.NO_FREE_PRODUCER));
        }

        //Fetch Free Slots.
        if (GetNumFreeProductSlots() - numProducerTotal > 0 && error.IsSuccessed)
        {
            // Once the overall checks pass, the producer passed in must itself be ready and know
            // the product; otherwise a logic exception is thrown.
            if (producer != null && producer.IsReadyForProduction && producer.Description.GetNumTableDefinitions() > internalProductId)
            {
                m_TryStartProducer = producer;
                m_TryStartInternalProductId = internalProductId;

                // The cost is scaled to the building's current level, while the reward is the
                // plain out table; OnTryProductionResult receives the dialog result.
                CResourceTable cost = producer.Description.GetSaveInTable(internalProductId).GenerateResourceTable(Level);
                CResourceTable reward = producer.Description.GetSaveOutTable(internalProductId);

                CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.RC_ASK, 803113, -1, cost, reward, OnTryProductionResult);

                return error;
            }
            else
            {
                throw new HarborMaster.GameLogicException("Cant produce Product while no free Producer is available");
            }
        }
        else
        {
            if(GetNumFreeProductSlots() - numProducerTotal <= 0)
            {
                error.OverrideByHigherPriority(new CIngameError(EIngameError.NO_FREE_SLOT));
            }
            // Calling the callback with a result that is not ok clears any pending producer and
            // also refreshes the idle icon on this failure path.
            OnTryProductionResult(new CDialogResult(null, false));
            return error;
        }
    }

    /// <summary>
    /// Starts production only when the dialog confirmed and a producer is pending. It uses the cost
    /// table from the dialog parameters, quantity 1, and the level table's production-time factor
    /// for this building level.
    /// </summary>
    private void OnTryProductionResult(CDialogResult result)
    {
        if (result != null && m_TryStartProducer != null && result.m_bOk)
        {
            float managerBonus = CStaticDataManager.Instance.GetBuildingLevelTable().GetProductionTimeFactor(Level);
            m_TryStartProducer.TryStartProduction((result.m_DialogParams as CBuyDialogParams).m_CostTable, m_TryStartInternalProductId, 1, managerBonus);
        }
        // Cleared on every outcome, so a later dialog result cannot start a producer chosen
        // earlier.
        m_TryStartProducer = null;
        UpdateInactiveHandling();
    }

    public CTriState IsProductProducing(int _wishId)
    {
        CBuildingResourceProductProducer temp;
        return IsProductProducing(_wishId, out temp);
    }

    /// <summary>
    /// Checks that the wish is a production wish for this building, logging and returning ERROR
    /// otherwise. It then looks for a running producer whose first product maps to the same wish
    /// id. The first match is returned through _producer with SUCCESS; no match gives FAILED and
    /// leaves _producer null.
    /// </summary>
    public CTriState IsProductProducing(int _wishId, out CBuildingResourceProductProducer _producer)
    {
        _producer = null;

        if (!CCharacterWishManager.Instance.IsWishProduction(_wishId))
        {
            CDralaviaDebug.LogError("IsProductProducing received invalid wish [no product wish](" + _wishId + ")!");
            return CTriState.ERROR;
        }

        if (EntityId != CCharacterWishManager.Instance.GetWishBuildingIdCore(_wishId))
        {
            CDralaviaDebug.LogError("IsProductProducing received invalid wish [not for this building](" + _wishId + ")!");
            return CTriState.ERROR;
        }

        List<CBuildingResourceProductProducer> producers = GetProducers<CBuildingResourceProductProducer>();
        foreach (var producer in producers)
        {
            if (producer.IsRunning)
            {
                CRTypes.EResourceType productType = producer.FetchFirstProductType();
                if (productType != CRTypes.EResourceType.NONE)
                {
                    int wishId = CCharacterWishManager.Instance.CalcProductId(EntityId, productType);
                    if (_wishId == wishId)
                    {
                        _producer = producer;
                        return CTriState.SUCCESS;
                    }
                }
            }
        }

        return CTriState.FAILED;
    }

    public CTriState IsProductClaimable(int _wishId)
    {
        CBuildingResourceProductProducer temp;
        return IsProductClaimable(_wishId, out temp);
    }

    /// <summary>
    /// Same validation and search as IsProductProducing, but over producers that report claimable
    /// instead of running.
    /// </summary>
    public CTriState IsProductClaimable(int _wishId, out CBuildingResourceProductProducer _producer)
    {
        _producer = null;

        if (!CCharacterWishManager.Instance.IsWishProduction(_wishId))
        {
            CDralaviaDebug.LogError("IsProductClaimable received invalid wish [no product wish](" + _wishId + ")!");
            return CTriState.ERROR;
        }

        if(EntityId != CCharacterWishManager.Instance.GetWishBuildingIdCore(_wishId))
        {
            CDralaviaDebug.LogError("IsProductClaimable received invalid wish [not for this building](" + _wishId + ")!");
            return CTriState.ERROR;
        }

        List<CBuildingResourceProductProducer> producers = GetProducers<CBuildingResourceProductProducer>(); 
        foreach(var producer in producers)
        {
            if (producer.IsClaimable())
            { 
                CRTypes.EResourceType productType = producer.FetchFirstProductType();
                if (productType != CRTypes.EResourceType.NONE)
                {
                    int wishId = CCharacterWishManager.Instance.CalcProductId(EntityId, productType);
                    if (_wishId == wishId)
                    {
                        _producer = producer;
                        return CTriState.SUCCESS;
                    }
                }
            }
        }

        return CTriState.FAILED;
    }

    /// <summary>
    /// True when the slot manager reports a buyable producer slot; the error details are discarded.
    /// </summary>
    public bool CanBuyProducerSlot()
    {
        CIngameError outCheck = GetSlotManager().CheckHasBuyableSlot(CRTypes.ESlotType.PRODUCTPRODUCER);
        if(outCheck.IsSuccessed)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same check for product (stock) slots.
    /// </summary>
    public bool CanBuyStockSlot()
    {
        CIngameError outCheck = GetSlotManager().CheckHasBuyableSlot(CRTypes.ESlotType.PRODUCT);
        if(outCheck.IsSuccessed)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Walks every EResourceType value, so results follow enum order, not table order. A product is
    /// listed when this building can make it and its wish entry's building level is at most
    /// _bldLevel. Example: required levels 1, 3 and 5 with _bldLevel 3 list the first two. A
    /// negative level returns an empty list.
    /// </summary>
    public List<int> FetchProduceableProductForBuildingLevel(int _bldLevel)
    {
        List<int> returnList = new List<int>();
        if(_bldLevel < 0)
        {
            return returnList;
        }

        foreach (CRTypes.EResourceType type in Enum.GetValues(typeof(CRTypes.EResourceType)))
        {
            if (CRTypes.IsProduct(type))
            {
                int internalId = GetInternalProductIdFromType(type);
                if (internalId != -1)
                {
                    SEntityWishes wishDefinitions = DescriptionContainer.Description.WishDefinition;
                    SEntityWishes.SProductWishData productWish = wishDefinitions.m_ProductWishes[internalId];
                    if (productWish.m_BuildingLevel <= _bldLevel)
                    {
                        returnList.Add(internalId);
                    }
                }
            }
        }

        return returnList;
    }

    /// <summary>
    /// Returns the wish entry's m_Level, not m_BuildingLevel, for the internal id; negative or
    /// out-of-range ids throw.
    /// </summary>
    public virtual int GetProductPlayerLevelRequiredByInternalId(int internalProductId)
    {
        if (internalProductId < 0)
        {
            throw new GameConfigException("GetProductPlayerLevelRequiredByInternalId => InternalProduct id is < 0 !!!");
        }

        SEntityWishes wishDefinitions = DescriptionContainer.Description.WishDefinition;
        if (wishDefinitions.m_ProductWishes.Count <= internalProductId)
        {
            throw new GameConfigException("GetProductPlayerLevelRequiredByInternalId => InternalProduct > num Defined Wishes !!!");
        }

        SEntityWishes.SProductWishData productWish = wishDefinitions.m_ProductWishes[internalProductId];
        return productWish.m_Level;
    }

	/// <summary>
	/// CanProduceProduct returns these values: 0 and 1 mean the product is already in progress, and
	/// 2 to 7 describe whether a new run can start.
	/// </summary>
	public enum CAN_PRODUCE_RESULT
    {
        ERROR = 99,
        RESOLVED = 100,

        IS_CLAIMABLE = 0,
        IS_ACCELERATEABLE = 1,
        
        SUCCESS = 2,
        LEVEL_IS_TO_LOW = 3,
        BUY_PRODUCER = 4,
        ACCELERATE_PRODUCER = 5,
        STOCK_FULL_MUST_BUY = 6,
        STOCK_FULL_CANT_BUY = 7,
    }

    /// <summary>
    /// Decides what the player can do about a product wish, checking in priority order: invalid
    /// wish, ready to claim, already producing, building level too low, then capacity.
    /// </summary>
    public CAN_PRODUCE_RESULT CanProduceProduct(int _wishId)
    {
        CRTypes.EResourceType productType = GetProductTypeFromWishId(_wishId, false);
        if(productType == CRTypes.EResourceType.NONE)
        {
            CDralaviaDebug.LogError("CanProduceProduct received invalid wish (" + _wishId + ")!");
            return CAN_PRODUCE_RESULT.ERROR;
        }

        int internalProductId = GetInternalProductIdFromType(productType);

        if (IsProductClaimable(_wishId).IsSuccessed)
        {
            return CAN_PRODUCE_RESULT.IS_CLAIMABLE;
        }

        if (IsProductProducing(_wishId).IsSuccessed)
        {
            return CAN_PRODUCE_RESULT.IS_ACCELERATEABLE;
        }

        //Level is to low for current product ?
        SEntityWishes wishDefinitions = DescriptionContainer.Description.WishDefinition;
        SEntityWishes.SProductWishData productWish = wishDefinitions.m_ProductWishes[internalProductId];
        if (productWish.m_BuildingLevel > this.Level)
        {
            return CAN_PRODUCE_RESULT.LEVEL_IS_TO_LOW;
        }
        
        // Starting needs both a free stock slot and a free producer, each counted after
        // subtracting busy producers. Example: 4 free slots, 3 bought producer slots and 2 busy
        // give 2 and 1, so SUCCESS. With only 2 producer slots no producer is free, giving
        // BUY_PRODUCER when one can be bought and ACCELERATE_PRODUCER otherwise.
        int numFreeProductSlots = GetNumFreeProductSlots();
        int numProductProducerSlots = GetNumUsedProductProducerSlots();
        int numPlannedProducts = 0;

        List<CBuildingResourceProductProducer> producers = GetProducers<CBuildingResourceProductProducer>();
        foreach(var producer in producers)
        {
            if(producer != null && !producer.IsReadyForProduction)
            {
                numPlannedProducts++;
            }
        }

        long numFreedProducers = numProductProducerSlots - numPlannedProducts;
        if((numFreeProductSlots - numPlannedProducts) > 0 && numFreedProducers > 0)
		{
            return CAN_PRODUCE_RESULT.SUCCESS;
        }
        else
        {
            // A stock shortage is reported before a producer shortage when both apply.
            if ((numFreeProductSlots - numPlannedProducts) <= 0)
            {
                if(CanBuyStockSlot())
                {
                    return CAN_PRODUCE_RESULT.STOCK_FULL_MUST_BUY;
                }
                return CAN_PRODUCE_RESULT.STOCK_FULL_CANT_BUY;
            }
            else
            {
                if (CanBuyProducerSlot())
                {
                    return CAN_PRODUCE_RESULT.BUY_PRODUCER;
                }
                return CAN_PRODUCE_RESULT.ACCELERATE_PRODUCER;
            }
        }        
    }
    #region Quick Links
    
    protected override void OnBuildingRadialMenu(CBuildingHUDMainParam _params)
    {
        base.OnBuildingRadialMenu(_params);
    }
    /// <summary>
    /// Looks at every CBuildingResourceProducer, not only product producers, and returns true when
    /// any of them is claimable.
    /// </summary>
    public bool HasClaimable()
    {
        bool haveProducer = true;
        bool hasClaimable = false;
        //Get Ressources.
        List<CBuildingResourceProducer> producers = GetProducers<CBuildingResourceProducer>();
        foreach(var producer in producers)
        {
            if(producer != null && producer.IsClaimable())
            {
                hasClaimable |= haveProducer;
            }
        }

        return hasClaimable;
    }

    public bool IsProducing()
    {
        return IsProducing<CBuildingResourceProducer>();
    }

    /// <summary>
    /// A running producer counts only while its percentage is below 1.0, so one at 100% or more is
    /// not treated as producing.
    /// </summary>
    public bool IsProducing<T>() where T : CBuildingResourceProducer
    {
        bool checkRessource = false;

        List<T> producers = GetProducers<T>();
        foreach (var producer in producers)
        {
            if (producer != null && producer.IsRunning)
            {
                checkRessource |= (producer.GetPercentage() < 1.0f);
            }
        }

        return checkRessource;
    }

    /// <summary>
    /// Puts the product into the first free product slot, then refreshes the idle icon and marks
    /// the entity dirty; a type that is not a product, or a full stock, only logs a warning.
    /// </summary>
    public void AddProduct(CRTypes.EResourceType _res)
    {
        if (!CRTypes.IsProduct(_res))
        {
            CDralaviaDebug.LogWarning("Product add Failed caus given res (" + _res + ") is not a Product in: " + this.GetType().FullName);
            return;
        }
        CSlotProduct product = GetFreeSlotOrNull(CRTypes.ESlotType.PRODUCT) as CSlotProduct;
        if (product == null)
        {
            CDralaviaDebug.LogWarning("Product add Failed cause no fre slot Available in: " + this.GetType().FullName);
            return;
        }
        product.Product = _res;

        UpdateInactiveHandling();

        dirty = true;
    }

    /// <summary>
    /// Clears the first slot holding this product and returns true. It returns false with a warning
    /// when the type is not a product or no slot holds it.
    /// </summary>
    public bool RemoveProduct(CRTypes.EResourceType _res)
    {
        if (!CRTypes.IsProduct(_res))
        {
            CDralaviaDebug.LogWarning("Product remove Failed caus given res (" + _res + ") is not a Product in: " + this.GetType().FullName);
            return false;
        }
        CSlotProduct product = GetSlotUsing(CRTypes.ESlotType.PRODUCT, (int)_res) as CSlotProduct;
        if (product == null)
        {
            CDralaviaDebug.LogWarning("Product remove Failed cause no slot contines resource: " + _res + " in: " + this.GetType().FullName);
            return false;
        }
        product.Product = CRTypes.EResourceType.NONE;
        dirty = true;

        UpdateInactiveHandling();

        return true;
    }
    #endregion

    /// <summary>
    /// Builds bonus text for a level from up to two lines: the building wish's XP reward compared
    /// with level 1, and, for human wishes, the product's VC profit compared with level 1. Levels
    /// above MaxSubLevel give an empty string, and negative levels are treated as 0.
    /// </summary>
    public override string GetBuildingBonusTextForLevel(int _Level)
    {
        string bonusText = string.Empty;

        if (_Level < 0)
        {
            _Level = 0;
        }

        // PRODUCT_1 serves as the reference product for the VC comparison.
        int iProductId = GetInternalProductIdFromType(CRTypes.EResourceType.PRODUCT_1);
        int wishId = GetWishIdFromProductType(CRTypes.EResourceType.PRODUCT_1, true);

        bool bIsHumanWish = CCharacterWishManager.Instance.IsWishHuman(wishId);

        if (_Level <= CStaticDataManager.Instance.GetInt("MaxSubLevel"))
        {
            if (DescriptionContainer.Description.WishDefinition.m_BuildingWish.m_Source != CRTypes.EWishSource.NONE)
            {
                int xpLevel0 = DescriptionContainer.Description.WishDefinition.m_BuildingWish.m_Reward.GenerateResourceTable(1).GetRowValueByTypeOrNull(CRTypes.EResourceType.XP);
                int xpLevel1 = DescriptionContainer.Description.WishDefinition.m_BuildingWish.m_Reward.GenerateResourceTable(_Level).GetRowValueByTypeOrNull(CRTypes.EResourceType.XP);

                // Both XP values must be positive. Example: 100 XP at level 1 and 150 at _Level
                // give factor 1.5 for GetPercentageStringFromFactor.
                if (xpLevel1 > 0 && xpLevel0 > 0)
                {
                    bonusText = string.Format(CDralaviaLocaManager.GetInstance().Get(21012), GetPercentageStringFromFactor((float)xpLevel1 / (float)xpLevel0));
                }
            }

            if (bIsHumanWish)
            {
                string factorString = string.Empty;

                CBuildingResourceProductProducer producer = GetProducerOrNull<CBuildingResourceProductProducer>();
                if (producer != null)
                {
                    int vcLevel0 = producer.GetSaveInTable(iProductId).GenerateResourceTable(1).GetRowValueByTypeOrNull(CRTypes.EResourceType.VC);
                    int vcLevel1 = producer.GetSaveInTable(iProductId).GenerateResourceTable(_Level).GetRowValueByTypeOrNull(CRTypes.EResourceType.VC);

                    int rewardVcLevel0 = CCharacterWishManager.Instance.GetWishReward(wishId, 1).GetRowValueByTypeOrNull(CRTypes.EResourceType.VC);
                    int rewardVcLevel1 = CCharacterWishManager.Instance.GetWishReward(wishId, _Level).GetRowValueByTypeOrNull(CRTypes.EResourceType.VC);

                    // Profit is the wish reward's VC minus the production cost's VC. Example:
                    // level 1 costs 20 and pays 50 (profit 30), _Level costs 30 and pays 90
                    // (profit 60), giving factor 2.0. A zero or negative profit at either level
                    // drops this line.
                    int earnVcRatioLevel0 = rewardVcLevel0 - vcLevel0;
                    int earnVcRatioLevel1 = rewardVcLevel1 - vcLevel1;

                    if (earnVcRatioLevel0 > 0 && earnVcRatioLevel1 > 0)
                    {
                        factorString = GetPercentageStringFromFactor((float)earnVcRatioLevel1 / (float)earnVcRatioLevel0);
                    }
                }

                // The VC line goes on a new line when an XP line already exists.
                if (!string.IsNullOrEmpty(factorString))
                {
                    if (string.IsNullOrEmpty(bonusText))
                    {
                        bonusText = string.Format(CDralaviaLocaManager.GetInstance().Get(21003), factorString);
                    }
                    else
                    {
                        bonusText += "\n" + string.Format(CDralaviaLocaManager.GetInstance().Get(21003), factorString);
                    }
                }
                
            }
        }

        return bonusText;
    }

    /// <summary>
    /// Returns the highest building level required by any product that is running or waiting to be
    /// claimed, or -1 when no such producer exists.
    /// </summary>
    public override int FetchRequiredMinLevelProduction()
    {
        int requireLevel = -1;
        int curRequireLevel = -1;

        List<CBuildingResourceProductProducer> producers = GetProducers<CBuildingResourceProductProducer>();
        
        foreach (var producer in producers)
        {
            if (producer.IsRunning || producer.IsClaimable())
            {
                CRTypes.EResourceType productType = producer.OutTable.GetProduct();
                if (productType != CRTypes.EResourceType.NONE)
                {
                    int internalId = GetInternalProductIdFromType(productType);

                    SEntityWishes wishDefinitions = DescriptionContainer.Description.WishDefinition;
                    SEntityWishes.SProductWishData productWish = wishDefinitions.m_ProductWishes[internalId];

                    curRequireLevel = productWish.m_BuildingLevel;
                    if (curRequireLevel > requireLevel)
                    {
                        requireLevel = curRequireLevel;
                    }
                }
            }
        }


        return requireLevel;
    }

    public override void OnPostDeserializedGameDone()
    {
        base.OnPostDeserializedGameDone();
        // Refreshes the idle icon once loading is complete.
        UpdateInactiveHandling();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Deferred refresh, done on the first update and after a claim.
        if(m_bDelayLoopInactiveTest)
        {
            UpdateInactiveHandling();
            m_bDelayLoopInactiveTest = false;
        }
    }

    internal override void OnProducerClaimed(CRProducerBase aProducer)
    {
        base.OnProducerClaimed(aProducer);

        if(
            aProducer is CBuildingActionProducer 
            ||
            aProducer is CBuildingResourceProductProducer
            )
        {
            // A claim by one of this building's own action or product producers only sets the
            // flag; the icon refresh runs on the next OnUpdate.
            if(aProducer.Owner == this)
            {
                m_bDelayLoopInactiveTest = true;
            }
        }
    }

    public override void OnOverheadButtonPressed(string _elementId, Selectable _button)
    {
        base.OnOverheadButtonPressed(_elementId, _button);

        // The gear-wheel icon added by UpdateInactiveHandling opens the building info menu, after
        // clearing any quick-link target.
        if (_elementId == "Overhead_GearWheel")
        {
            CQuickLinkHandler.Instance.ClearTarget();

            CBuildingInfoMenuParams allParams = new CBuildingInfoMenuParams(this);
            CLogicManager.Instance.AddLogic<CBuildingInfoMenu>(allParams);
        }
    }

    public override bool LinkBuildingWishAction(CWishLink _link)
    {
        bool ret = base.LinkBuildingWishAction(_link);

        UpdateInactiveHandling();

        return ret;
    }

    protected override void OnNewStage(int _CurrentStage)
    {
        base.OnNewStage(_CurrentStage);

        UpdateInactiveHandling();
    }

    /// <summary>
    /// Shows the waiting gear-wheel icon only when the building is idle: not producing, nothing to
    /// claim, not being built or upgraded, at least one free product slot and, while visiting, no
    /// running action producer. When the quest trigger has fired the icon is always hidden. Without
    /// a visual nothing changes, so the icon is updated only by a later call.
    /// </summary>
    public void UpdateInactiveHandling()
    {
        bool haveOpenProductSlot = true;

        if (Visual == null)
        {
            //Cant check if we are not visible
            return;
        }

        bool conditionsNotMetToShowGearWheel = false;

        if(!CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideSleepingFactoryIcon"))
        {
            conditionsNotMetToShowGearWheel |= IsProducing();
            conditionsNotMetToShowGearWheel |= HasClaimable();
            
            conditionsNotMetToShowGearWheel |= IsInConstructionOrUpgrading();

            // The free-slot check runs only when no earlier condition already hides the icon; a
            // full stock hides it.
            if (!conditionsNotMetToShowGearWheel && GetFreeSlotOrNull(CRTypes.ESlotType.PRODUCT) == null)
            {
                conditionsNotMetToShowGearWheel |= haveOpenProductSlot;
            }

            if(CGameServiceManager.Instance.state == EGameServiceState.VISITING)
            {
                conditionsNotMetToShowGearWheel |= HasRunningActionProducer();
            }            
        }
        else
        {
            conditionsNotMetToShowGearWheel = true;
        }

        // The element is added or removed only when its state changes, with m_InactiveOverhead
        // preventing duplicates.
        if(conditionsNotMetToShowGearWheel)
        {
            if (m_InactiveOverhead != null)
            {
                Visual.RemoveOverheadElement("Overhead_GearWheel", m_InactiveOverhead);
                m_InactiveOverhead = null;
            }
        }
        else
        {
            if (m_InactiveOverhead == null)
            {
                m_InactiveOverhead = Visual.AddOverheadElement("Overhead_GearWheel", "OverheadUI/Overhead_Waiting");
            }
        }        
    }
}
