/*
 * Models a horse character: its name, age group, attribute properties and outfit, and how it is
 * dragged between stables, breedhouses, training buildings and wish buildings. The age group
 * drives the foal and pensioner flags, the prefab (group 0 uses the sub prefab) and the aging
 * producer whose claimed result raises the group. Attributes drive XP, level and level-up rewards.
 * Loading runs OnDeSerialize, which keeps the read outfit in m_TmpReadOutfit until
 * CreateVisualObject merges it into the visual's outfit assigner; GetOutfit, SetOutfit and
 * Serialize throw until then. A drag starts in OnDragStart, which turns an ASSIGN_* GUI mode into
 * its DRAG_* mode and tints invalid buildings; TestDropValid and the TestDrop* checks then judge
 * targets by mode, and ProcessDropOn performs the move and reports the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HorseFarm;
using HorseFarm.Exhibitions;
using HarborMaster;
using HarborMaster.KPI;

public class CEntityHorse : CEntityCharacter
{
    
    /// <summary>
    /// Age group of the horse: 0 is a foal, the value from GetMaxHourseAgeGroup is a pensioner, and
    /// anything in between is neither (see UpdateAgeFlags). It is saved under the key "ag" and read
    /// back with 1 as the fallback.
    /// </summary>
    private int m_iCurAgingGroup = 1;
    /// <summary>
    /// Flags and attribute values. InitProperties replaces this object wholesale and OnDeSerialize
    /// fills it in; the attribute average sets the XP.
    /// </summary>
    private CHorseProperty m_Property = new CHorseProperty();

    /// <summary>
    /// Outfit component of the current visual. It stays null until CreateVisualObject runs, and
    /// ExchangeVisualModel keeps this same instance while repointing its part references at the new
    /// model.
    /// </summary>
    private CVisualHorseOutfitAssigner m_OutfitAssigner = null;
    /// <summary>
    /// Outfit read by OnDeSerialize. It is held only until CreateVisualObject merges it with the
    /// prefab defaults and hands it to the assigner, then set back to null.
    /// </summary>
    private CVisualHorseOutfit m_TmpReadOutfit = null;
    /// <summary>
    /// Saved under the key "na"; on load a localized text is the fallback when the key is absent.
    /// </summary>
    private string m_HorseName = null;
    /// <summary>
    /// One-shot switch. When it is set, the next StartCooldown call clears it and starts no
    /// cooldown.
    /// </summary>
    private bool m_bBlockOverjumpCooldown;
    /// <summary>
    /// Colour handed from the OnDragStartUpdateColors* methods to OnDragStartColorizeGrid, because
    /// the ForEachGridPos callback receives only a grid position.
    /// </summary>
    private Color32 m_OverrideDragGridColor = new Color32(255, 255, 255, 255); // full white. Alpha: zero means disabled

	#region Special Handling For Entities after Loading Game
    /// <summary>
    /// Runs after a load to repair WishLinkUID. Three cases are cleared: the uid no longer resolves
    /// to a link, the link's building no longer exists, or the building has EntityId 253 but no
    /// exhibition link exists for this horse. Each repair sets dirty so the corrected state gets
    /// saved. A link whose building exists with any other EntityId is kept.
    /// </summary>
    public override void TryFixIllegalStates_Late()
    {
        base.TryFixIllegalStates_Late();

        if (WishLinkUID != -1)
        {
            CWishLink lnk = CCharacterManager.Instance.GetWishlinkByUID(WishLinkUID);           // do we have a wishlink? 
            if (lnk != null)                                                                        // wishlink itself exist?
            {
                CEntity building = CEntityManager.Instance.GetEntityByUIDOrNull(lnk.BuildingId);
                if (building == null)                                                               // wishlink points to non existing building
                {
                    LogFixedIllegalState("Horse " + uid + " has wishlink but wishlink building " + lnk.BuildingId + " does not exist anymore. Clearing UWP."); 
                    WishLinkUID = -1; // clear uwp
                    dirty = true;
                }
                else
                {
                    // Only links to a building with EntityId 253 get the extra exhibition-link
                    // check.
                    if (building.EntityId == 253)
                    {
                        CExhibitionLink elink = CExhibitionManager.Instance.FindExhibitionLinkByHorseUID(uid);          // is this horse on an exhibition?
                        if (elink == null)                                                              // no!
                        {
                            LogFixedIllegalState("Horse " + uid + " has exhibition wishlink but an exh-link for horse does not exist. Clearing UWP and Wishlink.");
                            WishLinkUID = -1; // clear uwp
                            dirty = true;
                            // The orphaned link itself is retired too, not just this horse's
                            // reference to it.
                            lnk.Destroyed = true;
                            lnk.Dirty = true;
                        }
                    } 
                }
            }
            else
            {
                LogFixedIllegalState("Horse " + uid + " has UWP but it does not exist anymore. Clearing UWP.");
                WishLinkUID = -1; // clear uwp
                dirty = true;
            }
        }
    }
	#endregion
    /// <summary>
    /// Returns the cached thumbnail sprite to the render-shot helper. This is skipped when nothing
    /// was cached or the game logic instance is already gone.
    /// </summary>
    public override void OnDeInit()
    {
        base.OnDeInit();

        if ( (m_cachedRenderShot != null) && CGameLogic.currentInstance != null )
        {
            CGameLogic.currentInstance.HorseRenderShotHelper.FreeShot(m_cachedRenderShot);
        }
    }
    /// <summary>
    /// Casts OrigEntity to a horse and falls back to this when the cast yields null. The drag and
    /// drop checks below read link, level and flags through it.
    /// </summary>
    public CEntityHorse OrigEntityHorse
    {
        // gives direct access to Entity - Overrides origEntity to access this with symmetrie to VisualHorse
        get
        {
            CEntityHorse retVal = OrigEntity as CEntityHorse;
            if (retVal == null)
            {
                return this;
            }

            return retVal;
        }
    }
    /// <summary>
    /// Arms the one-shot skip that StartCooldown consumes.
    /// </summary>
    public void SetBlockOverjumpCooldown()
    {
        m_bBlockOverjumpCooldown = true;
    }
    public void ResetBlockOverjumpCooldown()
    {
        m_bBlockOverjumpCooldown = false;
    }

    public bool CheckPropertyFlag(CRTypes.EHorseProperty _property)
    {
        return m_Property.CheckFlag(_property);
    }
    public bool CheckPropertyFlagMatch(int _flags)
    {
        return m_Property.CheckFlagsMatch(_flags);
    }
    public CHorseProperty GetProperty()
    {
        return m_Property;
    }

    public int GetAgingGroup()
    {
        return m_iCurAgingGroup;
    }

    public string GetName()
    {
        return m_HorseName;
    }

    /// <summary>
    /// Null, empty and unchanged names are ignored, so dirty is set only when the stored name
    /// really changes.
    /// </summary>
    public void SetName(string name)
    {
        if (string.IsNullOrEmpty(name) || name == m_HorseName)
        {
            return;
        }

        m_HorseName = name;
        dirty = true;
    }

    /// <summary>
    /// Reads the horse type from the outfit. It returns ANDALUSIER with a warning when no outfit
    /// assigner exists yet (before CreateVisualObject) or when the outfit's type is NONE.
    /// </summary>
    public CRTypes.EHorseType GetHorseRace()
    {
        if (m_OutfitAssigner == null)
        {
            CDralaviaDebug.LogWarning("Assigner is NULL ... RETURN DEFAULT TYPE");
            return CRTypes.EHorseType.ANDALUSIER;
        }


        if (m_OutfitAssigner.Outfit.m_HorseType == CRTypes.EHorseType.NONE)
        {
            CDralaviaDebug.LogWarning("Assigner TYPE is EMPTY ... RETURN DEFAULT TYPE");
            return CRTypes.EHorseType.ANDALUSIER;
        }

        return m_OutfitAssigner.Outfit.m_HorseType;
    }

    /// <summary>
    /// Throws GameConfigException instead of returning null while no assigner exists, which holds
    /// until CreateVisualObject has run.
    /// </summary>
    public CVisualHorseOutfit GetOutfit()
    {
        if (m_OutfitAssigner == null)
        {
            throw new GameConfigException("Outfit is NULL!");
        }
        return m_OutfitAssigner.Outfit;
    }
    /// <summary>
    /// Replaces the assigner's outfit object; it has the same precondition as GetOutfit.
    /// </summary>
    public void SetOutfit(CVisualHorseOutfit outfit)
    {
        if (m_OutfitAssigner == null)
        {
            throw new GameConfigException("Outfit is NULL!");
        }
        m_OutfitAssigner.Outfit = outfit;
    }

    /// <summary>
    /// Returns null when the game logic, its render-shot helper or the visual is missing. The horse
    /// type passed on comes from the character description, not from the outfit that GetHorseRace
    /// reads.
    /// </summary>
    public Sprite GetThumbnail()
    {
        if ( CGameLogic.currentInstance == null )
        {
            return null;
        }

        if ( CGameLogic.currentInstance.HorseRenderShotHelper == null )
        {
            return null;
        }

        if ( VisualCharacter == null )
        {
            return null;
        }

        return VisualCharacter.GetHorseThumbnailCore( DescriptionContainer.CharacterDescription.m_eHorseType );
    }

    /// <summary>
    /// Sprite shared with OnDeInit, which frees it back to the helper.
    /// </summary>
    Sprite m_cachedRenderShot = null;
    /// <summary>
    /// Calls GetThumbnail only while nothing is cached. A null result is not kept, so the next call
    /// tries again.
    /// </summary>
    public Sprite GetAndCacheRenderShot()
    {
        if (m_cachedRenderShot == null)
        {
            m_cachedRenderShot = GetThumbnail();
        }

        return m_cachedRenderShot;
    }

    public override CRTypes.ESlotType GetSlotType()
    {
        return CRTypes.ESlotType.HORSE;
    }
    /// <summary>
    /// Slot type used when the horse takes an action slot, as in training and building-wish checks;
    /// stable checks use HORSE.
    /// </summary>
    public override CRTypes.ESlotType GetActionSlotType()
    {
        return CRTypes.ESlotType.ACTIONHORSE;
    }

    /// <summary>
    /// The sale price is always a single VC row, and the result is always Success. The RC cost is
    /// converted at the VC exchange rate and truncated, added to the VC cost, then halved with
    /// integer division and raised to at least 1. Example: RC 10 at rate 2.5 gives 25; plus VC 40
    /// that is 65, halved to 32. A horse with neither cost row sells for 1.
    /// </summary>
    public CanSellHorseResultInfo CanSell()
    {
        CResourceTable ConstructionCost = DescriptionContainer.CharacterDescription.m_ConstructionDesc.resourceCosts;
        int RCamount = 0;
        CResourceTable.CTableRow row = ConstructionCost.GetRowByType(CRTypes.EResourceType.RC);
        if (row != null)
        {
            float exchangeRate = 0.0f;
            CStaticDataManager.Instance.GetVCExchangeRate(CRTypes.EResourceType.RC, out exchangeRate);
            RCamount = (int)(row.amount * exchangeRate);
        }

        int VCamount = 0;
        CResourceTable.CTableRow row2 = ConstructionCost.GetRowByType(CRTypes.EResourceType.VC);
        if (row2 != null)
        {
            VCamount = row2.amount;
        }

        VCamount += RCamount;
        VCamount /= 2;
        if (VCamount < 1)
        {
            VCamount = 1;
        }

        CResourceTable cost = new CResourceTable();
        cost.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.VC, VCamount));
        return new CanSellHorseResultInfo(CanSellHorseResult.Success, cost);
    }

    /// <summary>
    /// Looks up the level for the current XP in the horse level table; GetHorseLevel exposes the
    /// same value.
    /// </summary>
    protected override int CalcLevelFromXP()
    {
        return CStaticDataManager.Instance.GetHorseLevelTable().GetLevelByXP(XP);
    }
    public int GetHorseLevel()
    {
        return CalcLevelFromXP();
    }

    /// <summary>
    /// XP is set from the attribute average, truncated to int (12.8 becomes 12), so raising
    /// attributes through training raises XP. The level is compared before and after, and only a
    /// rise with _NotifyOnLevelGain set pays rewards. Loading and InitProperties pass false, so
    /// they never grant rewards.
    /// </summary>
    private void UpdateXPFromAttributes( bool _NotifyOnLevelGain )
    {
        int preXPLevel = CalcLevelFromXP();

        int average = (int)m_Property.GetAttributeAvarage();
        SetXP(average, _NotifyOnLevelGain);
        
        if (CalcLevelFromXP() > preXPLevel)
        {
            if (_NotifyOnLevelGain)
            {
                OnGainPlayerXPFromHorseLevelGain(preXPLevel);
            }
        }
    }

    /// <summary>
    /// Asks the level table for the reward from beforeXPLevel + 1 to the current level, so a jump
    /// from level 2 to level 4 requests (3, 4). Each resulting item adjusts the player's resources
    /// with an upgrade KPI reason. It is also shown as a claim icon at the visual's claim position,
    /// or at the origin when no visual exists.
    /// </summary>
    public void OnGainPlayerXPFromHorseLevelGain(int beforeXPLevel)
    {
        CResourceTable reward = CStaticDataManager.Instance.GetHorseLevelTable().GetCalcReward(beforeXPLevel + 1, CalcLevelFromXP());

        if (reward != null)
        {
            List<CResourceItemData> items = reward.GenerateResourceItems();

            for (int i = 0; i < items.Count; i++)
            {
                CResourceItemData item = items[i];
                CPlayerManager.Instance.AdjustResourceAmount(item.type, item.amount, false, 
                                                             new CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_UPGRADE,
                                                                              DescriptionContainer.CharacterDescription.m_Id, uid));
                Vector3 pos = Vector3.zero;
                if (Visual != null)
                {
                    pos = Visual.GetClaimPosition();
                }
                else
                {
                    CDralaviaDebug.LogError("Visual is null !!!!!!!!!!!!!!!!!!!!");
                }
                CClaimIcon2 icon = CMainGUI.Instance.CreateClaimIcon(item, pos, this);
                icon.SetIconClaimTime(1.0f);
            }
        }
    }

    /// <summary>
    /// Writes name and age group as user data, then the properties, then the outfit. It throws when
    /// no outfit assigner exists, after the earlier fields were already written to charEntity.
    /// </summary>
    public override CSerializedEntity Serialize()
    {
        CSerializedCharacter charEntity = (CSerializedCharacter)base.Serialize();

        charEntity.m_UserData.SetUserData("na", m_HorseName);
        charEntity.m_UserData.SetUserData("ag", m_iCurAgingGroup);

        m_Property.Serialize(charEntity);

        if (m_OutfitAssigner == null)
        {
            throw new GameConfigException("Cant Serialize Horse while OutfitAssigner is NULL");
        }

        m_OutfitAssigner.Outfit.Serialize(charEntity);

        return charEntity;
    }
    /// <summary>
    /// The order matters: properties must be read before UpdateAgeFlags and UpdateXPFromAttributes
    /// use them. The outfit is only parked in m_TmpReadOutfit here, and CreateVisualObject applies
    /// it. XP is rebuilt without notification, so loading grants no level rewards.
    /// </summary>
    public override void OnDeSerialize(CSerializedCharacter _data)
    {
        base.OnDeSerialize( _data );

        m_HorseName = _data.m_UserData.GetUserData("na", CDralaviaLocaManager.GetInstance().Get(3));
        m_iCurAgingGroup = _data.m_UserData.GetUserDataInt("ag", 1);
        
        m_Property.Deserialize(_data);

        m_TmpReadOutfit = new CVisualHorseOutfit();
        m_TmpReadOutfit.Deserialize(_data, uid);

        UpdateAgeFlags();

        UpdateXPFromAttributes( false );
    }
    /// <summary>
    /// Enables the wish producer only when the horse is linked to a stable or breedhouse; otherwise
    /// it keeps whatever value it already had.
    /// </summary>
    public override void PostInit()
    {
        base.PostInit();

        if(LinkedEntity is CEntityStable || LinkedEntity is CEntityBreedhouse)
        {
            WishProducerAllowed = true;
        }

        UpdateAgeFlags();
    }

    /// <summary>
    /// Replaces the property object, then re-derives the foal and pensioner flags from the age
    /// group. It re-syncs IS_PONY with the outfit size (a no-op before CreateVisualObject) and
    /// resets XP from the new attributes without paying level rewards.
    /// </summary>
    public void InitProperties( CHorseProperty _property )
    {
        m_Property = _property;
        UpdateAgeFlags();
        UpdatePonyFlag();
        UpdateXPFromAttributes( false );

        dirty = true;
    }
    public override void OnPostDeserializedGameDone()
    {
        base.OnPostDeserializedGameDone();
    }

    /// <summary>
    /// Out-of-range or unchanged groups are ignored; valid values run from 0 to the
    /// MaxHorseAgingGroups setting, inclusive. The prefab is swapped only when the horse crosses
    /// group 0 in either direction, such as 0 to 1 or 2 to 0, because only group 0 uses the sub
    /// prefab.
    /// </summary>
    public void ReageTo(int newAgeGroup)
    {
        if (m_iCurAgingGroup == newAgeGroup || newAgeGroup < 0 || newAgeGroup > CStaticDataManager.Instance.GetInt("MaxHorseAgingGroups"))
        {
            return;
        }
        
        int tmpOldAgeGroup = m_iCurAgingGroup;
        m_iCurAgingGroup = newAgeGroup;
        UpdateAgeFlags();

        if ((tmpOldAgeGroup == 0 && m_iCurAgingGroup != 0) || (tmpOldAgeGroup != 0 && m_iCurAgingGroup == 0))
        {
            ExchangeVisualModel();
        }

        // Producer and wish handling happen only once the entity is initialized; before that, only
        // the group, flags and model change. A pending aging result is claimed and the producer
        // reset. It restarts for the new group unless that group is already the maximum, and the
        // current wish producer is aborted.
        if (m_bEntityInitialized)
        {
            CHorseAgingProducer prod = this.GetProducerOrNull<CHorseAgingProducer>();

            if (prod != null)
            {
                prod.TryClaim();
                prod.SetInactive();

                // Same start condition as UpdateAgeHandling: no finished-but-unclaimed result, and
                // the producer is idle or ready.
                if( !( prod.IsFinished && !prod.IsClaimed ) && ( prod.IsInactiveCore || prod.IsReadyForProduction ) )
                {
                    if (m_iCurAgingGroup < CStaticDataManager.Instance.GetHorseParamManager().GetMaxHourseAgeGroup())
                    {
                        Vector3 vAgeGroup = CStaticDataManager.Instance.GetHorseParamManager().GetHoreAgeGroup(m_iCurAgingGroup);
                        if (vAgeGroup != Vector3.zero)
                        {
                            prod.StartAgingProducerProducer(m_iCurAgingGroup, (int)vAgeGroup.z);
                        }
                    }
                }
            }
            AbortCurrentWishProducer(true);
        }

        dirty = true;
    }
    

    /// <summary>
    /// Keeps IS_FOAL and IS_PENSIONEER mutually exclusive and in line with the age group. Example
    /// with a maximum of 5: group 0 sets IS_FOAL, group 5 sets IS_PENSIONEER, and groups 1 to 4
    /// clear both.
    /// </summary>
    private void UpdateAgeFlags()
    {
        if (m_iCurAgingGroup == 0)
        {
            m_Property.SetFlag(CRTypes.EHorseProperty.IS_FOAL);
            m_Property.ResetFlag(CRTypes.EHorseProperty.IS_PENSIONEER);
        }
        else if (m_iCurAgingGroup == CStaticDataManager.Instance.GetHorseParamManager().GetMaxHourseAgeGroup())
        {
            m_Property.ResetFlag(CRTypes.EHorseProperty.IS_FOAL);
            m_Property.SetFlag(CRTypes.EHorseProperty.IS_PENSIONEER);
        }
        else
        {
            m_Property.ResetFlag(CRTypes.EHorseProperty.IS_FOAL);
            m_Property.ResetFlag(CRTypes.EHorseProperty.IS_PENSIONEER);
        }
    }

    /// <summary>
    /// Makes IS_PONY match whether the outfit size is PONY, and sets dirty only when the flag had
    /// to change. It does nothing until an outfit assigner exists.
    /// </summary>
    public void UpdatePonyFlag()
    {
        if (m_OutfitAssigner != null)
        {
            bool hasPonyProp = CheckPropertyFlag(CRTypes.EHorseProperty.IS_PONY);
            bool mismatch = (m_OutfitAssigner.Outfit.m_Size == VisualHorseSize.PONY) != hasPonyProp;

            if (mismatch)
            {
                if (m_OutfitAssigner.Outfit.m_Size == VisualHorseSize.PONY)
                {
                    m_Property.SetFlag(CRTypes.EHorseProperty.IS_PONY );
                }
                else
                {
                    m_Property.ResetFlag(CRTypes.EHorseProperty.IS_PONY);
                }

                dirty = true;
            }
        }
    }

    /// <summary>
    /// Age handling is due when the aging producer has finished and the horse is not yet a
    /// pensioner.
    /// </summary>
    private bool CheckIfHasToHandleAge()
    {
        CHorseAgingProducer prod = this.GetProducerOrNull<CHorseAgingProducer>();
        if (prod != null && prod.IsFinished && !m_Property.CheckFlag(CRTypes.EHorseProperty.IS_PENSIONEER))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A due aging event takes precedence: the birthday wish is built at the current level instead
    /// of drawing a random wish.
    /// </summary>
    protected override CCharacterWish GenerateWish()
    {
        CCharacterWish retVal = new CCharacterWish(this);

        if (CheckIfHasToHandleAge())
        {
            retVal.InitWish(CCharacterWish.iBirthdayWishId, CalcLevelFromXP(), false);
        }
        else
        {
            CCharacterWishManager.Instance.GetRandomWish(ref retVal);
        }
        return retVal;
    }
 
    /// <summary>
    /// Group 0 loads the description's sub prefab and every other group loads the main prefab;
    /// ExchangeVisualModel uses the same split.
    /// </summary>
    public override string GetLoadedPrefabName()
    {
        if (m_iCurAgingGroup == 0)
        {
            return m_DescriptionContainer.CharacterDescription.m_PrefabSubName;
        }
        else
        {
            return m_DescriptionContainer.CharacterDescription.m_PrefabName;
        }
    }

    /// <summary>
    /// Must run before anything that touches the outfit. The visual is created from the prefab for
    /// the current age group and parented under the shared entity root.
    /// </summary>
    public override void CreateVisualObject()
    {
        CEntityDescriptionCharacter entityDesc = m_DescriptionContainer.CharacterDescription;
        CDralaviaDebug.Assert(entityDesc != null, "entity description is not a Character description");

        CVisual visual = null;

        string prefabName = GetLoadedPrefabName();
        visual = CEntityFactory.Instance.CreateCharacterVisual(prefabName);
        visual.Entity = this;
        

        visual.transform.SetParent(CEntityCharacterCore.EntityRootObject.transform, false);

        VisualCharacter = (CVisualCharacter)visual;

        // 1. Create OutfitAffigner
        m_OutfitAssigner = VisualCharacter.OutfitAssigner();

        if (m_OutfitAssigner == null)
        {
            throw new GameConfigException("Visual Object has no CVisualHorseOutfitAssigner component!!!");
        }

        // No outfit was loaded, so the prefab's own outfit is used and the merge below runs
        // against itself.
        if (m_TmpReadOutfit == null)
        {
            // we have to use an appropriate outfit. Force generate default
            m_TmpReadOutfit = m_OutfitAssigner.Outfit;
        }
        
        // Empty parts of the loaded outfit are filled from the prefab's default outfit before it
        // replaces that outfit. Clearing the temporary afterwards keeps a later call from reusing
        // it.
        m_TmpReadOutfit.AssignEmptyFromDefault(m_OutfitAssigner.Outfit);
        m_OutfitAssigner.Outfit = m_TmpReadOutfit;
        m_TmpReadOutfit = null;

        m_OutfitAssigner.SetupParent(this);


        // 3. Special Properties - Ponysize corrections
        UpdateAgeFlags();
        // IS_PONY can only be synced now, because it depends on the outfit size.
        UpdatePonyFlag();

        PlayDefaultIdleSet();
    }

    /// <summary>
    /// Swaps the body model while keeping the existing visual object, its assigner and its outfit.
    /// A temporary instance of the other prefab is created and its "model" child is moved under the
    /// current visual. The assigner's part references are copied from the temporary instance, then
    /// the old model and the rest of the temporary instance are destroyed. Finally the outfit is
    /// applied again so the new model shows it.
    /// </summary>
    private void ExchangeVisualModel()
    {
        CDralaviaDebug.LogError( "EXCHANGE VISUAL" );

        CEntityDescriptionCharacter entityDesc = m_DescriptionContainer.CharacterDescription;
        CDralaviaDebug.Assert(entityDesc != null, "entity description is not a Character description");

        CVisual visual = null;
        string prefabName = "NotSet";
     
        switch(m_iCurAgingGroup)
        {
            case 0:
                prefabName = entityDesc.m_PrefabSubName;
                break;

            default:
                prefabName = entityDesc.m_PrefabName;
                break; 
        }

        visual = CEntityFactory.Instance.CreateCharacterVisual(prefabName);
        CVisualCharacter visualChar = visual as CVisualCharacter;

        if (visualChar == null)
        {
            throw new GameConfigException("Cant Instantiate new Visual Prefab: " + prefabName);
        }

        // Both children are looked up before anything is moved or destroyed.
        GameObject curChild = CUnityUtils.FindScript<Transform>(VisualCharacter.gameObject, "model", true).gameObject;
        GameObject newChild = CUnityUtils.FindScript<Transform>(visual.gameObject, "model", true).gameObject;

        VisualCharacter.ApplyMaterialsFromVisualChar( visualChar );
        // Reparenting first keeps the new model alive when the temporary instance is destroyed
        // below.
        newChild.transform.parent = VisualCharacter.transform;
        newChild.transform.localPosition = Vector3.zero;
        newChild.transform.localRotation = Quaternion.identity;

        CVisualHorseOutfitAssigner newAffigner = visualChar.gameObject.GetComponent<CVisualHorseOutfitAssigner>();

        // These references are copied from the temporary instance's assigner before that instance
        // is destroyed.
        m_OutfitAssigner.m_ScaleObject = newAffigner.m_ScaleObject;
        m_OutfitAssigner.m_BaseHorse = newAffigner.m_BaseHorse;
        m_OutfitAssigner.m_ManeIro = newAffigner.m_ManeIro;
        m_OutfitAssigner.m_ManeMiddle = newAffigner.m_ManeMiddle;
        m_OutfitAssigner.m_ManeSpikes = newAffigner.m_ManeSpikes;
        m_OutfitAssigner.m_ManePonyHair = newAffigner.m_ManePonyHair;

        // DestroyImmediate removes the objects within this call, so the outfit assignment below
        // sees only the new model.
        GameObject.DestroyImmediate(curChild);
        GameObject.DestroyImmediate(visual.gameObject);

        m_OutfitAssigner.AssignOutfit(m_OutfitAssigner.Outfit, true);

        UpdateAgeFlags();

        VisualCharacter.ReinitAfterExchange();
    }

    /// <summary>
    /// Inside a stable the horse is clickable only for a building or production wish, and only
    /// while building wish production is not active. Outside a stable it is always clickable.
    /// </summary>
    public override bool IsCurrentlyClickable()
    {
        CEntity link = LinkedEntity;
        if (link is CEntityStable)
        {
            if (CCharacterWishManager.Instance.IsWishBuilding(WishId) || CCharacterWishManager.Instance.IsWishProduction(WishId))
            {
                // ok this is a wish we *may* be able to fulfill
                if (!BuildingWishProducingActive)
                {
                    return true;
                }
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    public override bool IsCurrentlyDraggable()
    {
        return false;
    }

    #region Updates

    /// <summary>
    /// Age handling runs on every update once the base entity is initialized.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!m_bIsInitialized)
        {
            return;
        }

        UpdateAgeHandling();
    }

    /// <summary>
    /// Runs only in the DEFAULT GUI mode, so the aging producer is not restarted during assign or
    /// drag modes. It starts the producer for the current group when no finished result awaits
    /// claiming and the producer is idle or ready, unless the horse is at the maximum group. A zero
    /// vector from GetHoreAgeGroup starts nothing; otherwise its z value, truncated to int, is the
    /// second argument.
    /// </summary>
    private void UpdateAgeHandling()
    {
        if (!m_bIsInitialized)
        {
            return;
        }

        if (CGuiHandler.Instance.Mode != CGuiHandler.MODE.DEFAULT)
        {
            return;
        }

        CHorseAgingProducer prod = this.GetProducerOrNull<CHorseAgingProducer>();

        if (prod != null)
        {
            if (!(prod.IsFinished && !prod.IsClaimed) && (prod.IsInactiveCore || prod.IsReadyForProduction))
            {
                if (m_iCurAgingGroup < CStaticDataManager.Instance.GetHorseParamManager().GetMaxHourseAgeGroup())
                {
                    Vector3 vAgeGroup = CStaticDataManager.Instance.GetHorseParamManager().GetHoreAgeGroup(m_iCurAgingGroup);
                    if (vAgeGroup != Vector3.zero)
                    {
                        prod.StartAgingProducerProducer(m_iCurAgingGroup, (int)vAgeGroup.z);
                    }
                }
            }
        }
    }

    #endregion

    public override void OnOverheadButtonPressed(string _elementId, Selectable _button)
    {
        base.OnOverheadButtonPressed( _elementId, _button );
    }

    /// <summary>
    /// Wish handling on click applies only while isForeignGameLoaded is false and the horse is in a
    /// stable; the base click runs in every case.
    /// </summary>
    public override void OnClickUp()
    {
        CEntity link = LinkedEntity;
        if (!CEntityManager.Instance.isForeignGameLoaded && link is CEntityStable)
        {
            if (IsCurrentWishGrantable())
            {
                HandleWishAvailable(false);
            }
            else
            {
                HandleWishNotAvailable();
            }
        }

        base.OnClickUp();
    }

    /// <summary>
    /// Loops the five idle animations as the primary loop. It is also used to return to idle after
    /// the wish-fulfilled animation.
    /// </summary>
    public override void PlayDefaultIdleSet()
    {
        CAnimSetDefinition set = new CAnimSetDefinition();
        set.m_sAnimList.Add("idle_1");
        set.m_sAnimList.Add("idle_2");
        set.m_sAnimList.Add("idle_3");
        set.m_sAnimList.Add("idle_4");
        set.m_sAnimList.Add("idle_5");
        set.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.PRIMARY_LOOP;
        VisualCharacter.PlayAnimationSet(set);
    }

    protected override void OnEmptyClick( CEntity _entity )
    {
        base.OnEmptyClick(_entity);
    }

    #region Dragging, DropValidation, And Dropping

    /// <summary>
    /// Resets the grid renderer's colours and map-flag selection. It then turns the current
    /// ASSIGN_* mode into the matching DRAG_* mode and tints every stationary building with slots
    /// that fails the drop test for that mode. The mode checks come first, so a horse with no
    /// linked entity counts as a shop horse only when no assign mode is active.
    /// </summary>
    public override void OnDragStart()
    {
        base.OnDragStart();

        CTerrainManager.Instance.Terrain.GridRenderer.ResetColors();
        CTerrainManager.Instance.Terrain.GridRenderer.SelectMapFlags(CGrid.EMapFlags.None, CGrid.EMapFlags.Building);

        CEntity link = LinkedEntity;
        // Combined-wish assignment tints by the building-wish rules.
        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE)
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE);
            CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnDragStartUpdateColorsBuildingWish);
        }
        else if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_HORSE_STABLE)
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DRAG_HORSE_STABLE);
            CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnDragStartUpdateColorsStable); // might be problematic vs foals increasing age
        }
        else if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_FOAL_STABLE)
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DRAG_FOAL_STABLE);
            CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnDragStartUpdateColorsStable);
        }
        else if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_OPEN)
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_OPEN);
            CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnDragStartUpdateColorsTraining);
        }
        else if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED)
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_CLOSED);
            CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnDragStartUpdateColorsTraining);
        }
        else if (link == null)
        {
            // A horse with no linked entity is dragged as a shop purchase and judged by the stable
            // rules.
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DRAG_BUY_HORSE);
        	CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnDragStartUpdateColorsStable); // might be problematic vs foals increasing age
        }
        else if (CCharacterWishManager.Instance.IsWishBuilding(WishId))
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DRAG_WISH_HORSE);
            CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnDragStartUpdateColorsBuildingWish);
        }
        else
        {
            // No drop target applies, so the flag selection made above is cleared again.
            CTerrainManager.Instance.Terrain.GridRenderer.ResetColors();
            CTerrainManager.Instance.Terrain.GridRenderer.SelectMapFlags(CGrid.EMapFlags.None, CGrid.EMapFlags.None);
        }
    }

    #region DragTestValid
    /// <summary>
    /// Checks run in a fixed order and the first failure is returned: not a building, not a stable
    /// (the cast also accepts derived types), under construction or upgrading, the mode-specific
    /// rules, no free HORSE slot, and horse level above stable level. Equal levels pass: a level 3
    /// horse fits a level 3 stable but not a level 2 one.
    /// </summary>
    private CIngameError TestDropHorseToStableValid(CEntity _entity)
    {
        if (!(_entity is CEntityBuilding))
        {
            return new CIngameError(EIngameError.NO_BUILDING);
        }

        CEntityStable destStable = _entity as CEntityStable; // The building has to be a stable or something derived from it
        if (destStable == null)
        {
            return new CIngameError(EIngameError.WRONG_BUILDING, -1, null, CRTypes.ESlotType.HORSE, this);
        }

        bool bInConstruction = destStable.IsInConstructionOrUpgrading();
        if (bInConstruction)
        {
            return new CIngameError(EIngameError.BLD_IN_CONSTRUCTION, 10000, destStable, CRTypes.ESlotType.HORSE, this);
        } 

        // standard stable and breedhouse tests

        switch (CGuiHandler.Instance.Mode)
        {
            // A shop horse must not be linked yet. A moved horse must have a home, must not be
            // dropped on its current home and must not be a foal. A foal must come from a
            // breedhouse and must not return to that same building. Any other mode is refused.
            case CGuiHandler.MODE.DRAG_BUY_HORSE:
            case CGuiHandler.MODE.HORSE_SHOP:
                {
                    if (OrigEntityHorse.LinkedEntity != null)
                    {
                        return new CIngameError(EIngameError.UNKNOWN, -1, null, CRTypes.ESlotType.HORSE, this);
                    }
                    break;
                }

            case CGuiHandler.MODE.ASSIGN_HORSE_STABLE:
            case CGuiHandler.MODE.DRAG_HORSE_STABLE:
                {
                    if (OrigEntityHorse.LinkedEntity == null)
                    {
                        CDralaviaDebug.LogError("Linked Entity is null");
                        return new CIngameError(EIngameError.UNKNOWN, -1, null, CRTypes.ESlotType.HORSE, this);
                    }

                    if(OrigEntityHorse.LinkedEntity == destStable)
                    {
                        return new CIngameError(EIngameError.ISHORSEHOME, -1, null, CRTypes.ESlotType.HORSE, this);                        
                    }

                    if (OrigEntityHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL))
                    {
                        CDralaviaDebug.LogError("horse is foal");
                        return new CIngameError(EIngameError.UNKNOWN, -1, null, CRTypes.ESlotType.HORSE, this);
                    }
                    break;
                }

            case CGuiHandler.MODE.ASSIGN_FOAL_STABLE:
            case CGuiHandler.MODE.DRAG_FOAL_STABLE:
                {
                    if (!(OrigEntityHorse.LinkedEntity is CEntityBreedhouse))
                    {
                        return new CIngameError(EIngameError.UNKNOWN, -1, null, CRTypes.ESlotType.HORSE, this);
                    }

                    if (OrigEntityHorse.LinkedEntity == destStable)
                    {
                        return new CIngameError(EIngameError.ISHORSEHOME, -1, null, CRTypes.ESlotType.HORSE, this);
                    }

                    if (!OrigEntityHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL))
                    {
                        // not a foal
                        return new CIngameError(EIngameError.UNKNOWN, -1, null, CRTypes.ESlotType.HORSE, this);
                    }
                    break;
                }
            default:
                {
                    CDralaviaDebug.LogError("TestDropHorseToStableValid error => default state in switch");
                    return new CIngameError(EIngameError.UNKNOWN, -1, null, CRTypes.ESlotType.HORSE, this);
                }

        }

        if (!destStable.HasFreeSlot(CRTypes.ESlotType.HORSE))
        {
            return new CIngameError(EIngameError.NO_FREE_SLOT, -1, destStable, CRTypes.ESlotType.HORSE, this);
        }

        // Horse level may not exceed building level.
        if (OrigEntityHorse.Level > destStable.Level)
        {
            return new CIngameError(EIngameError.BUILDINGLEVEL_LOW, -1, destStable, CRTypes.ESlotType.HORSE, this);
        }

        return new CIngameError(EIngameError.SUCCESS);
    }

    /// <summary>
    /// Validates a drop on a training building in the current training mode. The open modes accept
    /// only non-closed training buildings and the closed modes only non-open ones. In both, the
    /// target must be the destination chosen in the combined GUI, and the horse must be neither a
    /// foal nor a pensioner. Other modes fail.
    /// </summary>
    private CIngameError TestDropHorseToTrainingValid(CEntity _entity)
    {
        if (!(_entity is CEntityBuilding))
        {
            return new CIngameError(EIngameError.NO_BUILDING);
        }

        CEntityTraining destTraining = _entity as CEntityTraining;
        if (destTraining == null)
        {
            return new CIngameError(EIngameError.WRONG_BUILDING);
        }

        switch (CGuiHandler.Instance.Mode)
        {
            case CGuiHandler.MODE.ASSIGN_TRAINING_OPEN:
            case CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_OPEN:
                {
                    if (destTraining is CEntityTrainingClosed || destTraining != CCombinedGui.GetTrainingDestinationBuilding())
                    {
                        return new CIngameError(EIngameError.WRONG_BUILDING);
                    }

                    if (OrigEntityHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL))
                    {
                        return new CIngameError(EIngameError.UNKNOWN);
                    }

                    if (OrigEntityHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER))
                    {
                        return new CIngameError(EIngameError.UNKNOWN);
                    }
                    break;
                }

            case CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED:
            case CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_CLOSED:
                {
                    if (destTraining is CEntityTrainingOpen || destTraining != CCombinedGui.GetTrainingDestinationBuilding())
                    {
                        return new CIngameError(EIngameError.WRONG_BUILDING);
                    }

                    if (OrigEntityHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL))
                    {
                        return new CIngameError(EIngameError.UNKNOWN);
                    }

                    if (OrigEntityHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER))
                    {
                        return new CIngameError(EIngameError.UNKNOWN);
                    }
                    break;
                }
            default:
                {
                    return new CIngameError(EIngameError.UNKNOWN);
                }
        }

        // The slot lookup below needs the uid of the horse the visual belongs to.
        int uidToCheck = uid;

        if ( VisualCharacter.name.StartsWith("DragCopy_"))   // is our object a clone from OnDragTrace via Instantiate?
        {
            // The uid is the second underscore-separated part of the name, so "DragCopy_42" yields
            // 42; Int32.Parse throws if that part is not a number.
            uidToCheck = Int32.Parse(VisualCharacter.name.Split('_')[1]);
        }

        // A horse already holding an ACTIONHORSE slot in this building passes even when no slot is
        // free; otherwise a free slot is required.
        if ((destTraining.GetSlotUsing(CRTypes.ESlotType.ACTIONHORSE, uidToCheck) == null) && !destTraining.HasFreeSlot(CRTypes.ESlotType.ACTIONHORSE))
        {
            return new CIngameError(EIngameError.NO_FREE_SLOT, -1, destTraining, CRTypes.ESlotType.ACTIONHORSE, this);
        }

        if (OrigEntityHorse.Level > destTraining.Level)
        {
            return new CIngameError(EIngameError.BUILDINGLEVEL_LOW, -1, destTraining, CRTypes.ESlotType.ACTIONHORSE, this);
        }

        return new CIngameError(EIngameError.SUCCESS);
    }

    /// <summary>
    /// Only invalid targets are repainted, with the renderer's default select colour, and the
    /// change is applied per building. Valid targets keep the colours left by the reset in
    /// OnDragStart.
    /// </summary>
    private void OnDragStartUpdateColorsStable(CEntityStationary _entity)
    {
        CIngameError err = TestDropHorseToStableValid(_entity);
        if (!err.IsSuccessed)
        {
            m_OverrideDragGridColor = CTerrainManager.Instance.Terrain.GridRenderer.DefaultSelectColor;
            _entity.ForEachGridPos(OnDragStartColorizeGrid);
            CTerrainManager.Instance.Terrain.GridRenderer.ApplyModifiedColors();
        }
    }
	
    /// <summary>
    /// Same tinting as OnDragStartUpdateColorsStable, judged by the training rules.
    /// </summary>
    private void OnDragStartUpdateColorsTraining(CEntityStationary _entity)
    {
        CIngameError err = TestDropHorseToTrainingValid(_entity);
        if (!err.IsSuccessed)
        {
            m_OverrideDragGridColor = CTerrainManager.Instance.Terrain.GridRenderer.DefaultSelectColor;
            _entity.ForEachGridPos(OnDragStartColorizeGrid);
            CTerrainManager.Instance.Terrain.GridRenderer.ApplyModifiedColors();
        }
    }

    /// <summary>
    /// Builds one result by merging each check into rt through OverrideByHigherPriority, starting
    /// from NOERROR. Combined-wish modes require the building chosen in the combined GUI. A lodge
    /// checks the wish source character's preferred horse and then slot capacity at level 0. A
    /// stroke meadow accepts only ponies at the horse's level, and other buildings are checked at
    /// the horse's level. Foal modes accept any stable. Otherwise a special stable-home wish
    /// accepts only the horse's own home, and any other wish needs a building whose type matches
    /// the wish.
    /// </summary>
    public CIngameError TestDropHorseToBuildingWishValid(CEntity _entity)
    {
        if (!( _entity is CEntityBuilding))
        {
            return new CIngameError(EIngameError.NO_BUILDING);
        }

        CIngameError rt = CIngameError.NOERROR;

        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE)
        {
            if (_entity == CCombinedGui.GetWishDestinationBuilding())
            {
                CEntityHuman charToFulfillWish = CCombinedGui.GetWishSourceCharacter();
                if (_entity is CEntityLodge)
                {
                    if (charToFulfillWish != null)
                    {
                        rt.OverrideByHigherPriority( charToFulfillWish.CheckPreferedHorseMatch(this, false));
                    }
                    else
                    {
                        rt.OverrideByHigherPriority(new CIngameError(EIngameError.UNKNOWN));
                    }
                        
                    // Capacity is checked only while the preference check has left no error.
                    if (rt.IsError(EIngameError.NOERROR))
                    {
                        rt.OverrideByHigherPriority((_entity as CEntityStationaryWithSlots).CanRecieveBuildingWishActionHorseCombined(GetActionSlotType(), this, 0, charToFulfillWish.GetCharWishClone));
                    }
                }
                else if (_entity is CEntityStrokeMeadow)    // besondere Logik für Streichelwiese => dort kann auf Ponies der entsprechenden Stufe gewünscht werden z.B. ST2 Pony
                {
                    if (OrigEntityHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PONY))
                    {
                        rt.OverrideByHigherPriority((_entity as CEntityStationaryWithSlots).CanRecieveBuildingWishActionHorseCombined(GetActionSlotType(), this, OrigEntityHorse.Level, charToFulfillWish.GetCharWishClone));    
                    }
	                else
	                {
	                    rt.OverrideByHigherPriority(new CIngameError(EIngameError.UNKNOWN));
	                }
                }
                else
                {
                    rt.OverrideByHigherPriority((_entity as CEntityStationaryWithSlots).CanRecieveBuildingWishActionHorseCombined(GetActionSlotType(), this, OrigEntityHorse.Level, charToFulfillWish.GetCharWishClone));   
                }
            }
            else
            {
                rt.OverrideByHigherPriority(new CIngameError(EIngameError.WRONG_BUILDING));
            }
        }
        else if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_FOAL_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_FOAL_STABLE)
        {
            // In the foal modes any stable counts here; the stricter stable rules live in
            // TestDropHorseToStableValid.
            if (_entity is CEntityStable)
            {
                rt.OverrideByHigherPriority(new CIngameError(EIngameError.SUCCESS));
            }
            else
            {
                rt.OverrideByHigherPriority(new CIngameError(EIngameError.WRONG_BUILDING));
            }
        }
        else if (CCharacterWishManager.Instance.CheckIsSpecialStableHomeWish(WishId))
        {
            if (_entity == OrigEntityHorse.LinkedEntity)
            {
                rt.OverrideByHigherPriority( (_entity as CEntityStationaryWithSlots).CanRecieveBuildingWishAction(GetActionSlotType(), m_CharWish));
            }
            else
            {
                rt.OverrideByHigherPriority(new CIngameError(EIngameError.WRONG_BUILDING));
            }
        }
        else if (CCharacterWishManager.Instance.CheckEntityTypeMatchBuildingWish(WishId, _entity))
        {
            rt.OverrideByHigherPriority((_entity as CEntityStationaryWithSlots).CanRecieveBuildingWishAction(GetActionSlotType(), m_CharWish));
        }
        else
        {
            rt.OverrideByHigherPriority(new CIngameError(EIngameError.WRONG_BUILDING));
        }

        return rt;
    }

    /// <summary>
    /// Dispatches by GUI mode to the matching validator. The wish-horse modes count only when the
    /// current wish is a building wish, and in any other mode a drop is never valid.
    /// </summary>
    public override bool TestDropValid(CEntity _dstEntity)
    {
        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.HORSE_SHOP || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_BUY_HORSE ||
            CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_HORSE_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_HORSE_STABLE ||
            CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_FOAL_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_FOAL_STABLE)
        {
            if (TestDropHorseToStableValid(_dstEntity).IsSuccessed)
            {
                return true;
            }
        }
        else if (((CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_WISH_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_WISH_HORSE) &&
                 CCharacterWishManager.Instance.IsWishBuilding(WishId)) || (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE || 
                 CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE))
        {
            if (TestDropHorseToBuildingWishValid(_dstEntity).IsSuccessed)
            {
                return true;
            }
        }
        else if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_OPEN || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED ||
                 CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_OPEN || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_CLOSED)
        {
            if (TestDropHorseToTrainingValid(_dstEntity).IsSuccessed)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same tinting as the stable variant, using the building-wish rules; the entity is cast to
    /// CEntityStationary to walk its grid cells.
    /// </summary>
    private void OnDragStartUpdateColorsBuildingWish(CEntity _entity)
    {
        CIngameError err = TestDropHorseToBuildingWishValid(_entity);
        if (!err.IsSuccessed)
        {
            m_OverrideDragGridColor = CTerrainManager.Instance.Terrain.GridRenderer.DefaultSelectColor;
            (_entity as CEntityStationary).ForEachGridPos(OnDragStartColorizeGrid);
            CTerrainManager.Instance.Terrain.GridRenderer.ApplyModifiedColors();
        }
    }

    /// <summary>
    /// Paints one cell with the colour the calling tint method stored just before.
    /// </summary>
    private void OnDragStartColorizeGrid(SGridPos pos)
    {
        CTerrainManager.Instance.Terrain.GridRenderer.ModifyColor(pos.x, pos.y, m_OverrideDragGridColor);
    }

    /// <summary>
    /// Moves the horse from its current stable or breedhouse into _stable. On success the horse is
    /// linked, placed at the new slot's visit position, allowed to produce wishes and marked dirty.
    /// The spawn entity is reset on every path.
    /// </summary>
    public bool ProcessStableDrop(CEntityStable _stable)
    {
        if (_stable != null)
        {
            CEntityStable oldEntityStable = OrigEntityHorse.LinkedEntity as CEntityStable;      // remove Horse from old stable
            if (oldEntityStable != null)
            {
                oldEntityStable.RemoveEntityFromSlot(OrigEntityHorse);
            }

            CEntityBreedhouse oldEntityBreedhouse = OrigEntityHorse.LinkedEntity as CEntityBreedhouse;      // remove Horse from old soon-to-be-foal-stable
            if (oldEntityBreedhouse != null)
            {
                oldEntityBreedhouse.RemoveEntityFromSlot(OrigEntityHorse);
            }

            CSlotEntityBase freeSlotInNewStall = null; 
            // AddEntity reports the slot it used, and that slot's VisitId decides where the horse
            // is placed.
            if (_stable.AddEntity(OrigEntityHorse, out freeSlotInNewStall))
            {
                OrigEntityHorse.LinkToEntity(_stable);
                _stable.PlaceCharToVisititPosition(OrigEntityHorse, freeSlotInNewStall.VisitId);
                OrigEntityHorse.WishProducerAllowed = true;
                OrigEntityHorse.dirty = true;

                CEntityManager.Instance.ResetSpawnEntity();
                return true;
            }
        }
        else
        {
            CDralaviaDebug.LogError("PROCESS STABLE DROP STABLE IS NULL!");
        }

        CEntityManager.Instance.ResetSpawnEntity();
        return false;
    }

    /// <summary>
    /// Works like ProcessStableDrop but acts on this entity instead of OrigEntityHorse, and does
    /// not remove it from a previous building.
    /// </summary>
    public bool ProcessBreedhouseDrop(CEntityBreedhouse _breedHouse)
    {
        if (_breedHouse != null)
        {
            CSlotEntityBase FreeAgingSlot = null;
            if (_breedHouse.AddEntity(this, out FreeAgingSlot))
            {
                LinkToEntity(_breedHouse);
                _breedHouse.PlaceCharToVisititPosition(this, FreeAgingSlot.VisitId);
                WishProducerAllowed = true;
                dirty = true;

                CEntityManager.Instance.ResetSpawnEntity();
                return true;
            }
        }
        CEntityManager.Instance.ResetSpawnEntity();
        return false;
    }

    public override void OnDragTraceEnd(SGridPos gridPos)
    {
        base.OnDragTraceEnd(gridPos);
    }

    /// <summary>
    /// Performs a drop according to the GUI mode and reports the result. Stable, foal and shop
    /// modes use TestDropHorseToStableValid, training modes use TestDropHorseToTrainingValid, and
    /// all other modes use TestDropHorseToBuildingWishValid. Each successful branch fires the
    /// success quest trigger, drop particles and sound itself, then returns. The plain
    /// building-wish branch instead links a wish link to the building and continues into the shared
    /// tail below.
    /// </summary>
    public override void ProcessDropOn(CEntityStationary _dropOn, bool _bFromManager)
    {
        // Set only by the plain building-wish branch; it decides which quest trigger, particles
        // and sound the shared tail uses.
        bool successe = false;
        CIngameError err = CIngameError.NOERROR;
        bool shopHorseDropped = true;

        CEntityStable EntityStable = _dropOn as CEntityStable;

        // Shop modes count here only while the combined GUI is open as the horse shop.
        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_HORSE_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_HORSE_STABLE ||
            CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_FOAL_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_FOAL_STABLE ||
            ((CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_BUY_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.HORSE_SHOP) &&
            CCombinedGui.CurrentInstance != null && CCombinedGui.CurrentInstance.Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseShop))
        {
            if ((err = TestDropHorseToStableValid(_dropOn)).IsSuccessed)
            {
                if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_HORSE_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_HORSE_STABLE
                    || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_FOAL_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_FOAL_STABLE)
                {
                    if (ProcessStableDrop(EntityStable))
                    {
                        // A foal dropped here goes from group 0 to group 1, so ReageTo also swaps
                        // it to the main prefab. Its wish producer is then aborted, a cooldown
                        // attempted and the GUI mode reset.
                        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_FOAL_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_FOAL_STABLE)
                        {
                            DestroySmallDragDialog(false);
                            ReageTo( 1 );
                            AbortCurrentWishProducer(true);
                            StartCooldown();
                            CGuiHandler.Instance.Mode = CGuiHandler.MODE.DEFAULT;
                        }
                        else
                        {
                            CAssignHorse assignHorseLogic = CLogicManager.Instance.GetLogic<CAssignHorse>();
                            if (assignHorseLogic != null)
                            {
                                // Both the assign logic and the combined GUI, when present, are
                                // told about the successful stable drop.
                                assignHorseLogic.OnDropHorse(this, _dropOn as CEntityStationaryWithSlots, true);
                            }
                            
                            if (CCombinedGui.CurrentInstance != null)
                            {
                                CCombinedGui.CurrentInstance.OnDropHorseStable(this, _dropOn as CEntityStationaryWithSlots, true);
                            }
                        }

                        CQuestTriggers.Instance.Trigger("Horse", "OnDragSuccessful");
                        CGameLogic.currentInstance.PlayDropParticleOnEntity(_dropOn);
                        PlayDropSound(true);
                        return;
                    }
                }
                else if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_BUY_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.HORSE_SHOP)
                {
                    if (CCombinedGui.CurrentInstance != null && CCombinedGui.CurrentInstance.Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseShop)
                    {
                        // A shop horse takes no slot here: it is only placed at a free slot's
                        // visit spot, and the shop GUI is told about the drop.
                        CSlotEntityBase FreeAgingSlot = EntityStable.GetFreeSlotOrNull(CRTypes.ESlotType.HORSE) as CSlotEntityBase;
                        if (FreeAgingSlot != null)
                        {
                            EntityStable.PlaceCharToVisititPosition(this, FreeAgingSlot.VisitId);   // visit stable as position until shop horse has been bought
                        }

                        if (CCombinedGui.CurrentInstance != null)
                        {
                            CCombinedGui.CurrentInstance.OnDropShopHorse(this, EntityStable, true);
                        }

                        CQuestTriggers.Instance.Trigger("Horse", "OnDragSuccessful");
                        CGameLogic.currentInstance.PlayDropParticleOnEntity(_dropOn);
                        PlayDropSound(true);
                        return;
                    }
                }
            }
        }
        else if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_OPEN || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_OPEN ||
                 CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_CLOSED || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED)
        {
            if ((err = TestDropHorseToTrainingValid(_dropOn)).IsSuccessed)
            {
                CAssignHorse assignHorseLogic = CLogicManager.Instance.GetLogic<CAssignHorse>();
                if (assignHorseLogic != null)
                {
                    CLogicManager.Instance.GetLogic<CAssignHorse>().OnDropHorse(this, _dropOn as CEntityStationaryWithSlots, true);
                }

                if (CCombinedGui.CurrentInstance != null)
                {
                    CCombinedGui.CurrentInstance.OnDropHorseTraining(this, _dropOn as CEntityStationaryWithSlots, true);
                }
     
                CQuestTriggers.Instance.Trigger("Horse", "OnDragSuccessful");
                CGameLogic.currentInstance.PlayDropParticleOnEntity(_dropOn);
                PlayDropSound(true);
                return;
            }
        }
        else if ((err = TestDropHorseToBuildingWishValid(_dropOn)).IsSuccessed)
        {
            if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE)
            {
                CAssignHorse assignHorseLogic = CLogicManager.Instance.GetLogic<CAssignHorse>();
                if (assignHorseLogic != null)
                {
                    CLogicManager.Instance.GetLogic<CAssignHorse>().OnDropHorse(this, _dropOn as CEntityStationaryWithSlots, true);
                }

                if (CCombinedGui.CurrentInstance != null)
                {
                    CCombinedGui.CurrentInstance.OnDropHorseCombinedWish(this, _dropOn as CEntityStationaryWithSlots, true);
                }
               
                CQuestTriggers.Instance.Trigger("Horse", "OnDragSuccessful");
                CGameLogic.currentInstance.PlayDropParticleOnEntity(_dropOn);
                PlayDropSound(true);
                return;
            }
            else
            {
                // The horse has a wish and has been dropped on a building. It does not become a worker of this building but prepares a wishlink so that a
                // pipseqeak (or similar will catch it). At that time the wish will be checked
                CWishLink link = new CWishLink();
                link.HorseId = uid;
                (_dropOn as CEntityStationaryWithSlots).LinkBuildingWishAction(link);

                // Counts as success for the shared tail, and the drag dialog is closed.
                successe = true;
                DestroySmallDragDialog(false);
            }
        }

        // Every drop that reaches this point is offered to TryHandleDirektSlotBuy, which receives
        // err by reference. When it returns false, the GUI and assign logic are told the drop
        // failed.
        shopHorseDropped = !TryHandleDirektSlotBuy(_dropOn, ref err);

        if (shopHorseDropped)
        {
            if (CCombinedGui.CurrentInstance != null)
            {
                CCombinedGui.CurrentInstance.OnDropShopHorse(this, null, false);
            }

            // Only the assign modes get failure callbacks, and each GUI callback fires only for
            // its own mode family.
            if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_HORSE_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_HORSE_STABLE ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_OPEN || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_OPEN ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_CLOSED)
            {
                CAssignHorse assignHorseLogic = CLogicManager.Instance.GetLogic<CAssignHorse>();
                if (assignHorseLogic != null)
                {
                    assignHorseLogic.OnDropHorse(this, null, false);
                }

                if (CCombinedGui.CurrentInstance != null)
                {
                    if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_HORSE_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_HORSE_STABLE)
                    {
                        CCombinedGui.CurrentInstance.OnDropHorseStable(this, null, false);
                    }

                    if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_OPEN || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_OPEN
                        || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_CLOSED)
                    {
                        CCombinedGui.CurrentInstance.OnDropHorseTraining(this, null, false);
                    }

                    if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE)
                    {
                        CCombinedGui.CurrentInstance.OnDropHorseCombinedWish(this, null, false);
                    }
                }
            }

            // A failed foal drop stays in ASSIGN_FOAL_STABLE, except that a BLD_IN_CONSTRUCTION
            // error returns to DEFAULT.
            if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_FOAL_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_FOAL_STABLE)
            {
                if (err.IsError(EIngameError.BLD_IN_CONSTRUCTION))
                {
                    CGuiHandler.Instance.Mode = CGuiHandler.MODE.DEFAULT;
                }
                else
                {
                    CGuiHandler.Instance.Mode = CGuiHandler.MODE.ASSIGN_FOAL_STABLE;
                }
            }
        }

        // Quest triggers on main game scope

        if (successe)
        {
            CQuestTriggers.Instance.Trigger("Horse", "OnDragSuccessful");
        }
        else
        {
            CQuestTriggers.Instance.Trigger("Horse", "OnDragFailed");
        }

        // err holds the last check's result here, or NOERROR when no check ran.
        CQuickLinkHandler.Instance.ProcessIngameError(err);

        if (successe)
        {
            CGameLogic.currentInstance.PlayDropParticleOnEntity(_dropOn);
        }

        PlayDropSound(successe);
	}
    #endregion

    #endregion

    /// <summary>
    /// Flags are printed as eight hex digits, so flags 42 show as 0x0000002A.
    /// </summary>
    public override string ToStringDetailed()
    {
        return "[" + m_HorseName + "] " + base.ToStringDetailed() +
            " ag: " + m_iCurAgingGroup +
            " prop: 0x" + m_Property.m_uiPropertyFlags.ToString("X8");
    }

    /// <summary>
    /// Resolves a birthday wish, falling back to the base handler when no aging is due. A foal in a
    /// breedhouse does not age here: it reports unavailable, then opens the drag dialog toward
    /// stables on success or NO_FREE_SLOT, or shows the error otherwise. Any other horse claims the
    /// aging producer and moves to the producer's user-data id plus one, capped at the maximum
    /// group.
    /// </summary>
    private void HandleAgeWishClicked(Action<bool> _delegateHorseAviable)
    {
        if (!CheckIfHasToHandleAge())
        {
            base.HandleBirthdayWish(_delegateHorseAviable);
        }
        else
        {
            CAudioManager.Instance.Play("sfx_horse_birthday");

            if (m_iCurAgingGroup == 0 && LinkedEntity is CEntityBreedhouse)
            {
                CGuiInsceneWishes InsceneWish = m_OverheadWishElement.GetComponent<CGuiInsceneWishes>();
                if (InsceneWish == null)
                {
                    throw new GameConfigException("Handle Age Wish - Cant fetch insceneWish");
                }

                if (_delegateHorseAviable != null)
                {
                    _delegateHorseAviable(false);
                }

                CIngameError wishError = GetInsceneWishIngameError();
                if (wishError.IsError(EIngameError.NO_FREE_SLOT) || wishError.IsSuccessed)
                {
                    InitSmallDragDialog(CRTypes.ESlotType.HORSE);
                    CQuickLinkHandler.Instance.InitTargets(typeof(CEntityStable), true);
                }
                else
                {
                    CQuickLinkHandler.Instance.ProcessIngameError(GetInsceneWishIngameError());
                }
            }
            else
            {
                bool bAvialable = false;
                CHorseAgingProducer prod = this.GetProducerOrNull<CHorseAgingProducer>();
                if (prod != null)
                {
                    if (!prod.TryClaim())
                    {
                        CDralaviaDebug.LogError("Claim Failed");
                    }

                    int tmpAgeingGroup = m_iCurAgingGroup;
                    // Example with a maximum of 5: user data 2 gives group 3, and user data 5
                    // gives 6, which is capped to 5.
                    m_iCurAgingGroup = prod.GetUserDataId() + 1;
                    if (m_iCurAgingGroup > CStaticDataManager.Instance.GetHorseParamManager().GetMaxHourseAgeGroup())
                    {
                        m_iCurAgingGroup = CStaticDataManager.Instance.GetHorseParamManager().GetMaxHourseAgeGroup();
                    }
                    // Only leaving group 0 changes the prefab.
                    if (tmpAgeingGroup == 0 && m_iCurAgingGroup != 0)
                    {
                        ExchangeVisualModel();
                    }
                    if (tmpAgeingGroup != m_iCurAgingGroup)
                    {
                        UpdateAgeFlags();
                        dirty = true;
                    }
                    // The reward is looked up by the linked building's level.
                    CResourceTable reward = CCharacterWishManager.Instance.GetWishReward(CCharacterWish.iBirthdayWishId, LinkedEntity.Level);
                    if (reward.GetNumRows() > 0)
                    {
                        SpawnResources(reward, 1f);
                    }

                    // The producer is claimed and set inactive; UpdateAgeHandling restarts it once
                    // it reports idle or ready.
                    prod.TryClaim();
                    prod.SetInactive();

                    AbortCurrentWishProducer(true);

                    // At the maximum group the old-horse dialog takes over, including the
                    // availability callback, and this method returns without calling it.
                    if (m_iCurAgingGroup >= CStaticDataManager.Instance.GetHorseParamManager().GetMaxHourseAgeGroup())
                    {
                        CDialogOldHorseParams dialogParams = new CDialogOldHorseParams();
                        dialogParams.TitleText = CDralaviaLocaManager.GetInstance().Get(803220);
                        dialogParams.DescriptionText = GetName() + " " + CDralaviaLocaManager.GetInstance().Get(803221);
                        dialogParams.horse = this;
                        dialogParams.delegateHorseAviable = _delegateHorseAviable;
                        CLogicManager.Instance.AddLogicExclusive<CDialogOldHorse>(dialogParams);
                        return;
                    }

                    bAvialable = true;
                    StartCooldown();
                }
                // Reports false when there is no aging producer.
                if (_delegateHorseAviable != null)
                {
                    _delegateHorseAviable(bAvialable);
                }
            }
        }
    }

    /// <summary>
    /// Only a valid production wish that is the virtual birthday wish is handled as aging;
    /// everything else goes to the base.
    /// </summary>
    public override void HandleBirthdayWish(Action<bool> _delegateHorseAviable)
    {
        if (IsWishValid && IsWishProduction && IsVirtualBirthdayWish)
        {
            HandleAgeWishClicked(_delegateHorseAviable);
        }
        else
        {
            base.HandleBirthdayWish(_delegateHorseAviable);
        }
    }

    /// <summary>
    /// Birthday wishes go to HandleAgeWishClicked. For a product wish, the factory for the wished
    /// product must exist, have a resource product producer and yield a resource type. The reward
    /// is then spawned with the factory's efficiency value, and the product is removed unless
    /// bDoNotConsumeResources is set. The fulfil animation, statistics, notification and wish delay
    /// follow before returning. If any lookup fails, the wish producer is aborted. Building wishes
    /// open the drag dialog. The personal task is aborted on every path except the fulfilled
    /// product wish.
    /// </summary>
    public override void HandleWishAvailable(bool bDoNotConsumeResources)
    {
        if (IsWishValid)
        {
            if (IsWishProduction)
            {
                if (IsVirtualBirthdayWish)      // horse birthday wish
                {
                    HandleAgeWishClicked(null);
                }
                else
                {
                    // Looks up a factory that holds the wished product.
                    CEntityBuildingFactory factory = CCharacterWishManager.Instance.GetBuildingFactoryHasProductWishOrNull(WishId); // getting the factory
                    if (factory != null)
                    {
                        CProducerDescription prodDesc = factory.DescriptionContainer.Description.GetProducerDescription<CBuildingResourceProductProducerA>();
                        if (prodDesc != null)
                        {
                            CRTypes.EResourceType type = CCharacterWishManager.Instance.GetWishProductResCore(WishId); // factory of requested produce 
                            if (type != CRTypes.EResourceType.NONE)
                            {
                                CResourceTable reward = CCharacterWishManager.Instance.GetWishReward(WishId, factory.Level);                    // calculating reward
                                CResourceTable rewardClaimedAmount = new CResourceTable();
                                if (reward.GetNumRows() > 0)
                                {
                                    rewardClaimedAmount = SpawnResources(reward, factory.GetBuildingEfficiencyXpVc());            
                                }

                                // With bDoNotConsumeResources set the reward is still paid, but
                                // the factory keeps its product.
                                if (!bDoNotConsumeResources)
                                {
                                    factory.RemoveProduct(type);
                                }

                                CAnimSetDefinition set = new CAnimSetDefinition();
                                set.m_sAnimList.Add("wish_fullfilled");
                                set.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.ONCE;
                                // The callback returns the horse to idle once this one-shot
                                // animation ends.
                                set.m_OnceFinishedCallback += OnceAnimFinished;
                                VisualCharacter.PlayAnimationSet(set);

                                CStatisticsManager.Instance.AddStatisticValue(CStatisticsManager.KEY_TOTAL_HORSE_WISHES_FULFILLED, 1);
                                CEntityManager.Instance.NotifyCharacterWishFulfilled(GetCharWishClone, factory, rewardClaimedAmount);

                                StartWishDelayProducer();

                                EncountWish(true);
                                return;
                            }
                        }
                    }
                    AbortCurrentWishProducer(false);
                }
            }
            else if (CCharacterWishManager.Instance.IsWishBuildingCore(WishId)) // wish for building
            {
                HandleBuildingWishClicked(true);
            }
        }
		CEntityPersonal.AbortTaskForEntity(this);
    }

    /// <summary>
    /// Only the wish-fulfilled animation leads back to the idle loop; null or empty sets are
    /// ignored.
    /// </summary>
    private void OnceAnimFinished(CAnimSetDefinition _set)
    {
        if (_set == null)
        {
            return;
        }
        if (_set.m_sAnimList.Count == 0)
        {
            return;
        }
        if (_set.m_sAnimList[0] == "wish_fullfilled")
        {
            PlayDefaultIdleSet();
        }
    }

    /// <summary>
    /// Birthday wishes still go through age handling, other production wishes show their error, and
    /// building wishes may still open the drag dialog. The personal task is aborted in every case.
    /// </summary>
    public override void HandleWishNotAvailable()
    {
        if (IsWishValid)
        {
            if (IsWishProductionCore)
            {
                if (IsVirtualBirthdayWish)      // horse birthday wish
                {
                    HandleAgeWishClicked(null);     // senseless as wish is not available
                }
                else
                {
                    CQuickLinkHandler.Instance.ProcessIngameError(GetInsceneWishIngameError());
                }
            }
            else if (IsWishBuildingCore)
            {
                HandleBuildingWishClicked(false);
            }
        }
        CEntityPersonal.AbortTaskForEntity(this);
    }

    /// <summary>
    /// A NO_FREE_SLOT error is treated like availability: the drag dialog opens with quick-link
    /// targets for the wished building id. Other errors are shown through the quick link handler.
    /// </summary>
    private void HandleBuildingWishClicked(bool bAvailable)
    {
        if (bAvailable)
        {
            InitSmallDragDialog(CRTypes.ESlotType.ACTIONHORSE);
            CQuickLinkHandler.Instance.InitTargets(CCharacterWishManager.Instance.GetWishBuildingIdCore(WishId), true);
        }
        else
        {
            CIngameError error = GetInsceneWishIngameError();
            if (error.IsError(EIngameError.NO_FREE_SLOT))
            {
                InitSmallDragDialog(CRTypes.ESlotType.ACTIONHORSE);
                CQuickLinkHandler.Instance.InitTargets(CCharacterWishManager.Instance.GetWishBuildingIdCore(WishId), true);
            }
            else
            {
                CQuickLinkHandler.Instance.ProcessIngameError(error);
            }
        }
    }

    /// <summary>
    /// Handles a wish link that belongs to this horse. For a training building, one attribute is
    /// drawn at random from those the building offers and the horse can still train. The gain comes
    /// from the building level, plus one when the horse carries that attribute as a flag: a level
    /// gain of 2 with a flagged attribute gives 3. The change updates XP with level rewards and
    /// opens the training dialog, then a cooldown is attempted. Returns true only when that
    /// cooldown starts; non-training buildings and other horses' links return false.
    /// </summary>
    public override bool ProcessWishSpecials(CWishLink lnk)
    {
        if (lnk.HorseId != uid)
        {
            return false;
        }

        CEntity linkedEntity = CEntityManager.Instance.GetEntityByUIDOrNull(lnk.BuildingId);

        if (linkedEntity is CEntityTraining)
        {
            CEntityTraining training = linkedEntity as CEntityTraining;

            // derive a list of all attributes the training building offers that the horse is still allowed to be trained in

            CTrainingDialogParams dialogParams = new CTrainingDialogParams();
            dialogParams.horse = this;
            dialogParams.preLevel = CalcLevelFromXP();
            dialogParams.preAverage = m_Property.GetAttributeAvarage();

            List<CRTypes.EHorseProperty> trainableProperties = new List<CRTypes.EHorseProperty>();

            for (int i = 0; i < training.GetNumTrainableValues(); i++)
            {
                if(m_Property.IsTrainableAttributeValue(training.GetTrainableAttrib(i)))
                {
                    trainableProperties.Add(training.GetTrainableAttrib(i));
                }
            }

            if (trainableProperties.Count > 0)
            {
                // The int overload excludes the upper bound, so the index runs from 0 to Count -
                // 1.
                dialogParams.trainedType = trainableProperties[UnityEngine.Random.RandomRange(0, trainableProperties.Count)];
            }

            // Training applies only when a type other than NONE was chosen; the cooldown is
            // attempted either way.
            if (dialogParams.trainedType != CRTypes.EHorseProperty.NONE)
            {
                dialogParams.preValue = m_Property.GetAttributeValue(dialogParams.trainedType);
                int trainedValue = CStaticDataManager.Instance.GetBuildingLevelTable().GetTrainingSkillGain(training.Level);

                if (CheckPropertyFlag(dialogParams.trainedType))
                {
                    trainedValue++;         // Horse is trained with his own genetic attribute, therefore a bonus is given
                }

                m_Property.AdjustAttributeValue(dialogParams.trainedType, trainedValue);
                UpdateXPFromAttributes(true);
                CLogicManager.Instance.AddLogicExclusive<CTrainingDialog>(dialogParams);
            }

            if (StartCooldown())
            {
                dirty = true;
                return true;
            }

            dirty = true;
        }

        return false;
    }

    /// <summary>
    /// Returns false without a cooldown when the one-shot block is armed (clearing it), during any
    /// training assign or drag mode, or when the horse is not in a stable. Otherwise the wish
    /// becomes the horse cooldown wish and a wish link for this horse is offered to the stable. The
    /// result is whether the stable accepted the link.
    /// </summary>
    public bool StartCooldown()
    {
        if (m_bBlockOverjumpCooldown)
        {
            ResetBlockOverjumpCooldown();
            return false;
        }

        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_OPEN || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_OPEN ||
            CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_CLOSED)
        {
            return false;
        }

        CDralaviaDebug.LogError("STARTING COOLDOWN ...");
        CEntityStable stableForCooldown = LinkedEntity as CEntityStable;

        if (stableForCooldown == null)
        {
            return false;
        }

        CWishLink cool_link = new CWishLink();

        cool_link.HorseId = uid;
        // The wish is set before the link is attempted, so it stays set even when the stable
        // refuses the link.
        m_CharWish.InitWish(CCharacterWish.iHorseCooldownWishId, 0, true);

        if (stableForCooldown.LinkBuildingWishAction(cool_link))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The exhibition producer is created before the base class processes the description.
    /// </summary>
    public override void FromDescription(CEntityDescriptionContainer _Description)
    {
        this.GetOrCreateProducer<CExhibitionProducer>();
        base.FromDescription(_Description);
    }

    /// <summary>
    /// Puts the horse on an exhibition. A registered wish link to the exhibition building is stored
    /// in WishLinkUID, the visual is hidden, the current wish and its producer are dropped and the
    /// loading point wish is set. After a load, TryFixIllegalStates_Late may clear such a link when
    /// no matching exhibition link exists.
    /// </summary>
    public void LinkExhibitionLinkWithWishLink( CExhibitionLink _eLink )
    {
        CWishLink link = new CWishLink();
        link.HorseId = uid;
        link.BuildingId = _eLink.Building.uid;
        CCharacterManager.Instance.RegisterWishLink(link);

        WishLinkUID = link.uid;

        VisualCharacter.gameObject.SetActive(false);

        // The old wish is cleared and its producer aborted before the loading point wish is set.
        m_CharWish.ClearWish(false);
        
        AbortCurrentWishProducer(true);
        
        m_CharWish.InitWish(CCharacterWish.iLoadingPointWishId, 0, false);
        
        dirty = true;
    }

    /// <summary>
    /// Frees the stored wish link only when it still belongs to this horse and this exhibition's
    /// building. WishLinkUID is reset, the wish cleared and the visual shown again in every case.
    /// </summary>
    public void UnlinkExhibitionLinkWithWishLink( CExhibitionLink _eLink )
    {
        CWishLink link = CCharacterManager.Instance.GetWishlinkByUID(WishLinkUID);
        if (link != null)
        {
            if (link.HorseId == uid && link.BuildingId == _eLink.Building.uid)
            {
                CCharacterManager.Instance.FreeWishLink(link);
            }
        }

        WishLinkUID = -1;
      
        m_CharWish.ClearWish(false);
       
        VisualCharacter.gameObject.SetActive(true);
        
        dirty = true;
    }

    /// <summary>
    /// The training cost is a single VC row. The value passed as avarage is the plain sum of all
    /// attribute values (10, 20 and 30 give 60), handed with the player level to the VCTrainingCost
    /// formula.
    /// </summary>
    public CResourceTable CalcTrainingCost()
    {
        CResourceTable resAmount = new CResourceTable();
        float avarage = 0.0f;
        for (int i = 0; i < m_Property.m_fAttribValues.Length; i++)
        {
            avarage += m_Property.m_fAttribValues[i];
        }

        int VCcost = HarborMaster.CFormulas.GetTrainingCost(avarage, CPlayerManager.Instance.Level, "VCTrainingCost");
	    resAmount.AddRow ( new CResourceTable.CTableRow ( CRTypes.EResourceType.VC, VCcost ) );
        return resAmount;
    }

}
