/*
 * Runs a guest character through its stay: waiting at the reception, being dropped onto a lodge,
 * asking for wishes and finally departing. A wish budget counts down once for each reward spawned
 * through SpawnResources, and the VC earned is added up to size the tip paid on departure. Clicks
 * on the guest go to HandleWishAvailable or HandleWishNotAvailable. Drags pick a GUI mode, tint
 * invalid targets and end in ProcessDropOn, which links the guest to a lodge or creates a wish
 * link. Departure sets both budgets to -1, which marks the guest as departed in saves and after
 * loading. Changes to saved state set dirty.
 */
using System;

using HarborMaster;
using UnityEngine;

public class CEntityHuman : CEntityCharacter
{
    /// <summary>
    /// Both budgets are set to -1 when the guest departs, and OnPostDeserializedGameDoneChilds
    /// looks for that value after a load.
    /// </summary>
    int m_iWishBudget = 0; // number of total wishes
    int m_iWishBudgetLeft = 0; // number of wishes still left
	/// <summary>
	/// Increased in SpawnResources by the VC row of each reward, including the departure tip
	/// itself.
	/// </summary>
	int m_iWishSpendedMoney = 0; // money earned from fulfilled wishes, used for the tip on departure
	
	/// <summary>
	/// Filled the first time a lodge home wish is generated. It is saved as a string under the key
	/// ph.
	/// </summary>
	CPreferdHorse m_PreferedHorse = new CPreferdHorse();


	/// <summary>
	/// Scratch colour read by OnDragStartColorizeGrid, which only receives a grid position, so it
	/// must be set before each ForEachGridPos pass.
	/// </summary>
	UnityEngine.Color32 m_OverrideDragGridColor = new UnityEngine.Color32(255,255,255,255);
	
	public CEntityHuman()
	{
	}

	public override CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.HUMAN;
	}

	public override CRTypes.ESlotType GetActionSlotType()
	{
		return CRTypes.ESlotType.ACTIONHUMAN;
	}

	public int WishBudget
	{
		get { return m_iWishBudget; }
	}
	public int WishBudgetLeft
	{
		get { return m_iWishBudgetLeft; }
	}

	public float DepatureFactor 
	{
		// departure nearing indicator
		get
		{
			if (m_iWishBudget <= 0 || m_iWishBudgetLeft <= 0)
				return 1.0f; // zero left => full bar

			// Fraction of wishes still left: a budget of 5 with 2 left gives 0.4. The departed
			// marker -1 is caught above and yields 1.
			float f = (float)m_iWishBudgetLeft / (float)m_iWishBudget;
			f = Mathf.Clamp(f, 0.0f, 1.0f);
			return f; // progress left between 0 and 1
		}
	}

	public string DepatureString
	{
		// departure nearing text
		get
		{
            if (WishBudget <= 0)
                return "0/0";

			if (WishBudgetLeft <= 0)
				return WishBudget.ToString() + "/" + WishBudget.ToString();		// nothing left => budget/budget
			
			// Shows the wishes already used: a budget of 5 with 2 left gives "3/5". A departed
			// guest (both -1) is caught by the first check and shows "0/0".
			int iCrossed = WishBudget - WishBudgetLeft;
			return iCrossed.ToString() + "/" + WishBudget.ToString();
		}
	}

	public void EmptyWishBudget()
	{
		// empty wishbudget and abort wish producer so the next click triggers the departure logic
		if( m_iWishBudgetLeft > 0)
		{
			m_iWishBudgetLeft = 0;
			AbortCurrentWishProducer(true);
			dirty = true;
		}
	}
	
	/// <summary>
	/// Adds the budget fields to the base character data under short user-data keys, which
	/// OnDeSerialize must read back under the same names.
	/// </summary>
	public override CSerializedEntity Serialize()
	{
		CSerializedCharacter ser = (CSerializedCharacter)base.Serialize();
		ser.m_UserData.SetUserData("b", m_iWishBudget);
        ser.m_UserData.SetUserData("bl", m_iWishBudgetLeft);
		ser.m_UserData.SetUserData("bm", m_iWishSpendedMoney);
		ser.m_UserData.SetUserData("ph", m_PreferedHorse.ToString());

		return ser;
	}
	
	/// <summary>
	/// Base data is restored first. Missing keys fall back to 0.
	/// </summary>
	public override void OnDeSerialize(CSerializedCharacter _data)
	{		
		base.OnDeSerialize(_data);
		m_iWishBudget = _data.m_UserData.GetUserDataInt("b",0);
		m_iWishBudgetLeft = _data.m_UserData.GetUserDataInt("bl",0);
		m_iWishSpendedMoney = _data.m_UserData.GetUserDataInt("bm",0);
		string horse = _data.m_UserData.GetUserData ("ph");
		m_PreferedHorse.FromString (horse);
		
		// A save in which bl is greater than b refuses to load. The departed pair -1/-1 passes
		// this check.
		if (m_iWishBudgetLeft > m_iWishBudget)
			throw new GameConfigException("WishBudgetLeft Exceeds WishBudget!");


	}

	/// <summary>
	/// Draws a guest definition for the player's current level and starts the guest with a full
	/// budget (left equals total) and no earned money. A missing definition throws rather than
	/// leaving zero budgets.
	/// </summary>
	public override void RandomizeCharData()
	{
		CGeneratedGuestData gendata = CStaticDataManager.Instance.GetGuestGenerationTable().GetRandomGuestDefinition(CPlayerManager.Instance.Level);
		if( gendata == null )
			throw new GameLogicException("Randomaziton of Char error");

		m_iWishBudget = gendata.WishBudget;
		m_iWishBudgetLeft = gendata.WishBudget;
		m_iWishSpendedMoney = 0;

		SetLevel(gendata.Level,false);
	}
	

	public override void PostInit()
	{
		base.PostInit();
		
		GridMover.m_fMoveSpeed = 0.65f;
		
		// Only a guest already linked to a lodge may produce wishes at this point. A guest still
		// at the main building has this enabled later by ProcessDropOn.
		if( LinkedEntity is CEntityLodge )
			WishProducerAllowed = true;
	}

	/// <summary>
	/// A human must be linked to a building. An unlinked one is logged and removed from the entity
	/// manager.
	/// </summary>
	public override void TryFixIllegalStates()
	{
		base.TryFixIllegalStates();
		if( LinkedEntity == null )
		{
			LogFixedIllegalState("Removed human without link");
			CEntityManager.Instance.RemoveEntity(this);
		}
	}

	/// <summary>
	/// A guest saved during its departure (budgets -1, set in HandleWishAvailable) gets the
	/// departed wish, a stopped mover, the animation, the mood icon and the sound again. This lets
	/// OnUpdate remove it once the animation ends.
	/// </summary>
	public override void OnPostDeserializedGameDoneChilds()
	{
        if (m_iWishBudgetLeft == -1 || m_iWishBudget == -1)
        {
            // char is already departed, restore the departed state
            m_CharWish.InitWish(CCharacterWishManager.Instance.WishIdDepatured, 0, true);
            if (GridMover != null)
                GridMover.StopWayInactivateable();

            // play departure animation
            CAnimSetDefinition anim = new CAnimSetDefinition();
            anim.m_sAnimList.Add("departure");
            anim.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.ONCE;
            anim.m_bNotChangeable = true;
            VisualCharacter.PlayAnimationSet(anim);

            // set rotation only around y-axis
			SetVisitPosition(VisualCharacter.transform.position, 135f );

            // show mood overhead
            VisualCharacter.AddOverheadElement("smiley", "OverheadUI/Overhead_VisitorMood");

			PlayWishDepartSfx();
        }
	}

	protected override CCharacterWish GenerateWish()
	{
		CCharacterWish w = new CCharacterWish(this);
        CCharacterWishManager.Instance.GetRandomWish(ref w);
		// The preferred horse is rolled only for a regular lodge home wish. Departure wishes never
		// roll one. dirty is set only when RandomizeIfEmpty returns true.
		if( !w.IsWishDepature && !w.IsWishDepatured && w.CheckIsSpecialLodgeHomeWish )
		{
			// initialize prefered horse with the first lodge home wish
			if( m_PreferedHorse.RandomizeIfEmpty(CPlayerManager.Instance.Level) )
			{
                dirty = true;
			}
		}
		return w;
	}

	private void PlayWishDepartSfx()
	{
		// Unity's integer Random.Range excludes the upper bound, so rnd is 0, 1 or 2 and picks one
		// of the three sounds.
		int rnd = UnityEngine.Random.Range(0,3);
		switch(rnd)
		{
		case 0:
			CAudioManager.Instance.Play("sfx_reception_reward_happy_1");
			break;
		case 1:
			CAudioManager.Instance.Play("sfx_reception_reward_happy_2");
			break;
		case 2:
			CAudioManager.Instance.Play("sfx_reception_reward_happy_3");
			break;
		}
	}

	/// <summary>
	/// Guests at the reception can always be clicked. At a lodge, a click counts only for a
	/// building or production wish whose producer is not running and whose guest has not departed.
	/// A link to any other entity counts as clickable.
	/// </summary>
	public override bool IsCurrentlyClickable()
	{
		CEntity lnk = LinkedEntity;
		if( lnk is CEntityMainBuilding)
			return true;

		if( lnk is CEntityLodge)
		{
			if( IsWishBuilding || IsWishProduction )
			{
				if( !BuildingWishProducingActive && !IsWishDepatured)
					return true;
			}
			return false;
		}

		// stationary entity, building & other
		return true;
	}

	public override bool IsCurrentlyDraggable()
	{
		// humans aren't draggable anymore
		return false;
	}

	public override void OnUpdate()
	{
		base.OnUpdate ();

                if (!m_bIsInitialized)
			return;

		// The departed guest stays until its departure animation, which cannot be replaced, has
		// finished. It is then removed from the manager and the quest trigger fires.
		if( IsWishDepatured && !VisualCharacter.IsAnimationRunning() )
		{
			// departure animation has finished, despawn entity
			CEntityManager.Instance.RemoveEntity(this);
            CQuestTriggers.Instance.Trigger("Human", "Departed");
		}
	}

	public override void OnClickUp()
	{
		// After departure, clicks do nothing, not even the base click handling.
		if( IsWishDepatured )
			return;

		CEntity lnk = LinkedEntity;


        // When isForeignGameLoaded is set, only the base click handling below runs.
        if (!CEntityManager.Instance.isForeignGameLoaded)
        {
            if (lnk is CEntityLodge)
            {
                if (IsWishBuilding)
                {
                    // A departure wish is completed on click without a grantability check. Other
                    // building and production wishes are checked first.
                    if (IsWishDepature)
                        HandleWishAvailable(false);
                    else
                    {
                        if (IsCurrentWishGrantable())
                            HandleWishAvailable(false);
                        else
                            HandleWishNotAvailable();
                    }


                }
                else if (IsWishProduction)
                {
                    if (IsCurrentWishGrantable())
                        HandleWishAvailable(false);
                    else
                        HandleWishNotAvailable();
                }

            }
            else if (lnk is CEntityMainBuilding)
            {
                // human is still waiting at reception, open reception
                CCombinedGuiParams args = new CCombinedGuiParams();
                args.InitOpenReception();
                CCombinedGui.OpenCombinedGui(args);
            }
        }

		base.OnClickUp();
	}
	
	protected override void OnGridMoverStateChanged(CCharacterGridMover.eSTATE _newState)
	{
		// Only MOVE_WAY plays the walk set. Every other mover state returns to the idle set.
		if( _newState == CCharacterGridMover.eSTATE.MOVE_WAY)
		{
			// start walk
			CAnimSetDefinition anim = new CAnimSetDefinition();
			anim.m_sAnimList.Add("walk");
			anim.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
			VisualCharacter.PlayAnimationSet(anim);
		}
		else
		{
			PlayDefaultIdleSet();
		}
	}

    /// <summary>
    /// Also used by OnceAnimFinished to leave the happy animation.
    /// </summary>
    public override void PlayDefaultIdleSet()
    {
        CAnimSetDefinition anim = new CAnimSetDefinition();
        anim.m_sAnimList.Add("idle_1");
        anim.m_sAnimList.Add("idle_2");
        anim.m_sAnimList.Add("idle_3");
        anim.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.RANDOM_LOOP;
        VisualCharacter.PlayAnimationSet(anim);
    }


	protected override void OnEmptyClick(CEntity _entity)
	{
		// The small drag dialog stops the walk in HandleBuildingWishClicked. A click on empty
		// ground with the dialog open resumes that walk for lodge guests before base handling.
		if( m_SmallDragDialog != null && _entity == null && GridMover != null )
		{
			if( LinkedEntity is CEntityLodge )
			{
				// continue the way that was stopped for the drag dialog
				GridMover.StartWay();
			}
		}
		base.OnEmptyClick(_entity);
	}

	/// <summary>
	/// Building tiles are highlighted first. The guest's situation then picks the mode: reception
	/// guests get DRAG_ACCEPT_CUSTOMER with invalid lodges tinted, and guests with a building wish
	/// get DRAG_WISH_HUMAN with invalid targets tinted. All others clear the highlighting again.
	/// </summary>
	public override void OnDragStart()
	{
		base.OnDragStart();

		CTerrainManager.Instance.Terrain.GridRenderer.ResetColors();
		CTerrainManager.Instance.Terrain.GridRenderer.SelectMapFlags(CGrid.EMapFlags.None, CGrid.EMapFlags.Building);

		if( LinkedEntity is CEntityMainBuilding )
		{
			CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DRAG_ACCEPT_CUSTOMER);

			CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnDragStartUpdateColorsLodge);
		}
		else if( IsWishBuilding)
		{
			// drag to assign wish?
			CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DRAG_WISH_HUMAN);

			CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnDragStartUpdateColorsBuildingWish);
		}
		else
		{
			CTerrainManager.Instance.Terrain.GridRenderer.ResetColors();
			CTerrainManager.Instance.Terrain.GridRenderer.SelectMapFlags(CGrid.EMapFlags.None, CGrid.EMapFlags.None);
		}
	}

	/// <summary>
	/// Per-entity form of the choice made in OnDragStart, sending each entity to the lodge or
	/// building-wish tint check.
	/// </summary>
	void OnDragStartUpdateColors(CEntityStationaryWithSlots ent)
	{
		if(ent == null)
			return;

		CEntity link = LinkedEntity;

		if( link is CEntityMainBuilding)
			OnDragStartUpdateColorsLodge(ent);
		else if( IsWishBuilding)
			OnDragStartUpdateColorsBuildingWish(ent);
		else
		{
			CTerrainManager.Instance.Terrain.GridRenderer.ResetColors();
			CTerrainManager.Instance.Terrain.GridRenderer.SelectMapFlags(CGrid.EMapFlags.None, CGrid.EMapFlags.None);
		}
	}

    /// <summary>
    /// Checks run in this order and the first failure is returned: not a building, not a lodge,
    /// lodge in construction or upgrading, guest not at the main building, no free human slot,
    /// guest level above lodge level, lodge needing cleaning. For example, a level 3 guest on a
    /// free level 2 lodge returns BUILDINGLEVEL_LOW.
    /// </summary>
    public CIngameError TestDropCustumorToLodgeValid(CEntity _entity)
	{
        if( !(_entity is CEntityBuilding) )
            return new CIngameError(EIngameError.NO_BUILDING, -1, null,  CRTypes.ESlotType.HUMAN, this);

        CEntityLodge dstEntity = _entity as CEntityLodge;

        if (dstEntity == null)
            return new CIngameError(EIngameError.WRONG_BUILDING, -1, null, CRTypes.ESlotType.HUMAN, this);

        bool bInConstruction = dstEntity.IsInConstructionOrUpgrading();
		if( bInConstruction )
            return new CIngameError(EIngameError.BLD_IN_CONSTRUCTION, 15000, dstEntity, CRTypes.ESlotType.HUMAN, this);

		if( !(LinkedEntity is CEntityMainBuilding ) )
            return new CIngameError(EIngameError.UNKNOWN, -1, null, CRTypes.ESlotType.HUMAN, this);        // human is not in his waiting hall
		
		if( !dstEntity.HasFreeSlot(CRTypes.ESlotType.HUMAN) )
            return new CIngameError(EIngameError.NO_FREE_SLOT, -1, dstEntity, CRTypes.ESlotType.HUMAN, this);

		if( Level > dstEntity.Level )
            return new CIngameError(EIngameError.BUILDINGLEVEL_LOW, -1, dstEntity, CRTypes.ESlotType.HUMAN, this);


		if( dstEntity.HasToClean() )
            return new CIngameError(EIngameError.LODGE_IS_DIRTY, -1, dstEntity, CRTypes.ESlotType.HUMAN, this);


        return new CIngameError(EIngameError.SUCCESS);
	}

	/// <summary>
	/// Every grid tile of a lodge that would refuse this guest is painted in the default select
	/// colour. Valid lodges keep the highlight set in OnDragStart.
	/// </summary>
	void OnDragStartUpdateColorsLodge(CEntityStationary _entity)
	{
		if( !TestDropCustumorToLodgeValid(_entity).IsSuccessed )
		{
			m_OverrideDragGridColor = CTerrainManager.Instance.Terrain.GridRenderer.DefaultSelectColor;
			_entity.ForEachGridPos(OnDragStartColorizeGrid);

			CTerrainManager.Instance.Terrain.GridRenderer.ApplyModifiedColors();
		}
	}

    /// <summary>
    /// Anything that is not a building fails at once. A lodge home wish accepts only the guest's
    /// own linked lodge, while other wishes need a building whose type matches the wish. Errors are
    /// merged by priority into a NOERROR start, so the most important error found is returned.
    /// </summary>
    public CIngameError TestDropCharToBuildingWishValid(CEntity _entity)
	{
		if( !(_entity is CEntityBuilding) )
            return new CIngameError(EIngameError.NO_BUILDING);

        CIngameError errorLevel = CIngameError.NOERROR;

        if (CheckIsSpecialLodgeHomeWish) // lodge home wish, not another wish
        {
            if (_entity == LinkedEntity)
            {
                CIngameError error = (_entity as CEntityStationaryWithSlots).CanRecieveBuildingWishAction(GetActionSlotType(), m_CharWish);
                errorLevel.OverrideByHigherPriority(error);
            }
            else
            {
                errorLevel.OverrideByHigherPriority(new CIngameError(EIngameError.WRONG_BUILDING, WishId, null, CRTypes.ESlotType.INVALID, this));
            }
        }
        else
        {
            if (CheckEntityTypeMatchBuildingWish(_entity))
            {
                CIngameError error = (_entity as CEntityStationaryWithSlots).CanRecieveBuildingWishAction(GetActionSlotType(), m_CharWish);
                errorLevel.OverrideByHigherPriority(error);
            }
            else
            {
                errorLevel.OverrideByHigherPriority(new CIngameError(EIngameError.WRONG_BUILDING, WishId, null, CRTypes.ESlotType.INVALID, this));
            }
        }

		return errorLevel;
	}

	/// <summary>
	/// Same tinting as for lodges, but judged by the building-wish drop rules.
	/// </summary>
	void OnDragStartUpdateColorsBuildingWish(CEntityStationary ent)
	{
        if (!TestDropCharToBuildingWishValid(ent).IsSuccessed)
        {
			m_OverrideDragGridColor = CTerrainManager.Instance.Terrain.GridRenderer.DefaultSelectColor;
			ent.ForEachGridPos(OnDragStartColorizeGrid);

			CTerrainManager.Instance.Terrain.GridRenderer.ApplyModifiedColors();
        }
	}

	void OnDragStartColorizeGrid(SGridPos pos)
	{
		CTerrainManager.Instance.Terrain.GridRenderer.ModifyColor(pos.x, pos.y, m_OverrideDragGridColor);
	}

	/// <summary>
	/// The current GUI mode decides which rule applies. Reception modes test a lodge drop, and wish
	/// modes test a building-wish drop, but only when the guest has a building wish. Every other
	/// case rejects the drop.
	/// </summary>
	public override bool TestDropValid(CEntity _dstEntity)
	{
		if( CGuiHandler.Instance.Mode == CGuiHandler.MODE.SHOW_RECEPTION || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ACCEPT_CUSTOMER )
		{
            if( TestDropCustumorToLodgeValid(_dstEntity).IsSuccessed)
				return true;

			return false;
		}
		else if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_WISH_HUMAN || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_WISH_HUMAN)
		{
			if( IsWishBuilding)
			{
				if (TestDropCharToBuildingWishValid(_dstEntity).IsSuccessed)
					return true;

                return false;
			}
		}
		return false;
	}

	// events for overriding

	public override void OnDragTraceEnd(SGridPos gridPos)
	{
		base.OnDragTraceEnd(gridPos);
	}

	/// <summary>
	/// _bFromManager forces the lodge path even outside the reception modes and skips the user
	/// feedback at the end.
	/// </summary>
	public override void ProcessDropOn(CEntityStationary _dropOn, bool _bFromManager)
	{
		bool bSucessfullyDropped = false;
        CIngameError okcode = CIngameError.NOERROR;
        bool bShowOkCodeDialog = true;

 
        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.SHOW_RECEPTION || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ACCEPT_CUSTOMER || _bFromManager)
		{			
			// user dropped a waiting human on a lodge
			CEntityLodge dstEntity = _dropOn as CEntityLodge;

            // okcode keeps the validation result even when the drop fails, so the error handling
            // below can report it.
            if ((okcode = TestDropCustumorToLodgeValid(_dropOn)).IsSuccessed)
			{
				CEntityMainBuilding mainBuilding = LinkedEntity as CEntityMainBuilding;

				// The guest leaves the main building's slot only after the lodge has accepted it.
				// If the lodge refuses, the guest stays at the reception.
				if(mainBuilding != null && dstEntity.AddEntity(this) ) 
				{
					CEntityPersonal.AbortTaskForEntity (this);
					mainBuilding.RemoveEntityFromSlot(this);
					LinkToEntity(dstEntity);
					// Snaps to the valid grid position nearest the lodge before walking there.
					SnapToGrid(CTerrain.TileMap, CCharacterManager.Instance.FindNearestValidGridPos(dstEntity.GridPosition));

					// start way to lodge!
					if(GridMover != null)
						GridMover.StartWay(true);
					WishProducerAllowed = true; // allows the status update to start the wish producer
					dirty = true;

					// shift remaining guests back to their visible slots
					mainBuilding.ReorganizeGuestSlots();

					bSucessfullyDropped = true;
				}
			}
		}
		else if ((okcode =TestDropCharToBuildingWishValid(_dropOn)).IsSuccessed)
		{
			// The wish link pairs this guest's uid with the uid of the target building.
			CWishLink wish = new CWishLink();
			wish.CharId = uid;
			wish.BuildingId = _dropOn.uid;

			DestroySmallDragDialog(IsWishSpecialHumanWithHorse);							

			// special case: wish is fulfilled together with a horse
			if( IsWishSpecialHumanWithHorse )
			{
                CEntityPersonalHorseManager.DisableHorseHandlingCombinedWish = true; // disable CombinedGuiHorseMove from overriding our traces and autoassigned iteration for this action
                CEntityPersonalHumanManager.DisableHumanHandlingCombinedWish = true;
				CEntityPersonal.AbortTaskForEntity (this);

				CAssignHorseParam param = new CAssignHorseParam();
				param.m_eMode = CAssignHorseParam.EMODE.ASSIGN_WISH;
				param.m_WishLink = wish;
				param.m_SourceCharacter = this;
				param.m_DestinationBuilding = _dropOn as CEntityStationaryWithSlots; 

                CSelectionManager.Instance.DisabledForLoops = 5;
                CCombinedGuiParams guiparams = new CCombinedGuiParams();
                guiparams.InitOpenHorseMove(param);
                CCombinedGui.OpenCombinedGui(guiparams);



                
                CQuestTriggers.Instance.Trigger("Human", "OnTemporaryAssignedToWishWithHorse");
			}
			else
			{
				// normal building wish, assign him directly to the building
				CEntityPersonal.AbortTaskForEntity (this);
				(_dropOn as CEntityStationaryWithSlots).LinkBuildingWishAction(wish);
			}
			bSucessfullyDropped = true;
		}

		if (!_bFromManager) // if we came here via entity manager one click assign - skip default error handling and sounds
		{
            // When TryHandleDirektSlotBuy returns true, the reception drop callback is skipped. It
            // may also change okcode through ref before that code goes to the quick link handler.
            bShowOkCodeDialog = !TryHandleDirektSlotBuy(_dropOn, ref okcode);
            if (bShowOkCodeDialog && CCombinedGui.CurrentInstance != null)
			    CCombinedGui.CurrentInstance.OnReceptionCustomerDrop(bSucessfullyDropped, _dropOn);

            CQuickLinkHandler.Instance.ProcessIngameError(okcode);

			// sound if drop is allowed 'blop'
			if(bSucessfullyDropped)
				CGameLogic.currentInstance.PlayDropParticleOnEntity(_dropOn);
			PlayDropSound(bSucessfullyDropped);
		}
	}

	public override string ToStringDetailed()
	{
		return base.ToStringDetailed() + " bg: " + m_iWishBudget + " bl: " + m_iWishBudgetLeft + " bm: " + m_iWishSpendedMoney + " ph: " + m_PreferedHorse.ToString();
	}
	/// <summary>
	/// Each spawned reward counts as one used wish. The VC amount is added to the tip base and the
	/// budget left drops by one, stopping at zero. For example, 3 left and a 50 VC reward gives 2
	/// left and 50 more earned. A null table returns null and counts nothing.
	/// </summary>
	public override CResourceTable SpawnResources(CResourceTable table, float _efficiency)
    {
        if (table == null)
            return null;

        CResourceTable retval = base.SpawnResources(table, _efficiency);

        CResourceTable.CTableRow row = retval.GetRowByType(CRTypes.EResourceType.VC);  // amount of money the user got
        if (row != null)
            m_iWishSpendedMoney += row.amount;

        if (m_iWishBudgetLeft > 0)
            m_iWishBudgetLeft--; // count down our budget !

        dirty = true; // for serialization to know that this character has new valid state

        return retval;
    }

    public override void HandleWishAvailable(bool bDoNotConsumeResources)
    {
        if (IsWishValid)
        {
            // Production wish: a factory holding the product is found and the reward is scaled by
            // its level and efficiency. One product is used up unless the caller forbids it, the
            // happy animation plays, statistics and notification follow, and the delay producer
            // starts. A missing factory, producer description or product type aborts the wish
            // producer instead.
            if (IsWishProductionCore)
            {
                // consume wish product from the building that holds it
                CEntityBuildingFactory factory = CCharacterWishManager.Instance.GetBuildingFactoryHasProductWishOrNull(WishId);

                if (factory != null)
                {
                    CProducerDescription producer = factory.DescriptionContainer.Description.GetProducerDescription<CBuildingResourceProductProducerA>();
                    if (producer != null)
                    {
                        CRTypes.EResourceType desc = CCharacterWishManager.Instance.GetWishProductResCore(WishId);

                        if (desc != CRTypes.EResourceType.NONE)
                        {
                            CResourceTable wishrewardres = GetWishReward(factory.Level);
                            CResourceTable spawnedres = new CResourceTable();

                            // An empty reward table spawns nothing, so the budget counts down only
                            // when there is a reward.
                            if (wishrewardres.GetNumRows() > 0)
                                spawnedres = SpawnResources(wishrewardres, factory.GetBuildingEfficiencyXpVc());

                            if (!bDoNotConsumeResources)
                                factory.RemoveProduct(desc); // consume one of the products from the building


                            if( GridMover != null && GridMover.IsWayEnabled )
                            {
                                // restart the current way
                                GridMover.StopWay();
                                GridMover.StartWay();

                            }

                            // play happy animation
                            CAnimSetDefinition anim = new CAnimSetDefinition();
                            anim.m_sAnimList.Add("happy");
                            anim.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.ONCE;
                            // This animation set plays once, and its callback switches back to the
                            // idle set.
                            anim.m_OnceFinishedCallback += OnceAnimFinished;
                            VisualCharacter.PlayAnimationSet(anim);



                            // statistic
                            CStatisticsManager.Instance.AddStatisticValue(CStatisticsManager.KEY_TOTAL_GUEST_WISHES_FULFILLED, 1);

                            CEntityManager.Instance.NotifyCharacterWishFulfilled(GetCharWishClone, factory, spawnedres);

                            StartWishDelayProducer();
                            dirty = true;
                            return;
                        }
                        else
                        {
                            AbortCurrentWishProducer();
                        }
                    }
                    else
                    {
                        AbortCurrentWishProducer();
                    }
                }
                else
                {
                    // no building has the product, abort the current wish producing state here
                    AbortCurrentWishProducer();
                }
            }
            else if (IsWishBuildingCore)
            {
                // Order matters here. The tip is computed from the money earned so far before the
                // budgets are overwritten with the -1 departed marker, and NotifyGuestDeparted
                // still receives the real total budget.
                if (IsWishDepature)
                {
                    // departure wish is completed by clicking
                    if (LinkedEntity is CEntityLodge)
                    {
                        (LinkedEntity as CEntityLodge).RemoveEntityFromSlot(this);
                        (LinkedEntity as CEntityLodge).NotifyCharLeaved();

                        // statistics
                        CStatisticsManager.Instance.AddStatisticValue(CStatisticsManager.KEY_TOTAL_GUESTS_DEPARTED, 1);

                        // spawn tip
                        CResourceTable tipResTable = CStaticDataManager.Instance.GetTipRangeDefinition().GetTipResources(m_iWishSpendedMoney, WishFullfilled, WishDismissed, Level);
                        CResourceTable spawnedResources = new CResourceTable();
                        if (tipResTable.GetNumRows() > 0)
                            spawnedResources = SpawnResources(tipResTable, 1.0f);

                        AbortCurrentWishProducer(true);

                        CEntityManager.Instance.NotifyGuestDeparted(this, m_iWishBudget, spawnedResources);
                        m_CharWish.InitWish(CCharacterWishManager.Instance.WishIdDepatured, 0, true);

                        // mark this char as departed
                        m_iWishBudget = -1;
                        m_iWishBudgetLeft = -1;

                        if (GridMover != null)
                            GridMover.StopWayInactivateable();


                        // play departure animation
                        CAnimSetDefinition anim = new CAnimSetDefinition();
                        anim.m_sAnimList.Add("departure");
                        anim.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.ONCE;
                        anim.m_bNotChangeable = true;
                        VisualCharacter.PlayAnimationSet(anim);

                        // set rotation only around y-axis
                        SetVisitPosition(VisualCharacter.transform.position, 135f);

                        // show mood overhead
                        VisualCharacter.AddOverheadElement("smiley", "OverheadUI/Overhead_VisitorMood");

						PlayWishDepartSfx();

                        dirty = true;
                    }
                    else
                        throw new GameConfigException("Fetch Depature but Entity is not Linked to Lodge!");
                }
                else
                {
                    // A building wish other than departure opens the drag dialog as available.
                    HandleBuildingWishClicked(true);
                }
            }
        }

        // Runs on every path except a successful production wish, which returns early above.
        CEntityPersonal.AbortTaskForEntity(this);
	}

	/// <summary>
	/// Only the happy set goes back to idle. Null or empty sets are ignored.
	/// </summary>
	private void OnceAnimFinished(CAnimSetDefinition _set)
	{
		if( _set == null )
			return;
		
		if (_set.m_sAnimList.Count == 0)
			return;

        if (_set.m_sAnimList[0] == "happy")
        {
            PlayDefaultIdleSet();
        }
    }


	/// <summary>
	/// A production wish only reports its error. A building wish with a horse is still handled as
	/// available when a suitable building exists and the error is not a missing pony or horse. That
	/// case returns early, and every other case falls through to the unavailable handling.
	/// </summary>
	public override void HandleWishNotAvailable()
	{
		if (IsWishValid)
		{
			CIngameError code = GetInsceneWishIngameError();

			if( IsWishProductionCore )
			{
                CQuickLinkHandler.Instance.ProcessIngameError(code);
			}
			else if (IsWishBuildingCore)	
			{
				if(IsWishSpecialHumanWithHorse)
				{
					bool bWishBuildingBlockedInConstruction = false;
					if( CCharacterWishManager.Instance.HasBuidlingForWishActionCore(m_CharWish, out bWishBuildingBlockedInConstruction) )
					{
                        if (!code.IsError(EIngameError.NO_PONY_STROKE_AVAILABLE) && !code.IsError(EIngameError.NO_NORMAL_HORSE_AVAILABLE))
						{


                            // probably just no free slot and no horse issue
                            HandleBuildingWishClicked(true);




							return;
						}
					}
					else if( bWishBuildingBlockedInConstruction )
                        code = new CIngameError(EIngameError.BLD_IN_CONSTRUCTION, WishId);
                    else
                        code = new CIngameError(EIngameError.NO_BUILDING_AVAILABLE, WishId);
				}
				HandleBuildingWishClicked(false);
			}
		}
		CEntityPersonal.AbortTaskForEntity (this);
	}

	/// <summary>
	/// When the wish is available, a lodge home wish first needs a free human action slot in the
	/// guest's own lodge. If there is none, the error is reported with NO_FREE_SLOT. Otherwise the
	/// small drag dialog opens, the walk stops while it is shown, and quick-link targets point to
	/// the own lodge or to the wish's building ids.
	/// </summary>
	void HandleBuildingWishClicked(bool bAvailable)
	{
        CDralaviaDebug.LogError("HANDLE BUILDING WISH CLICKED AVIABLE: " + bAvailable.ToString());

		if( bAvailable )
		{
            if (CheckIsSpecialLodgeHomeWish)
            {
                if ((LinkedEntity as CEntityStationaryWithSlots).GetFreeSlotOrNull(CRTypes.ESlotType.ACTIONHUMAN) == null)
                {
                    // lodge has no free action slot
                    CIngameError code = GetInsceneWishIngameError();
                    code.OverrideError(new CIngameError(EIngameError.NO_FREE_SLOT));
                    CQuickLinkHandler.Instance.ProcessIngameError(code);
                    return;
                }
            }


			InitSmallDragDialog(CRTypes.ESlotType.ACTIONHUMAN);   			
			if( m_SmallDragDialog != null && GridMover != null)
				GridMover.StopWay(); // abort way here in case 


            if (CheckIsSpecialLodgeHomeWish)
            {
                // point the user to the guest's own lodge
                CQuickLinkHandler.Instance.InitTarget(LinkedEntity, true);
            }
            else
            {
                // provide the list of building ids from the wish table as targets
                CQuickLinkHandler.Instance.InitTargets(CCharacterWishManager.Instance.GetWishBuildingIdCore(WishId), true);
            }
		}
		else
		{
            // not available - maybe there is no free slot on the building
			CIngameError code = GetInsceneWishIngameError();
            // A wish that is blocked only by a missing free slot still opens the drag dialog and
            // targets. Any other error is only reported.
            if (code.IsError(EIngameError.NO_FREE_SLOT))
			{
				InitSmallDragDialog(CRTypes.ESlotType.ACTIONHUMAN);   			
				if( m_SmallDragDialog != null && GridMover != null)
					GridMover.StopWay(); // abort way here in case 

                if (CheckIsSpecialLodgeHomeWish)
                {
                    // point the user to the guest's own lodge
                    CQuickLinkHandler.Instance.InitTarget(LinkedEntity, true);
                }
                else
                {
                    // provide the list of building ids from the wish table as targets
                    CQuickLinkHandler.Instance.InitTargets(CCharacterWishManager.Instance.GetWishBuildingIdCore(WishId), true);
                }
			}
			else
				CQuickLinkHandler.Instance.ProcessIngameError(code);
		}
	}

	/// <summary>
	/// A null horse returns UNKNOWN. Otherwise the preferred horse decides the result, with
	/// _bWithBonus passed through.
	/// </summary>
	public CIngameError CheckPreferedHorseMatch(CEntityHorse _horse, bool _bWithBonus)
	{
        if (_horse == null)
            return new CIngameError(EIngameError.UNKNOWN);

		if( m_PreferedHorse == null )
            return new CIngameError(EIngameError.SUCCESS); 
		
		return m_PreferedHorse.CheckPoroperty( _horse ,_bWithBonus);
	}

	
	public CPreferdHorse GetPreferedHorse()
	{
		return m_PreferedHorse;
	}
}
