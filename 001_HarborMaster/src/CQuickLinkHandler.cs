using System;
using Coroutine = System.Collections.IEnumerator;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;



/// <summary>
/// Drives the quicklink arrows: one scene arrow plus clones for extra targets, and turns in-game
/// errors into shops, menus or arrows.
/// </summary>
public class CQuickLinkHandler : CGuiLogicBase
{
    /// <summary>
    /// Set by the constructor and cleared in OnEnd, so Instance is null while no handler is
    /// running.
    /// </summary>
    static CQuickLinkHandler s_Instance = null;

    private CCMonoBehaviour.CQuickLinkArrowBehaviour m_Arrow = null;

    /// <summary>
    /// Clones made for the second and later targets; ClearTarget destroys them, while the scene
    /// arrow is only cleared.
    /// </summary>
    private List<CCMonoBehaviour.CQuickLinkArrowBehaviour> m_TmpArrows = new List<CCMonoBehaviour.CQuickLinkArrowBehaviour>();

    private bool m_bAutoHide = true;

    public CQuickLinkHandler()
    {
        Scene = "QuicklinkGUI";
        s_Instance = this;
        IsPopup = false;
    }

    public static CQuickLinkHandler Instance
    {
        get { return s_Instance; }
    }

    public override void OnStart()
    {
        base.OnStart();

        // try to get arrow pointer
        GetArrow();
    }

    public override void OnEnd()
    {
        base.OnEnd();
        s_Instance = null;
    }

    private CCMonoBehaviour.CQuickLinkArrowBehaviour GetArrow()
    {
        if (m_Arrow == null)
        {
            // fetch arrow widget
            RectTransform arrowTrans = FindTransform("QuicklinkArrow");
            // When arrowTrans is null, the GetComponent call below still runs on it, so the
            // QuicklinkArrow widget must exist in the scene.
            CDralaviaDebug.Assert(arrowTrans != null, "QuicklinkArrow Pointer 'QuicklinkArrow' missing.");

            // fetch MonoBehaviour
            m_Arrow = arrowTrans.GetComponent<CCMonoBehaviour.CQuickLinkArrowBehaviour>();
            CDralaviaDebug.Assert(m_Arrow != null, "QuicklinkArrow Pointer 'QuicklinkArrow' missing CQuickLinkArrowBehaviour.");
        }

        return m_Arrow;
    }

    #region API
    public void SetAutoHide(bool _bVal)
    {
        m_bAutoHide = _bVal;
    }

    /// <summary>
    /// Every InitTarget variant starts here, so each call replaces all arrows shown before.
    /// </summary>
    public void ClearTarget()
    {
        // if no arrow => just return
        if (m_Arrow == null)
        {
            return;
        }

        // clear arrow pointer
        m_Arrow.ClearTarget();

        // clear and remove all added arrows 
        foreach (CCMonoBehaviour.CQuickLinkArrowBehaviour newArrow in m_TmpArrows)
        {
            newArrow.ClearTarget();
            GameObject.DestroyImmediate(newArrow.gameObject);
        }

        // remove all references
        m_TmpArrows.Clear();

        // reset m_bAutoHide
        SetAutoHide(false);
    }

    public void ClearTargetIfEntityTypeMatch(Type _type)
    {
        if (m_Arrow == null)
        {
            return;
        }

        // The scene arrow's target decides the match, and any match clears the clones as well.
        if (m_Arrow.ClearTargetIfEntiyTypeMatch(_type))
        {
            ClearTarget();
        }
    }

    public void InitTarget(Selectable _selectable)
    {
        // Defaults place the arrow toward the right top corner at 70 percent of the way, rotated
        // -30 degrees.
        InitTarget(_selectable, "RT", 0.7f, -30f);
    }

    public void InitTarget(Selectable _selectable, string _szOffset, float _fOffsetFactor, float _fOffsetRot)
    {
        // clear all arrows
        ClearTarget();

        // check type (UI button is the only so far implemted interaction, we will throw exception if not implemented selectable used as param)
        if (_selectable as Button == null && _selectable as Toggle == null)
        {
            // Only Button and Toggle are hooked up in CQuickLinkArrowTargetSelectable, so any
            // other Selectable is rejected here.
            throw new GameConfigException("Init Target used with not implemented Selectable object (currently Button or Toggle implemented)!");
        }

        // create UI button target
        CQuickLinkArrowTargetSelectable target = new CQuickLinkArrowTargetSelectable();

        // register events
        target.delegateTargetClicked += new Action(OnTargetClicked);

        // init UI button
        target.InitSelectable(_selectable, _szOffset, _fOffsetFactor, _fOffsetRot);

        // given input events of the handler
        m_Arrow.HideIfInCanvas = false;

        // init target in arrow
        m_Arrow.InitTarget(target);
    }

    private void AdjustHideIfInCanvas(bool _bValue)
    {
        if (m_Arrow != null)
        {
            m_Arrow.HideIfInCanvas = _bValue;
        }
    }

    public void InitTarget(CEntity _entity, bool _bHideIfInCanvas)
    {
        // clear all arrows
        ClearTarget();

        // init arrow pointer target
        CQuickLinkArrowTargetEntity target = new CQuickLinkArrowTargetEntity();

        // register events
        target.delegateTargetClicked += new Action(OnTargetClicked);

        // init Entity
        target.InitEntity(_entity);

        // given input events of the handler
        m_Arrow.HideIfInCanvas = _bHideIfInCanvas;

        // init target in arrow
        m_Arrow.InitTarget(target);
    }

    /// <summary>
    /// The first entity uses the scene arrow, and each further entity gets a clone parented next to
    /// it.
    /// </summary>
    public void InitTargets(int bldId, bool _bHideIfInCanvas)
    {
        // clear all arrows
        ClearTarget();

        // build list with entities where the bldid matches
        List<CEntity> types = CEntityManager.Instance.GetAllEntitiesOfType<CEntity>(bldId);

        if (types.Count <= 0)
        {
            return;
        }

        // set first target entitiy to current quicklink arrow
        InitTarget(types[0], _bHideIfInCanvas);

        // build and initialize left entities with new arrow objects
        for (int i = 1; i < types.Count; ++i)
        {
            // create duplicate game object
            GameObject arrowGO = GameObject.Instantiate(m_Arrow.gameObject) as GameObject;

            if (arrowGO != null)
            {
                CCMonoBehaviour.CQuickLinkArrowBehaviour newArrow = arrowGO.GetComponent<CCMonoBehaviour.CQuickLinkArrowBehaviour>();

                // initialize new arrow
                if (newArrow != null)
                {
                    // fetch target entity
                    CEntity entity = types[i];

                    // set parent
                    newArrow.transform.parent = m_Arrow.transform.parent;
                    // set current position to new arrow
                    newArrow.transform.position = m_Arrow.transform.position;

                    // init arrow pointer target
                    CQuickLinkArrowTargetEntity target = new CQuickLinkArrowTargetEntity();

                    // register events
                    target.delegateTargetClicked += new Action(OnTargetClicked);

                    // init Entity
                    target.InitEntity(entity);

                    // given input events of the handler
                    newArrow.HideIfInCanvas = _bHideIfInCanvas;

                    // init target in arrow
                    newArrow.InitTarget(target);

                    // add to target list
                    m_TmpArrows.Add(newArrow);
                }
                else
                {   // destroy
                    GameObject.DestroyImmediate(arrowGO);
                }
            }
        }
    }

    /// <summary>
    /// Returns the claim button of a finished build, otherwise the skip button on the time progress
    /// bar, or null.
    /// </summary>
    private Button TryFetchConstructionTargetButton(CEntity _entity)
    {
        if (_entity == null)
        {
            return null;
        }

        Button btn = null;

        // Handle building construction error exception
        if (_entity as CEntityBuilding != null && (_entity as CEntityBuilding).IsInConstructionOrUpgrading())
        {
            CRBuildingUpdgrader updr = _entity.GetProducerOrNull<CRBuildingUpdgrader>();

            if (updr != null)
            {
                COverheadElement ohElement = updr.QuicklinkGetFinishedClaimOverhead();

                // The claim overhead wins over the progress bar, so a finished build points at
                // claiming rather than skipping.
                if (ohElement != null)
                {
                    CGuiInsceneButton guiIsoBtn = ohElement.GetComponent<CGuiInsceneButton>();

                    if (guiIsoBtn != null)
                    {
                        btn = guiIsoBtn.GetButton();
                    }
                }
                else
                {   // no finished claim overhead found => try get progress bar
                    CInsceneProducerProgress progress = updr.QuicklinkGetProgressBar();

                    if (progress != null && progress as CInsceneProducerTimeProgressBar != null)
                    {
                        CInsceneProducerTimeProgressBar ohTimeBar = progress as CInsceneProducerTimeProgressBar;

                        btn = CUnityUtils.FindScript<Button>(ohTimeBar.gameObject, "BtnRCskip");
                    }
                }
            }
        }

        return btn;
    }

    public void InitTargetsInConstruction(int bldId, bool _bHideIfInCanvas)
    {
        // clear all arrows
        ClearTarget();

        Button btn = null;

        // build list with entities where the bldid matches
        List<CEntity> types = CEntityManager.Instance.GetAllEntitiesOfType<CEntity>(bldId);

        if (types.Count <= 0)
        {
            return;
        }

        // Marks whether the scene arrow has been used, so the first building under construction
        // takes it and later ones get clones.
        bool bInitMain = false;

        // set first target entitiy to current quicklink arrow
        if (types[0] as CEntityBuilding != null && ((types[0] as CEntityBuilding).IsInConstructionOrUpgrading()))
        {
            btn = TryFetchConstructionTargetButton(types[0]);

            // check if we found a button
            if (btn != null)
            {
                // InitTarget clears and resets auto hide, so auto hide and the hide flag are set
                // only after it.
                InitTarget(btn);

                // enable auto hide
                SetAutoHide(true);

                // specific hide flag
                AdjustHideIfInCanvas(_bHideIfInCanvas);
            }
            else
            {   // fallback standard 
                InitTarget(types[0], _bHideIfInCanvas);
            }

            // mark init
            bInitMain = true;
        }

        // build and initialize left entities with new arrow objects
        for (int i = 1; i < types.Count; ++i)
        {
            // check type is in construction or upgrading
            if (types[i] as CEntityBuilding != null && ((types[i] as CEntityBuilding).IsInConstructionOrUpgrading()))
            {
                // Entities not under construction are skipped, so the scene arrow may end up on a
                // later index than 0.
                if (!bInitMain)
                {
                    btn = TryFetchConstructionTargetButton(types[i]);

                    // check if we found a button
                    if (btn != null)
                    {
                        InitTarget(btn);

                        // specific hide flag
                        AdjustHideIfInCanvas(_bHideIfInCanvas);

                        // enable auto hide
                        SetAutoHide(true);
                    }
                    else
                    {   // fallback standard 
                        InitTarget(types[i], _bHideIfInCanvas);
                    }

                    // mark init
                    bInitMain = true;
                }
                else
                {
                    // create duplicate game object
                    GameObject arrowGO = GameObject.Instantiate(m_Arrow.gameObject) as GameObject;

                    if (arrowGO != null)
                    {
                        CCMonoBehaviour.CQuickLinkArrowBehaviour newArrow = arrowGO.GetComponent<CCMonoBehaviour.CQuickLinkArrowBehaviour>();

                        // initialize new arrow
                        if (newArrow != null)
                        {
                            // set parent
                            newArrow.transform.parent = m_Arrow.transform.parent;
                            // set current position to new arrow
                            newArrow.transform.position = m_Arrow.transform.position;

                            // try fetch button for entity
                            btn = TryFetchConstructionTargetButton(types[i]);

                            // check if we found a button
                            if (btn != null)
                            {
                                // create UI button target
                                CQuickLinkArrowTargetSelectable target = new CQuickLinkArrowTargetSelectable();

                                // register events
                                target.delegateTargetClicked += new Action(OnTargetClicked);

                                // init UI button
                                target.InitSelectable(btn, "RT", 0.7f, -30f);

                                // given input events of the handler
                                newArrow.HideIfInCanvas = _bHideIfInCanvas;

                                // init target in arrow
                                newArrow.InitTarget(target);

                                // enable auto hide
                                SetAutoHide(true);

                                // add to target list
                                m_TmpArrows.Add(newArrow);
                            }
                            else
                            {   // standard 
                                CQuickLinkArrowTargetEntity target = new CQuickLinkArrowTargetEntity();

                                // register events
                                target.delegateTargetClicked += new Action(OnTargetClicked);

                                // init Entity
                                target.InitEntity(types[i]);

                                // given input events of the handler
                                newArrow.HideIfInCanvas = _bHideIfInCanvas;

                                // init target in arrow
                                newArrow.InitTarget(target);

                                // add to target list
                                m_TmpArrows.Add(newArrow);
                            }
                        }
                        else
                        {   // destroy
                            GameObject.DestroyImmediate(arrowGO);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Like the building id overload, but matches entities by class type.
    /// </summary>
    public void InitTargets(Type _type, bool _bHideIfInCanvas)
    {
        // clear all arrows
        ClearTarget();

        // build list with entities where the bldid matches
        List<CEntity> types = CEntityManager.Instance.GetAllEntitiesOfType(_type);

        if (types.Count <= 0)
        {
            return;
        }

        // set first target entitiy to current quicklink arrow
        InitTarget(types[0], _bHideIfInCanvas);

        // build and initialize left entities with new arrow objects
        for (int i = 1; i < types.Count; ++i)
        {
            // create duplicate game object
            GameObject arrowGO = GameObject.Instantiate(m_Arrow.gameObject) as GameObject;

            if (arrowGO != null)
            {
                CCMonoBehaviour.CQuickLinkArrowBehaviour newArrow = arrowGO.GetComponent<CCMonoBehaviour.CQuickLinkArrowBehaviour>();

                // initialize new arrow
                if (newArrow != null)
                {
                    // set parent
                    newArrow.transform.SetParent(m_Arrow.transform.parent, false);
                    // set current position to new arrow
                    newArrow.transform.position = m_Arrow.transform.position;

                    // init arrow pointer target
                    CQuickLinkArrowTargetEntity target = new CQuickLinkArrowTargetEntity();

                    // register events
                    target.delegateTargetClicked += new Action(OnTargetClicked);

                    // init Entity
                    target.InitEntity(types[i]);

                    // given input events of the handler
                    newArrow.HideIfInCanvas = _bHideIfInCanvas;

                    // init target in arrow
                    newArrow.InitTarget(target);

                    // add to target list
                    m_TmpArrows.Add(newArrow);
                }
                else
                {   // destroy
                    GameObject.DestroyImmediate(arrowGO);
                }
            }
        }
    }

    public bool HasTarget
    {
        get
        {
            if (m_Arrow == null)
            {
                return false;
            }

            return m_Arrow.HasTarget;
        }
    }
    #endregion

    /// <summary>
    /// Arrow clicks only remove arrows when auto hide is on.
    /// </summary>
    private void OnTargetClicked()
    {
        if (m_bAutoHide)
        {
            ClearTarget();
        }
    }



    #region IngameErrorPopups

    public void ProcessIngameError(CIngameError _error)
    {
        ProcessIngameError(_error, false, EIngameError.NOERROR);
    }

    public void ProcessIngameErrorOnErrorShowAs(CIngameError _error, EIngameError _showAs)
    {
        ProcessIngameError(_error, false, _showAs);
    }

    public void ProcessIngameErrorTextOnly(CIngameError _error)
    {
        ProcessIngameError(_error, true, EIngameError.NOERROR);
    }

    /// <summary>
    /// Handlers run in order and the first one that returns true ends processing; if none does, the
    /// error text is shown.
    /// </summary>
    private void ProcessIngameError(CIngameError _error, bool _bTextOnly, EIngameError _showAs)
    {
        string dbg = _error.ToString();

        if (_showAs != EIngameError.NOERROR)
        {
            // The log records both the real error and the error whose text is shown.
            dbg = dbg + "\nShown AS: " + _showAs.ToString();
        }

        CDralaviaDebug.LogError(dbg);

        if (!_bTextOnly)
        {
            if (TryProcessErrorNoBuilding(_error))
            {
                return;
            }
            if (TryProcessInConstructionBuilding(_error))
            {
                return;
            }
            if (TryProcessNoProduct(_error))
            {
                return;
            }
            if (TryProcessLevelToLow(_error))
            {
                return;
            }
            if (TryProcessNoBuyableBuildingOrSlot(_error))
            {
                return;
            }
            if (TryProcessNoPonyAvailable(_error))
            {
                return;
            }
            if (TryProcessNoHorseAvailable(_error))
            {
                return;
            }
        }

        // show text error
        int idTxt = _error.TextId;

        if (_showAs != EIngameError.NOERROR)
        {
            // The shown text is taken from the _showAs error while the real error is still used
            // for handling.
            CIngameError showAsError = new CIngameError(_showAs);
            idTxt = showAsError.TextId;
        }

        // A text id of 0 means nothing is displayed.
        if (idTxt != 0)
        {
            CMessageHUD.Instance.DisplayMessage(CDralaviaLocaManager.GetInstance().Get(idTxt), MessageHUDStyle.MessageBox, MessageHUDType.INSTANT);
        }
    }

    private bool TryProcessErrorNoBuilding(CIngameError _error)
    {
        // test if it is a building error
        if (!_error.IsError(EIngameError.NO_BUILDING_AVAILABLE))
        {
            return false;
        }

        // test if given building is valid
        if (!CCharacterWishManager.Instance.IsWishBuilding(_error.WishId) && !CCharacterWishManager.Instance.IsWishProduction(_error.WishId))
        {
            CDralaviaDebug.LogError("Fetch NO_BUILDING_AVIABLE Error with invalid WishId (" + _error.WishId + ")!");
            return false;
        }

        // open building shop
        CCombinedGuiParams guiParams = new CCombinedGuiParams();
        // Production wishes are accepted too, and in that case the shop opens on the building that
        // produces the wish.
        guiParams.InitOpenBuildingShop(CCharacterWishManager.Instance.GetWishBuildingIdCore(_error.WishId));

        // open GUI
        CCombinedGui.OpenCombinedGui(guiParams);

        // exit CQHandler
        return true;
    }

    private bool TryProcessInConstructionBuilding(CIngameError _error)
    {
        // test if it is a building error
        if (!_error.IsError(EIngameError.BLD_IN_CONSTRUCTION))
        {
            return false;
        }

        // test if given building is valid
        if (!CCharacterWishManager.Instance.IsWishBuilding(_error.WishId) && !CCharacterWishManager.Instance.IsWishProduction(_error.WishId))
        {
            CDralaviaDebug.LogError("Fetch BLD_IN_CONSTRUCTION Error with invalid WishId (" + _error.WishId + ")!");
            return false;
        }

        // close all quicklinks
        OnCloseAllQuicklinkCloseable();

        // open all in construction quicklinks
        InitTargetsInConstruction(CCharacterWishManager.Instance.GetWishBuildingIdCore(_error.WishId), false);

        // exit CQHandler
        return true;
    }

    private bool TryProcessNoProduct(CIngameError _error)
    {
        // test if it is a product error
        if (!_error.IsError(EIngameError.PRODUCT_NOT_AVAILABLE))
        {
            return false;
        }

        // test if given building is valid
        if (!CCharacterWishManager.Instance.IsWishProduction(_error.WishId))
        {
            CDralaviaDebug.LogError("Fetch PRODUCT_NOT_AVAILABLE Error with invalid WishId (" + _error.WishId + ")!");
            return false;
        }

        // fetch building
        int bldId = CCharacterWishManager.Instance.GetWishBuildingIdCore(_error.WishId);
        List<CEntityBuildingFactory> blds = CEntityManager.Instance.GetAllEntitiesOfType<CEntityBuildingFactory>(bldId);

        if (blds.Count <= 0)
        {
            CDralaviaDebug.LogError("Fetch no Building aviable for WishId (" + _error.WishId + ")!");
            return false;
        }

        // search for the bld where the wish product is not available
        CEntityBuildingFactory errorbld = null;
        // ERROR is used as the start value, so only results lower than ERROR can replace it and
        // the lowest result wins.
        CEntityBuildingFactory.CAN_PRODUCE_RESULT err = CEntityBuildingFactory.CAN_PRODUCE_RESULT.ERROR;

        // try to fetch a buidling where the product is available or can be bought
        for (int i = 0; i < blds.Count; ++i)
        {
            CEntityBuildingFactory.CAN_PRODUCE_RESULT temp = blds[i].CanProduceProduct(_error.WishId);

            if (temp == CEntityBuildingFactory.CAN_PRODUCE_RESULT.ERROR)
            {
                CDralaviaDebug.LogError("Fetch unexpected error on Bld (" + blds[i].uid + ") in TryProcessNoProduct => CanProduceProduct.");
            }
            else if (temp < err)
            {
                err = temp;
                errorbld = blds[i];
            }
        }

        if (errorbld != null)
        {
            switch (err)
            {
                case CEntityBuildingFactory.CAN_PRODUCE_RESULT.LEVEL_IS_TO_LOW:
                    {
                        // close all quicklinks
                        OnCloseAllQuicklinkCloseable();

                        // open shop at new product
                        SEntityWishes wishDef = errorbld.DescriptionContainer.Description.WishDefinition;
                        // Maps the wish to its product index in the definition so the shop opens
                        // at the level that unlocks the product.
                        int idx = errorbld.GetInternalProductIdFromType(errorbld.GetProductTypeFromWishId(_error.WishId, true));
                        SEntityWishes.SProductWishData data = wishDef.m_ProductWishes[idx];
                        errorbld.ShowBuildingPartShop(data.m_BuildingLevel);
                    }
                    break;

                case CEntityBuildingFactory.CAN_PRODUCE_RESULT.STOCK_FULL_CANT_BUY:
                    {
                        // A full stock is reported as its own error and the camera is not moved.
                        ProcessIngameError(new CIngameError(EIngameError.CANT_PRODUCE_STOCK_FULL, _error.WishId, _error.Stationary, _error.SlotType, _error.Character));
                        return true;
                    }

                default:

                    // close all quicklinks
                    OnCloseAllQuicklinkCloseable();


                    CBuildingInfoMenuParams bldMenuParams = new CBuildingInfoMenuParams(errorbld);
                    bldMenuParams.quickLinkProductWishId = _error.WishId;
                    // The menu gets the wish and the blocking result so it can open on the step
                    // that resolves it.
                    bldMenuParams.quickLinkToResolve = err;
                    // add menu
                    CLogicManager.Instance.AddLogic<CBuildingInfoMenu>(bldMenuParams);
                    break;
            }

            // focus camera on building
            Transform flipObj = CUnityUtils.FindTransform(errorbld.Visual.transform, "FlipObject");

            if (flipObj != null)
            {
                // The camera pans on the ground plane, so world x and z become the 2D focus point.
                Vector2 focus = new Vector2(flipObj.position.x, flipObj.position.z);
                CCamera2DSmooth.Instance.PositionTargetValue = focus;
            }
        }
        else
        {   // no building was found
            // check how many building are allowed to buy
            CEntityDescriptionStationary bldDescription = CDescriptionRegistry.Instance.GetStationaryDescription(bldId);

            if (bldDescription == null)
            {
                CDralaviaDebug.LogError("Fetch Building Description failed for WishId (" + _error.WishId + ")!");
                return false;
            }

            // If the level still allows more buildings of this id than the player owns, the
            // building shop opens and the product error text is used.
            if (bldDescription.GetBuildLevelLimit(CPlayerManager.Instance.Level) > CEntityManager.Instance.GetNumStationariesOfType(bldId, true))
            {
                ProcessIngameErrorOnErrorShowAs(new CIngameError(EIngameError.NO_BUILDING_AVAILABLE, _error.WishId), EIngameError.PRODUCT_NOT_AVAILABLE);

                return true;
            }

            return false;
        }

        return true;
    }

    private bool TryProcessLevelToLow(CIngameError _error)
    {
        // test if it is a building error
        if (!_error.IsError(EIngameError.BUILDINGLEVEL_LOW))
        {
            return false;
        }

        // test if given building is valid
        CEntityBuilding bld = _error.Stationary as CEntityBuilding;

        if (bld != null && _error.Character != null)
        {
            // close all quicklinks
            OnCloseAllQuicklinkCloseable();

            // open building type shop
            bld.ShowBuildingPartShop(_error.Character.Level);

            return true;
        }

        return false;
    }

    private bool TryProcessNoBuyableBuildingOrSlot(CIngameError _error)
    {
        // test if it is a building error
        if (!_error.IsError(EIngameError.NO_BUYABLE_BUILDING) && !_error.IsError(EIngameError.NO_BUYABLE_BUILDING_LVL) &&
            !_error.IsError(EIngameError.NO_BUYABLE_SLOT) && !_error.IsError(EIngameError.NOT_BUYABLE_SLOT_LVL))
        {
            return false;
        }

        // test if given building is valid
        CEntityBuilding bld = _error.Stationary as CEntityBuilding;

        // The menu only opens when the building has an action producer running;
        // quickLinkOverjumpAction is set for that menu.
        if (bld != null && _error.Character != null && bld.HasRunningActionProducer())
        {
            // close all quicklinks
            OnCloseAllQuicklinkCloseable();

            // open popup menu
            CBuildingInfoMenuParams bldMenuParams = new CBuildingInfoMenuParams(bld);
            bldMenuParams.quickLinkOverjumpAction = true;
            // add menu
            CLogicManager.Instance.AddLogic<CBuildingInfoMenu>(bldMenuParams);

            return true;
        }

        return false;
    }

    private bool TryProcessNoPonyAvailable(CIngameError _error)
    {
        // test if it is a building error
        if (!_error.IsError(EIngameError.NO_PONY_STROKE_AVAILABLE))
        {
            return false;
        }

        // check stable exists
        CEntity bld = CEntityManager.Instance.GetFirstEntityOfType<CEntityStable>();

        if (bld == null)
        {
            // With no stable, the error becomes a missing building for wish 10000 and goes through
            // the building shop path.
            CIngameError err = new CIngameError(EIngameError.NO_BUILDING_AVAILABLE, 10000);
            return TryProcessErrorNoBuilding(err);
        }
        else
        {
            // open horse shop
            CCombinedGuiParams guiParams = new CCombinedGuiParams();
            // true opens the horse shop for the pony variant; the normal horse handler passes
            // false.
            guiParams.InitOpenHorseShop(true);

            // open GUI
            CCombinedGui.OpenCombinedGui(guiParams);
            // close all quicklinks
            OnCloseAllQuicklinkCloseable();

            return true;
        }
    }

    private bool TryProcessNoHorseAvailable(CIngameError _error)
    {
        // test if it is a building error
        if (!_error.IsError(EIngameError.NO_NORMAL_HORSE_AVAILABLE))
        {
            return false;
        }

        // check stable exists
        CEntity bld = CEntityManager.Instance.GetFirstEntityOfType<CEntityStable>();

        if (bld == null)
        {
            CIngameError err = new CIngameError(EIngameError.NO_BUILDING_AVAILABLE, 10000);
            return TryProcessErrorNoBuilding(err);
        }
        else
        {
            // open horse shop
            CCombinedGuiParams guiParams = new CCombinedGuiParams();
            guiParams.InitOpenHorseShop(false);

            // open GUI
            CCombinedGui.OpenCombinedGui(guiParams);
            // close all quicklinks
            OnCloseAllQuicklinkCloseable();

            return true;
        }
    }

    #endregion
}
