/*
 * Runs the building-part upgrade shop: the player drags or clicks parts from a category list onto
 * the selected building, the shop previews the result, and the changes are committed when
 * confirmed. m_InitialPartList holds the parts as they were on opening and m_CurPartList the
 * edited preview; comparing the two drives the part inventory limits, the overall cost, the
 * changed-parts strip and the XP/level progress bar. Confirming either buys the new parts through
 * the buy chain, or applies the swap directly, or first asks to pay for keeping the level when the
 * new parts would lower it. OnActivate must run before any input handling, because it fills both
 * part lists and finds every GUI element the handlers use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HorseFarm;
using HarborMaster.KPI;

public class CCombinedGuiBuildingUpgradeShopComponent : CGuiLogicComponent 
{
	public CCombinedGui ParentLogic { get { return GuiLogic as CCombinedGui; } }
	public CCombinedGuiParams Params { get { return ParentLogic.Params; } }
	/// <summary>
	/// One slot in the strip of changed parts: it clones the base and color template images under
	/// its root object and remembers which part id it shows, with -1 meaning empty.
	/// </summary>
	class ChangeListEntry
	{
		private GameObject ObjRoot;
		private Image imgBase;
		private Image imgColor;
		int itmId = -1;
		/// <summary>
		/// The clones are parented with worldPositionStays false and reset to zero position and
		/// unit scale, so they sit exactly on the slot root whatever the template's transform was;
		/// clearing the material makes them draw with the default UI material.
		/// </summary>
		public ChangeListEntry(GameObject _root, Image _imgToCloneBase, Image _imgToCloneColor)
		{
			ObjRoot = _root;

			if (_imgToCloneBase != null)
			{
				imgBase = GameObject.Instantiate<Image>(_imgToCloneBase);
			}
			if (_imgToCloneColor != null)
			{
				imgColor = GameObject.Instantiate<Image>(_imgToCloneColor);
			}

			if (imgBase != null)
			{
				imgBase.gameObject.transform.SetParent(ObjRoot.transform, false);
				imgBase.gameObject.transform.localPosition = Vector3.zero;
				imgBase.gameObject.transform.localScale = Vector3.one;
				imgBase.material = null;
			}
			if (imgColor != null)
			{
				imgColor.gameObject.transform.SetParent(ObjRoot.transform, false);
				imgColor.gameObject.transform.localPosition = Vector3.zero;
				imgColor.gameObject.transform.localScale = Vector3.one;
				imgColor.material = null;
			}

		}

		/// <summary>
		/// Destroys the cloned images immediately and drops the root reference, so a later
		/// SetActive call on this entry does nothing.
		/// </summary>
		public void Destroy()
		{
			if (imgBase != null)
			{
				GameObject.DestroyImmediate(imgBase.gameObject);
			}
			imgBase = null;

			if (imgColor != null)
			{
				GameObject.DestroyImmediate(imgColor.gameObject);
			}
			imgColor = null;

			itmId = -1;
			ObjRoot = null;
		}

		public void SetActive(bool _bActive)
		{
			if(ObjRoot == null)
			{
				return;
			}

			ObjRoot.SetActive(_bActive);
		}

		public int ItemId 
		{
			get { return itmId; }
		}

		public bool IsEmpty 
		{
			get { return ItemId <= -1; }
		}

		/// <summary>
		/// Hides both images and the root and marks the slot empty; it needs both clones to exist.
		/// </summary>
		public void ClearItem()
		{
			imgBase.gameObject.SetActive(false);
			imgColor.gameObject.SetActive(false);
			itmId = -1;
			SetActive(false);
		}

		/// <summary>
		/// Fills the slot from a part description, letting the list entry code pick the sprites and
		/// color for this building's visual, and records the part id so IsEmpty becomes false.
		/// </summary>
		public void SetItem(ref CEntityDescriptionBuildingPart _desc, CEntityStationary _station)
		{
			// show img
			imgBase.gameObject.SetActive(true);
			imgColor.gameObject.SetActive(true);
			CCombinedBuildingListEntry.UpdateUpgradeImageFromDesc(_desc, _station.VisualStationary, imgBase, imgColor);

			itmId = _desc.GetId();
			SetActive(true);
		}

		/// <summary>
		/// Copies another slot's sprites, color, visibility and id; UpdateImageChangedList uses it
		/// to shift an entry to a lower empty slot before clearing the source.
		/// </summary>
		public void SetItem(ChangeListEntry _src)
		{
			imgBase.gameObject.SetActive(_src.imgBase.gameObject.activeInHierarchy);
			imgBase.sprite = _src.imgBase.sprite;

			imgColor.gameObject.SetActive(_src.imgColor.gameObject.activeInHierarchy);
			imgColor.sprite = _src.imgColor.sprite;
			imgColor.color = _src.imgColor.color;
			itmId = _src.ItemId;
			SetActive(_src.ObjRoot.activeInHierarchy);
		}
	}

	/// <summary>
	/// Category string ids are this prefix plus the numeric category, for example category 3 gives
	/// "BuildingPart3".
	/// </summary>
	public static string CategoriesPrefix = "BuildingPart";

	private ToggleGroup m_CatToggleGrp = null;
	/// <summary>
	/// Currently shown category; -1 until the first InitCategory, which OnCatChanged treats as
	/// "pick the default".
	/// </summary>
	private int m_iCurCat = -1;

	/// <summary>
	/// Part being dragged from the list; while it is set, OnUpdate follows the pointer with
	/// m_ImgMove and empty clicks do not close the shop.
	/// </summary>
	private CEntityDescriptionBuildingPart m_DragDesc = null;
	private GameObject m_ImgMove = null;

	private GameObject m_LevelFixed = null;
	private Text m_TxtLevelFixed = null;

	private GameObject m_OverheadLevel = null;
	private Text m_OverheadTxtLevel = null;
	private Text m_OverheadValueLevel = null;
	private CUGuiProgressBarRangesTweened m_OverheadProgress = null;
	/// <summary>
	/// XP seen on the previous progress update, used to tell a rising preview from a falling one;
	/// -1 means not yet read.
	/// </summary>
	private int m_iLastXP = -1;
	private GameObject m_OverheadProductRoot = null;
	private GameObject m_OverheadItemTemplate = null;
	private CCMonoBehaviour.CDragSnapper m_OverheadItemDragSnap = null;
	private ScrollRect m_OverheadItemScrollRect = null;
	private Button m_OverheadProductQLTgt = null;

	private Image m_imgToCloneBase;
	private Image m_imgToCloneColor;
	/// <summary>
	/// Fixed-size strip of changed-part slots, built in InitGuiObjects and destroyed in
	/// OnDeactivate.
	/// </summary>
	private ChangeListEntry[] m_imgChangedList = new ChangeListEntry[0];

	int[] m_InitialPartList;		// list -1 = empty
	int m_InitialLevel;
	/// <summary>
	/// Building level recorded by ProcessClose and compared with m_InitialLevel in OnCloseDone.
	/// </summary>
	int m_CloseingLevel;

	int[] m_CurPartList;
	List<CInventoryEntry> m_CurInventoryList;

	CShopBuildingPartsSelectionFilter m_SelectionFilter = new CShopBuildingPartsSelectionFilter();
	CCMonoBehaviour.CGuiResourceList m_ShopOverallCostList;
	CResourceTable m_ShopOverallCostTable = null;
	/// <summary>
	/// True when the preview holds a new part that is neither in the inventory nor fitted on
	/// opening, so confirming must go through the buy chain.
	/// </summary>
	bool m_bHasNewPartToBuy = false;

	private Animation m_LevelUpAnim = null;

	Vector3 m_vPointerDownPos = Vector3.zero;

	private List<OverheadProduct> m_OverheadProductList = new List<OverheadProduct>();

	/// <summary>
	/// One entry of the product strip above the building: its created object, the three lock/unlock
	/// badges and the player and building levels the product needs.
	/// </summary>
	class OverheadProduct
	{
		public GameObject OverheadObject = null;
		public GameObject imgLockLvl = null;
		public GameObject imgLockBldLvl = null;
		public GameObject imgUnlocked = null;
		public CRTypes.EResourceType productType = CRTypes.EResourceType.NONE;
		public int iRequiredLvl = 1;
		public int iRequiredBldLvl = 1;
	}

	public static string GetCategoryStringId(int _catId)
	{
		return CCombinedGuiBuildingUpgradeShopComponent.CategoriesPrefix + _catId.ToString();
	}

		/// <summary>
		/// Hides the additional upgrade container at first setup; InitOverhead later takes the
		/// overhead elements it needs from the same root.
		/// </summary>
		protected override void OnInitGuiElements()
		{
		base.OnInitGuiElements();

		// disable ugly startControls
		string sAddUpgrade = "RootAdditionalUpgradeShop";
		GameObject objAddUpgrade = FindTransformInLogicsParent(sAddUpgrade, "UpgradeContainer", true).gameObject;
		objAddUpgrade.SetActive(false);
	}

	/// <summary>
	/// The order matters: the part lists must be read before InitOverhead, whose final call
	/// computes the display level from m_CurPartList; the toggles must be set before OnCatChanged
	/// reads the active one; and InitGuiObjects must create the changed-part slots before any drop
	/// can reach UpdateImageChangedList.
	/// </summary>
	protected override void OnActivate()
	{
		base.OnActivate();

		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_BUILDINGPART_SHOP);

		// Both lists are read from BuildingPartsClone; the initial list is the baseline for costs,
		// inventory limits and the apply step, the current list is edited by drops.
		m_InitialPartList = Params.Stationary.BuildingPartsClone;
		m_InitialLevel = Params.Stationary.Level;
		m_CurPartList = Params.Stationary.BuildingPartsClone;

		// The selection filter and the empty-click handler are registered here and removed in
		// OnDeactivate, so they live only while the shop is open.
		CSelectionManager.Instance.AddSelectionFilter(m_SelectionFilter);
		CSelectionManager.Instance.onEmptyClick += OnEmptyClick;

		m_ImgMove = FindTransform("Img_Move", true).gameObject;
		m_ImgMove.SetActive(false);

		InitOverhead();
		InitCategoryToggles();
		InitGuiObjects();


		OnCatChanged();

		ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);

	}

	protected override void OnDeactivate()
	{
		CSelectionManager.Instance.RemoveSelectionFilter(m_SelectionFilter);
		CSelectionManager.Instance.onEmptyClick -= OnEmptyClick;

		CQuickLinkHandler.Instance.ClearTarget();

		// Tears down what activation built: the created product entries, the snapper's item count
		// and the cloned images of every changed-part slot, so a later activation starts from
		// empty collections.
		foreach (var item in m_OverheadProductList)
		{
			if (item.OverheadObject != null)
			{
				GameObject.DestroyImmediate(item.OverheadObject);
			}
		}
		m_OverheadProductList.Clear();
		m_OverheadItemDragSnap.itemCount = 0;

		for (int i = 0; i < m_imgChangedList.Length; i++)
		{
			if (m_imgChangedList[i] != null)
			{
				m_imgChangedList[i].Destroy();
			}
		}
		m_imgChangedList = new ChangeListEntry[0];

		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);

		m_DragDesc = null;

		base.OnDeactivate();
	}

	/// <summary>
	/// Closes the shop only when it is fully open, no part is being dragged and the click hit no
	/// entity.
	/// </summary>
	private void OnEmptyClick(CEntity _entity)
	{
		if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
		{
			if(m_DragDesc == null && _entity == null)
			{
				ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
			}
		}
	}

	/// <summary>
	/// Called by the progress bar at each tween step with the current XP value, so the level text
	/// and product locks follow the animated bar instead of jumping to the target.
	/// </summary>
	private void OnAnimStepFinished(double _fCurValue, CUGuiProgressBarRangesTweened.eNotify _notify)
	{
		// can be called after closing logic
		if (Params == null)
		{
			return;
		}

		// statics
		int iRealLevel = CStaticDataManager.Instance.GetBuildingLevelTable().GetLevelByXP((int)Math.Floor(_fCurValue));
		int iLevel = iRealLevel;
		// A pinned MinLevel keeps the displayed level from dropping below it; for example MinLevel
		// 4 with real level 2 shows 4.
		if(Params.Stationary.MinLevel >= 1 && Params.Stationary.MinLevel > iRealLevel)
		{
			iLevel = Params.Stationary.MinLevel;
		}

		m_OverheadTxtLevel.text = iLevel.ToString();

		// update product overhead
		UpdateProductOverhead(iLevel, false);

		// The fixed-level badge appears whenever the XP alone would not reach the pinned MinLevel,
		// showing the level the building is held at.
		if (iRealLevel <= Params.Stationary.MinLevel && Params.Stationary.MinLevel >= 1)
		{
			m_LevelFixed.SetActive(true);
			m_TxtLevelFixed.text = Params.Stationary.MinLevel.ToString();
		}
		else
		{
			m_LevelFixed.SetActive(false);
		}

		// effects & sounds
		switch (_notify)
		{
		case CUGuiProgressBarRangesTweened.eNotify.NOTHING:
			break;
		// The looping upgrade sound started by rising XP is stopped once the tween finishes.
		case CUGuiProgressBarRangesTweened.eNotify.FINISHED:
			CAudioManager.Instance.Stop("sfx_upgrade_start");
			break;

		case CUGuiProgressBarRangesTweened.eNotify.LEVEL_UP:
			if (m_LevelUpAnim)
			{
				m_LevelUpAnim.Play();
			}
			CAudioManager.Instance.Play("sfx_upgrade_start");
			CAudioManager.Instance.Play("sfx_upgrade_level");
			break;

		case CUGuiProgressBarRangesTweened.eNotify.LEVEL_DOWN:
			if (m_LevelUpAnim)
			{
				m_LevelUpAnim.Play();
			}
			CAudioManager.Instance.Play("sfx_upgrade_level_down");
			break;
		}
	}

	/// <summary>
	/// After closing, a level-up dialog opens only when the level recorded at close is higher than
	/// on opening; it gets the opening level as its previous level.
	/// </summary>
	public void OnCloseDone()
	{
		if (m_CloseingLevel > m_InitialLevel)
		{
			CBuildingLevelUpDialogParams bldUpDialog = new CBuildingLevelUpDialogParams();
			bldUpDialog.m_Identifier = "BldLevelUp";
			bldUpDialog.station = Params.Stationary;
			bldUpDialog.preLevel = m_InitialLevel;
			CLogicManager.Instance.AddLogic<CBuildingLevelUpDialog>(bldUpDialog);
		}
	}

	/// <summary>
	/// Switches on only the toggle at index 1 of the group's children, then refreshes each toggle's
	/// NEW badge.
	/// </summary>
	private void InitCategoryToggles()
	{
		m_CatToggleGrp = this.FindElement<ToggleGroup>("Categories", true);
		if (m_CatToggleGrp != null)
		{
			Toggle[] toggles = m_CatToggleGrp.gameObject.GetComponentsInChildren<Toggle>();
			for (int i = 0; i < toggles.Length; i++)
			{
				if (toggles[i] != null)
				{
					toggles[i].isOn = (i == 1);
				}
			}

			foreach (var toggle in toggles)
			{
				UpdateNewItemsFlagOnCategoryToggle(toggle);
			}
		}
	}

	/// <summary>
	/// Builds the level overhead: the progress bar with XP ranges from the building level table
	/// and, for factories, a horizontal strip with one entry per product that has a type and icon
	/// info.
	/// </summary>
	private void InitOverhead()
	{
		string sAddUpgrade = "RootAdditionalUpgradeShop";

		m_OverheadLevel = FindTransformInLogicsParent(sAddUpgrade, "OverheadLvL", true).gameObject;
		
		m_OverheadTxtLevel = CUnityUtils.FindScript<Text>(m_OverheadLevel, "txt_LEVEL", true);
		m_OverheadValueLevel = CUnityUtils.FindScript<Text>(m_OverheadLevel, "TimeRemain", true);
		m_OverheadProgress = SetupBar(CUnityUtils.FindTransform(m_OverheadLevel.transform, "BG").GetComponent<RectTransform>(), null, m_OverheadValueLevel);

		m_OverheadProgress.SetRanges(CStaticDataManager.Instance.GetBuildingLevelTable().GetValuesAsArray());

		// With a pinned MinLevel the bar's lower bound is set to the XP that level requires, so
		// the bar cannot animate below the pinned level.
		if (Params.Stationary.MinLevel >= 1)
		{	
			int iFixedXpValue = CStaticDataManager.Instance.GetBuildingLevelTable().GetXPRequiredForLevel(Params.Stationary.MinLevel);
			m_OverheadProgress.SetFixedRangeMinValue(iFixedXpValue);
		}

		m_OverheadProgress.OnAnimStepFinished += OnAnimStepFinished;
		GameObject objAnim = CUnityUtils.FindScript<Image>(m_OverheadLevel, "LvlAnimated", true).gameObject;
		m_LevelUpAnim = objAnim.GetComponent<Animation>();

		m_OverheadProductQLTgt = CUnityUtils.FindScript<Button>(m_OverheadLevel, "QuicklingTarget");
		m_OverheadProductQLTgt.interactable = false;

		m_OverheadProductRoot = CUnityUtils.FindTransform(m_OverheadLevel.transform, "ClippingMask").gameObject;
		m_OverheadItemScrollRect = CUnityUtils.FindScript<ScrollRect>(m_OverheadLevel, "Selector");
		m_OverheadItemDragSnap = m_OverheadItemScrollRect.gameObject.GetComponent<CCMonoBehaviour.CDragSnapper>();
		m_OverheadItemTemplate = CUnityUtils.FindTransform(m_OverheadLevel.transform, "ScrollEntry").gameObject;
		m_OverheadItemTemplate.SetActive(false);
		// Starts at 1 and is overwritten with the created entry count as products are processed.
		m_OverheadItemDragSnap.itemCount = 1;

		// Buildings that are not factories, or factories without products, hide the product strip
		// and stop here.
		CEntityBuildingFactory stationaryProducerBase = Params.Stationary as CEntityBuildingFactory;
		if (stationaryProducerBase == null)
		{
			m_OverheadProductRoot.SetActive(false);
			return;
		}

		int numProduct = stationaryProducerBase.GetNumProducts();
		if(numProduct <= 0)
		{
			m_OverheadProductRoot.SetActive(false);
			return;
		}

		// The content width is template width times the product count; for example a 120-wide
		// template and 3 products gives 360.
		float widthRect = m_OverheadItemTemplate.GetComponent<RectTransform>().sizeDelta.x;
		float xLength = widthRect * numProduct;
		var rtContent = CUnityUtils.FindTransform(m_OverheadProductRoot.transform, "Content").gameObject.GetComponent<RectTransform>();
		rtContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, xLength);

		// has prod to display

		Vector3 vStartPos = m_OverheadItemTemplate.transform.localPosition;
		vStartPos = new Vector3(vStartPos.x, m_OverheadItemTemplate.transform.localPosition.y, m_OverheadItemTemplate.transform.localPosition.z);
		

		int iZ = 0;
		for (int i = 0; i < numProduct; ++i)
		{
			CTexNameLocaInfo TexAndLoca = stationaryProducerBase.GetProductInfo(i);
			CRTypes.EResourceType resource = stationaryProducerBase.GetProductTypeFromInternalId(i);
			SEntityWishes w = stationaryProducerBase.DescriptionContainer.Description.WishDefinition;
			SEntityWishes.SProductWishData ws = w.m_ProductWishes[i];

			// Products without a type or icon info get no entry, and iZ only advances for created
			// entries, so the created ones are laid out side by side without gaps.
			if (resource != CRTypes.EResourceType.NONE && TexAndLoca != null)
			{
				// process
				OverheadProduct ov = new OverheadProduct();
				ov.productType = resource;
				ov.iRequiredLvl = ws.m_Level;
				ov.iRequiredBldLvl = ws.m_BuildingLevel;

				// create overhead object
				GameObject objOverhead = GameObject.Instantiate(m_OverheadItemTemplate);
				objOverhead.name = "ScrollEntryProd_" + resource.ToString();
				objOverhead.transform.SetParent(m_OverheadItemTemplate.transform.parent);
				objOverhead.transform.localScale = m_OverheadItemTemplate.transform.localScale;
				objOverhead.transform.localRotation = m_OverheadItemTemplate.transform.localRotation;
				objOverhead.transform.localPosition = vStartPos + new Vector3((float)iZ * widthRect, 0, 0);

				objOverhead.SetActive(true);

				Image img_product = CUnityUtils.FindScript<Image>(objOverhead, "img_product");
				img_product.sprite = CWishSpriteInfo.Instance.GetSpriteByName(TexAndLoca.iconName);


				// create overhead get icons
				GameObject imgLockLvl = CUnityUtils.FindScript<Image>(objOverhead, "Locked_Lvl").gameObject;
				Text textLockLvl = CUnityUtils.FindScript<Text>(imgLockLvl, "Txt");
				textLockLvl.text = ov.iRequiredLvl.ToString();
				GameObject imgLockBldLvl = CUnityUtils.FindScript<Image>(objOverhead, "Locked_BldLvl").gameObject;
				Text textLockBldLvl = CUnityUtils.FindScript<Text>(imgLockBldLvl, "Txt");
				textLockBldLvl.text = ov.iRequiredBldLvl.ToString();
				GameObject imgUnlocked = CUnityUtils.FindScript<Image>(objOverhead, "Unlocked").gameObject;

				iZ++;

				ov.OverheadObject = objOverhead;
				ov.imgLockLvl = imgLockLvl;
				ov.imgLockBldLvl = imgLockBldLvl;
				ov.imgUnlocked = imgUnlocked;

				m_OverheadProductList.Add(ov);
				m_OverheadProductRoot.SetActive(true);
			}

			m_OverheadItemDragSnap.itemCount = m_OverheadProductList.Count;
		}

		// Sets the initial lock badges and scroll position at once instead of snapping with
		// animation.
		UpdateProductOverhead(GetDisplayLevel(), true);
	}

	/// <summary>
	/// Finds the fixed-level badge and cost list, starts the cost table with a single VC row of 0,
	/// and creates the five changed-part slots from the elements named img_Modul_01 to
	/// img_Modul_05.
	/// </summary>
	private void InitGuiObjects()
	{
		m_LevelFixed = FindTransform("LvlFixed", true).gameObject;
		m_TxtLevelFixed = this.FindElement<Text>("txt_FIXEDLEVEL", true);

		m_ShopOverallCostList = this.FindElement<CCMonoBehaviour.CGuiResourceList>("OverallPartCostList", true);
		if(m_ShopOverallCostList != null)
		{
			m_ShopOverallCostTable = new CResourceTable();
			CResourceTable.CTableRow resourceRow = new CResourceTable.CTableRow(CRTypes.EResourceType.VC, 0);
			m_ShopOverallCostTable.AddRow(resourceRow);
			
			for (int i = 0; i < m_ShopOverallCostTable.GetNumRows(); i++)
			{
				m_ShopOverallCostList.AddResourceIcon(m_ShopOverallCostTable.GetRow(i));
			}
		}

		RectTransform rtLayerClone = FindTransform("ListImagesToClone", true);
		// The template container is hidden, so only the clones created by each slot are shown.
		rtLayerClone.gameObject.SetActive(false);

		m_imgToCloneBase = CUnityUtils.FindScript<Image>(rtLayerClone.gameObject, "img_base");
		m_imgToCloneColor = CUnityUtils.FindScript<Image>(rtLayerClone.gameObject, "img_color");

		m_imgChangedList = new ChangeListEntry[5];
		int iNumImgLayer = m_imgChangedList.Length;
		for (int i = 0; i < iNumImgLayer; i++)
		{
			m_imgChangedList[i] = new ChangeListEntry(this.FindElement<Image>("img_Modul_0" + (i+1).ToString(), true).gameObject, m_imgToCloneBase, m_imgToCloneColor);
			m_imgChangedList[i].SetActive(false);
		}
	}

	/// <summary>
	/// Accepts category ids 1 to 5 only; any other id leaves the current list unchanged.
	/// </summary>
	private void InitCategory(int catId)
	{
		if (catId < 1 || catId >= 6)
		{
			return;
		}
		m_iCurCat = catId;

		ParentLogic.ListComponent.ClearList();
		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_BUILDINGPART_SHOP);

		// Get Items from stringId and clear new item flag
		string catStringId = GetCategoryStringId(catId);
		
		// Part ids encode category and building: the range is category times 10000000 plus
		// building description id times 10000, plus up to 9999. For example category 3 and
		// description id 12 give 30120000 to 30129999.
		int iCatStart = catId * 10000000;
		int iCatMin = iCatStart + (Params.Stationary.DescriptionContainer.Description.GetId() * 10000);
		int iCatMax = iCatMin + 9999;

		List<IShopItemDescription> catItems = CSingleton<CShopDataCache>.GetInstance().GetAllEntitiesInCategoryOrNull(catStringId, iCatMin, iCatMax);
		if (catItems == null)
		{
			catItems = new List<IShopItemDescription>();
		}

		int numListItems = catItems.Count + 1;

		var newUnlocks = CSingleton<CShopDataCache>.GetInstance().GetNewUnlocksOfCategory(catStringId);

		// Sorted by ShopCatSortBuildingPart, so parts the player can use come before locked ones.
		catItems.Sort(ShopCatSortBuildingPart);

		CCombinedBuildingListEntry selectedEntry = null;

		foreach (CDescription item in catItems)
		{
			if (item.m_ShopCategory == catStringId)
			{
				CEntityDescriptionBuildingPart bpDesc = item as CEntityDescriptionBuildingPart;
				CEntityDescriptionBuildingPart entityDescription = CDescriptionRegistry.Instance.GetBuildingPartDescription(item.m_Id);

				CCombinedBuildingListEntryParam buildingParams = new CCombinedBuildingListEntryParam();
				buildingParams.InitPartEntry(bpDesc, ParentLogic.Params.Stationary.VisualStationary);

				CLogicComponent logicComponent = ParentLogic.ListComponent.AddListElement<CCombinedBuildingListEntry>(buildingParams);
				CCombinedBuildingListEntry buildingEntry = logicComponent as CCombinedBuildingListEntry;

				// Entries already fitted in the preview are marked selected; the last such entry
				// is the one scrolled into view after layout.
				if (ArrayListContaines(ref this.m_CurPartList, entityDescription.m_Id))
				{
					buildingEntry.SetSelected(true);
					selectedEntry = buildingEntry;
				}
			}
		}
		ParentLogic.ListComponent.LayoutList();
		ParentLogic.ListComponent.ScrollTo(selectedEntry);
		UpdateInventoryToUI();

	}

	/// <summary>
	/// Each frame: keeps the camera on the building while the shop is not closing, reapplies the
	/// product strip clipping, moves or drops the dragged part, and advances the progress bar
	/// tween.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();

		if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING)
		{
		}
		else
		{
			// The camera is only re-centered while its zoom is not yet adjusted.
			if (Params != null
				&& Params.Stationary != null
				&& Params.Stationary.Visual != null
				&& !((CCamera2D)CCamera2DSmooth.Instance).IsOrthoSizeAdjusted())
			{
				((CCamera2D)CCamera2DSmooth.Instance).MovePositionTo(Params.Stationary.Visual.GetClaimPosition2D() + CalcWatchPosOffset(), 1000000.0f);
			}
		}

		if (m_OverheadProductRoot != null)
		{
			if (m_OverheadProductRoot.activeInHierarchy)
			{
				CUGuiClippingMask scissor = m_OverheadProductRoot.GetComponent<CUGuiClippingMask>();
				if (scissor != null)
				{
					scissor.NeedsApply = true;
				}
			}
		}

		// Releasing the input while dragging counts as a drop at the current pointer position, not
		// as a list click.
		if (m_DragDesc != null)
		{
			if (!CInputManager.Instance.InputClick)
			{
				HandleItemDrop(false);
			}
			else
			{
				m_ImgMove.transform.position = Input.mousePosition;
			}
		}

		m_OverheadProgress.Update();
	}

	/// <summary>
	/// Toggle names must look like btnCAT_3; the number after the first underscore is the category,
	/// and the NEW badge shows when that category has new unlocked parts for this building.
	/// </summary>
	private void UpdateNewItemsFlagOnCategoryToggle(Toggle _toggle)
	{
		if (_toggle.name.StartsWith("btnCAT_"))
		{
			// get category new item flag
			int buildingCatId = Convert.ToInt32(_toggle.name.Split('_')[1]);
			string catStringId = CCombinedGuiBuildingUpgradeShopComponent.GetCategoryStringId(buildingCatId);

			var newUnlocks = CSingleton<CShopDataCache>.GetInstance().GetNewUnlockedBuildingPartsOfCategory(catStringId, Params.Stationary.EntityId);
			bool isNew = newUnlocks.Count > 0;

			// update toggle new badge
			RectTransform catIcon = CUnityUtils.FindScript<RectTransform>(_toggle.gameObject, "Icon_NEW");
			catIcon.gameObject.SetActive(isNew);
		}
	}

	/// <summary>
	/// Sets each product's badge for the given building level and scrolls the strip to a locked
	/// product; with no locked product the scroll position is left as it is.
	/// </summary>
	private void UpdateProductOverhead(int iLevel, bool bImmediately)
	{
		if (m_OverheadProductList == null)
		{
			return;
		}

		if (m_OverheadProductList.Count < 0)
		{
			return;
		}

		OverheadProduct overheadFocus = null;
		int iActiveCounter = 0;

		foreach (var item in m_OverheadProductList)
		{
			if (item == null)
			{
				continue;
			}
			++iActiveCounter;
			// A player-level lock takes priority over a building-level lock, so an entry shows
			// exactly one of the three badges.
			if (item.iRequiredLvl > CPlayerManager.Instance.Level)
			{
				item.imgLockLvl.SetActive(true);
				item.imgLockBldLvl.SetActive(false);
				item.imgUnlocked.SetActive(false);
				// The focus starts at the first locked entry and moves to a later locked entry
				// with a lower requirement, so the strip points at the nearest thing still to
				// unlock.
				if (overheadFocus == null)
				{
					overheadFocus = item;
				}
				else if (item.iRequiredLvl < overheadFocus.iRequiredLvl)
				{
					overheadFocus = item;
				}
			}
			else
			{

				int itmReqBldLvl = item.iRequiredBldLvl;
				int m_BuildingLevel = iLevel;
				if (itmReqBldLvl > m_BuildingLevel)
				{
					item.imgLockLvl.SetActive(false);
					item.imgLockBldLvl.SetActive(true);
					item.imgUnlocked.SetActive(false);
					if (overheadFocus == null)
					{
						overheadFocus = item;
					}
					else if (item.iRequiredBldLvl < overheadFocus.iRequiredBldLvl)
					{
						overheadFocus = item;
					}
				}
				else    // is ok
				{
					item.imgLockLvl.SetActive(false);
					item.imgLockBldLvl.SetActive(false);
					item.imgUnlocked.SetActive(true);
				}
			}

		}

		if (overheadFocus != null)
		{
			if (m_OverheadItemScrollRect != null)
			{
				int iFocusId = m_OverheadProductList.Count;
				for (int i = 0; i < m_OverheadProductList.Count; i++)
				{
					if (m_OverheadProductList[i] == overheadFocus)
					{
						iFocusId = i;
					}
				}

				if (m_OverheadProductList.Count > 1)
				{
						// set overhead scroll position
						float oldPos = m_OverheadItemScrollRect.horizontalNormalizedPosition;
						// The focus index maps onto 0 to 1 across the entries; for example index 2
						// of 5 entries gives 2 / 4 = 0.5.
						float newPos = (float)iFocusId / (float)(m_OverheadProductList.Count - 1);

						if (bImmediately)
						{
							m_OverheadItemScrollRect.horizontalNormalizedPosition = newPos;
						}
						else
						{
							// During the animated level steps the snapper slides to the position
							// instead of jumping.
							m_OverheadItemDragSnap.DoSnapTo(newPos);
						}
						
				}
				else
				{
						m_OverheadItemScrollRect.horizontalNormalizedPosition = 1.0f;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the cost icons from m_ShopOverallCostTable; it does nothing until InitGuiObjects
	/// has found the cost list and made a table.
	/// </summary>
	private void UpdateOverAllCostToUI()
	{
		if(m_ShopOverallCostList != null 
		&& m_ShopOverallCostTable != null)
		{
			m_ShopOverallCostList.ClearResourceList();
			for (int i = 0; i < m_ShopOverallCostTable.GetNumRows(); i++)
			{
				m_ShopOverallCostList.AddResourceIcon(m_ShopOverallCostTable.GetRow(i));
			}
		}
	}

	/// <summary>
	/// For each list entry, sets its selected state and the number of that part still free to place
	/// in the preview, starting from the global inventory count.
	/// </summary>
	private void UpdateInventoryToUI()
	{
		ParentLogic.ListComponent.ForeachListElement<CCombinedBuildingListEntry>(delegate(CCombinedBuildingListEntry _elem)
		{
			if(_elem != null)
			{
				int partId = _elem.DescriptionId;

				_elem.SetSelected(ArrayListContaines(ref m_CurPartList, partId));

				int invCount = this.FetchGlobalInventory(partId);

				bool bInitialThisPart = ArrayListContaines(ref m_InitialPartList, partId);
				bool bCurThisPart = ArrayListContaines(ref m_CurPartList, partId);

				// A part fitted on opening but removed in the preview counts as going back to
				// stock, so the limit rises by one; for example 2 in inventory becomes 3.
				if (!bCurThisPart)
				{
					if (bInitialThisPart)
					{
						invCount += 1;
					}
				}

				// A part placed in the preview that was not fitted on opening takes one from
				// stock, for example 2 becomes 1; with 0 in stock the limit stays 0 and the part
				// is charged through the cost table.
				if(invCount > 0)
				{
					if (bCurThisPart
					&& !bInitialThisPart)
					{
						invCount -= 1;
					}
				}

				_elem.SetLimit(invCount);
			}
		});
	}

	/// <summary>
	/// Feeds the preview XP to the progress bar, plays or stops the rising-XP sound, and points the
	/// quick link at the product strip while the display level is below the level the caller asked
	/// for.
	/// </summary>
	private void UpdateLevelAndPrestigeToUI()
	{
		if (m_iLastXP == -1)
		{
			// On the first call the last XP is set to the current value, so no rising sound plays
			// when the shop opens.
			m_iLastXP = Params.Stationary.GetBuildingPrestige(m_CurPartList);
		}
		int iXP = Params.Stationary.GetBuildingPrestige(m_CurPartList);
		int iRealLevel = CStaticDataManager.Instance.GetBuildingLevelTable().GetLevelByXP(iXP);

		
		int iLevel = GetDisplayLevel();

		// update overhead progress
		CIsoPositionSyncer syncer = m_OverheadLevel.GetComponent<CIsoPositionSyncer>();
		syncer.SyncToVisual = Params.Stationary.Visual;

		m_OverheadProgress.AdjustValue(iXP, false);

		if (iXP != m_iLastXP && iXP > m_iLastXP)
		{
			CAudioManager.Instance.Play("sfx_upgrade_start");
		}
		else
		{
			CAudioManager.Instance.Stop("sfx_upgrade_start");
		}
		m_iLastXP = iXP;

		if (Params.RequiredQLLvl > iLevel)
		{
			CQuickLinkHandler.Instance.InitTarget(m_OverheadProductQLTgt);
		}
		else
		{
			// Once the required level is reached, the request is dropped and the quick link target
			// cleared.
			Params.ClearRequiredQLvl();
			CQuickLinkHandler.Instance.ClearTarget();
		}
	}

	/// <summary>
	/// Commits the preview to the building: optionally checks whether the new parts would drop the
	/// level, settles the part inventory, saves the parts and resets the baseline. It returns false
	/// only when the downgrade popup was opened instead.
	/// </summary>
	private bool ApplyPartChanges(bool _bTestMinLevel)
	{
		if (_bTestMinLevel == true)
		{
			// The preview parts are set briefly to read the core and minimum level they would
			// give, then the opening parts are put back; the part visibility is set to the preview
			// again afterwards so the building keeps showing what the player chose.
			Params.Stationary.SetBuildingParts(m_CurPartList, false);

			int nxtCoreLvl = Params.Stationary.CoreLevel;
			int nxtMinLvl = Params.Stationary.MinLevel;

			Params.Stationary.SetBuildingParts(m_InitialPartList, false);

			// restore visual
			if (Params.Stationary != null && Params.Stationary.Visual != null)
			{
				CVisualStationaryPartHelper visHelper = Params.Stationary.Visual.GetComponent<CVisualStationaryPartHelper>();
				if (visHelper)
				{
					visHelper.UpdateVisibility(m_CurPartList);
				}
			}

			// A downgrade is reported only when both the new core level and the new minimum level
			// are below the opening level; the popup gets the higher of the two as the level the
			// building would end at.
			if (nxtCoreLvl < m_InitialLevel
			&& nxtMinLvl < m_InitialLevel)
			{
				int maxLevelAllowed = Math.Max(nxtCoreLvl, nxtMinLvl);
				OpenDowngradeRequestPopup(maxLevelAllowed);
				return false;
			}

		}

		// Collects every non-negative id that is in exactly one of the two lists, once each,
		// despite the list's name.
		List<int> noNeedToProceedItems = new List<int>();
		foreach (var itmLst in m_CurPartList)
		{
			if(itmLst < 0)
			{
				continue;
			}
			if (noNeedToProceedItems.Contains(itmLst))
			{
				continue;
			}
			if (ArrayListContaines(ref m_InitialPartList, itmLst))
			{
				continue;
			}
			noNeedToProceedItems.Add(itmLst);
		}
		foreach (var itmLst in m_InitialPartList)
		{
			if (itmLst < 0)
			{
				continue;
			}
			if (noNeedToProceedItems.Contains(itmLst))
			{
				continue;
			}
			if (ArrayListContaines(ref m_CurPartList, itmLst))
			{
				continue;
			}
			noNeedToProceedItems.Add(itmLst);
		}

		foreach (var itm in noNeedToProceedItems)
		{
			bool bItmIsContained = ArrayListContaines(ref m_CurPartList, itm);
			bool bItmIsInitiallyContained = ArrayListContaines(ref m_InitialPartList, itm);

			// A newly fitted part uses one from the inventory if one is there; otherwise nothing
			// is removed, since such parts are charged through the buy chain.
			if (bItmIsContained
			&& !bItmIsInitiallyContained)
			{
				if(CInventoryManager.Instance.Inventory.HasItem(itm))
				{
					CInventoryManager.Instance.Inventory.RemoveItem(itm, 1, new CResourceKPI(EKPIReason.REASON_UPGRADE, Params.Stationary.uid, Params.Stationary.EntityId));
				}
			}
			// A removed part goes back into the inventory.
			if (bItmIsInitiallyContained
			&& !bItmIsContained)
			{
				CInventoryManager.Instance.Inventory.AddItem(itm, 1, new CResourceKPI(EKPIReason.REASON_UPGRADE, Params.Stationary.uid, Params.Stationary.EntityId));
			}
		}

		Params.Stationary.SetBuildingParts(m_CurPartList, true);
		Params.Stationary.dirty = true;

		// update initial list
		m_InitialPartList = Params.Stationary.BuildingPartsClone;

		m_DragDesc = null;

		m_ShopOverallCostTable = new CResourceTable();
		CResourceTable.CTableRow VcRow = new CResourceTable.CTableRow(CRTypes.EResourceType.VC, 0);
		m_ShopOverallCostTable.AddRow(VcRow);
		
		UpdateOverAllCostToUI();
		UpdateInventoryToUI();
		UpdateLevelAndPrestigeToUI();
		return true;
	}

	/// <summary>
	/// Recomputes the preview after any drop: the total RC and VC cost of the new parts still to be
	/// bought, the building's part visibility, the inventory limits, the level bar and the
	/// changed-part strip.
	/// </summary>
	private void UpdateDropOverallCostAndInventory()
	{
		m_bHasNewPartToBuy = false;
		m_ShopOverallCostTable = null;

		CResourceTable.CTableRow vcRow = null;
		int iNeededVc = 0;
		int iNeededRc = 0;

		foreach (var itm in m_CurPartList)
		{
			CEntityDescriptionBuildingPart bpDesc = CDescriptionRegistry.Instance.GetBuildingPartDescriptionOrNull(itm);
			if (bpDesc == null)
			{
				continue;
			}

			// A part is charged only when it is neither in the inventory nor fitted on opening.
			if (FetchGlobalInventory(bpDesc.m_Id) > 0)
			{
				continue;
			}

			if(ArrayListContaines(ref m_InitialPartList, bpDesc.m_Id))
			{
				continue;
			}

			for (int i = 0; i < bpDesc.GetResourceCosts().GetNumRows(); i++)
			{
				vcRow = bpDesc.GetResourceCosts().GetRow(i);
				if (vcRow.resource.type == CRTypes.EResourceType.RC)
				{
					iNeededRc += vcRow.amount;
				}
				else if (vcRow.resource.type == CRTypes.EResourceType.VC)
				{
					iNeededVc += vcRow.amount;
				}
			}
		}

		// The RC row appears only when some RC is needed, while the VC row is always present; for
		// example new parts costing VC 100 and RC 5 give the rows RC 5 and VC 100.
		m_ShopOverallCostTable = new CResourceTable();
		vcRow = null;
		if (iNeededRc != 0)
		{
			vcRow = new CResourceTable.CTableRow(CRTypes.EResourceType.RC, iNeededRc);
			m_ShopOverallCostTable.AddRow(vcRow);
		}
		vcRow = new CResourceTable.CTableRow(CRTypes.EResourceType.VC, iNeededVc);
		m_ShopOverallCostTable.AddRow(vcRow);

		if (iNeededRc + iNeededVc > 0)
		{
			m_bHasNewPartToBuy = true;
		}

		if (Params.Stationary != null && Params.Stationary.Visual != null)
		{
			CVisualStationaryPartHelper visHelper = Params.Stationary.Visual.GetComponent<CVisualStationaryPartHelper>();
			if (visHelper)
			{
				visHelper.UpdateVisibility(m_CurPartList);
			}
		}


		UpdateOverAllCostToUI();
		UpdateInventoryToUI();
		UpdateLevelAndPrestigeToUI();
		UpdateImageChangedList();
	}

	/// <summary>
	/// Keeps the five changed-part slots in step with the preview in three passes: clear slots
	/// whose part left the preview, shift filled slots down into earlier empty ones, then add each
	/// new part not shown yet into the first empty slot.
	/// </summary>
	private void UpdateImageChangedList()
	{
		//Clear

		for (int i = 0; i < m_imgChangedList.Length; i++)
		{
			bool bContained = false;
			foreach (var itm in m_CurPartList)
			{
				if (itm == m_imgChangedList[i].ItemId)
				{
					bContained = true;
				}
			}
			if (!bContained)
			{
				m_imgChangedList[i].ClearItem();
			}
		}

		// slide up
		for (int i = 1; i < m_imgChangedList.Length; i++)
		{
			if (m_imgChangedList[i].IsEmpty == false)
			{
				bool bAdded = false;
				// Only the first empty slot before index i is filled, so the order of the
				// remaining entries is kept; for example slots [empty, A, empty, B] become [A, B,
				// empty, empty].
				for (int a = 0; a < i && bAdded == false; a++)
				{
					if (m_imgChangedList[a].IsEmpty == true)
					{
						m_imgChangedList[a].SetItem(m_imgChangedList[i]);
						m_imgChangedList[i].ClearItem();
						bAdded = true;
					}
				}
			}
		}


		foreach (var itm in m_CurPartList)
		{
			CEntityDescriptionBuildingPart bpDesc = CDescriptionRegistry.Instance.GetBuildingPartDescriptionOrNull(itm);
			if (bpDesc == null)
			{
				continue;
			}

			if (ArrayListContaines(ref m_InitialPartList, itm))
			{
				continue;
			}

			// is 100% new
			bool bAdd = true;
			// A part that already has a slot is not added again; when all five slots are filled,
			// further new parts are not shown in the strip.
			for (int i = 0; i < m_imgChangedList.Length && bAdd == true; i++)
			{
				if (m_imgChangedList[i].ItemId == itm)
				{
					bAdd = false;
				}
			}

			if (bAdd == true)
			{
				bool bInserted = false;
				// insert
				for (int i = 0; i < m_imgChangedList.Length && bInserted == false; i++)
				{
					if (m_imgChangedList[i].IsEmpty)
					{
						m_imgChangedList[i].SetItem(ref bpDesc, Params.Stationary);
						bInserted = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// For a list entry, a release more than 10 pixels from where the pointer went down counts as
	/// the end of a drag, not a click, and is ignored here.
	/// </summary>
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);

		if (_EventIdentifier.StartsWith(CCombinedBuildingListEntry.GetPrefix(true)))
		{
			if ((Input.mousePosition - m_vPointerDownPos).magnitude > 10.0f)
			{
				return;
			}
		}

		HandleButtonInput(_Button, _EventIdentifier);
	}
	
	public override void OnUGuiEvent(EventTriggerType _EventType, Selectable _Button)
	{
		base.OnUGuiEvent(_EventType, _Button);

		switch (_EventType)
		{
		// The pointer-down position is stored only while the shop is open, so the release check
		// compares with the last press made in that state.
		case EventTriggerType.PointerDown:
			if (_Button.name.StartsWith(CCombinedBuildingListEntry.GetPrefix(true)))
			{
				if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
				{
					m_vPointerDownPos = Input.mousePosition;
				}
			}
			break;
		}
	}
	public override void OnUGuiButtonEvent(EventTriggerType _EventType, Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonEvent(_EventType, _Button, _EventIdentifier);
		switch (_EventType)
		{
		// Starting a drag on a list entry takes the part id from the second underscore-separated
		// field of the identifier; a part above the player's level shows the cannot-construct
		// dialog and cancels the drag.
		case EventTriggerType.BeginDrag:
			if (_EventIdentifier.StartsWith(CCombinedBuildingListEntry.GetPrefix(true)))
			{
				if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
				{
					CAudioManager.Instance.Play("sfx_building_drag_move_pick");
					int buildingId = Convert.ToInt32(_EventIdentifier.Split('_')[1]);
					m_DragDesc = CDescriptionRegistry.Instance.GetBuildingPartDescriptionOrNull(buildingId);

					if (m_DragDesc != null)
					{
						if (m_DragDesc.GetRequiredLevel() > CPlayerManager.Instance.Level)
						{
							CDialogHelper.ShowCannotConstructDialog(new CanConstructResultInfo(CanConstructResult.LevelTooLow));
							m_DragDesc = null;
						}
						else
						{
							m_ImgMove.SetActive(true);
							m_ImgMove.transform.position = Input.mousePosition;
							CQuestTriggers.Instance.Trigger("UpgradeShop", "BeginDrag");
						}
					}
				}
			}
			break;
		}
	}

		/// <summary>
		/// Handles category toggles, the buy button and clicks on list entries.
		/// </summary>
		private void HandleButtonInput(Selectable _Button, string _EventIdentifier)
	{
		if (_Button as Toggle != null && _EventIdentifier.StartsWith("btnCAT"))
		{
			OnCatChanged();
		}

		if (_EventIdentifier == "btn_BuyParts"
			&& ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
		{
				// When new parts must be bought, the buy chain is entered directly with an
				// accepted result instead of a confirmation dialog.
				if (m_bHasNewPartToBuy)
				{
					OnTryPartBuy(new CDialogResult(null, true));
				}
				else
				{
					// Without purchases, changed parts are applied after the level check and the
					// shop closes; if the check opens the downgrade popup, the shop stays open.
					// Without changes, the shop just closes.
					if (CheckPartListDifferse())
					{
						if (ApplyPartChanges(true))
						{
							CAudioManager.Instance.Play("sfx_upgrade_finish");
							CGameLogic.currentInstance.PlayDropParticleOnEntity(Params.Stationary);
							ProcessClose();
						}
					}
					else
					{

						ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
					}
				}
		}
		else if (_EventIdentifier.StartsWith(CCombinedBuildingListEntry.GetPrefix(true))
			&& ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
		{
				// Clicking an entry places its part on the building directly, like a drop on the
				// building, as long as the player's level allows it.
				int buildingPartId = Convert.ToInt32(_Button.name.Split('_')[1]);
				m_DragDesc = CDescriptionRegistry.Instance.GetBuildingPartDescriptionOrNull(buildingPartId);

				if (m_DragDesc != null)
				{
					if (m_DragDesc.GetRequiredLevel() > CPlayerManager.Instance.Level)
					{
						CDialogHelper.ShowCannotConstructDialog(new CanConstructResultInfo(CanConstructResult.LevelTooLow));
					}
					else
					{
						HandleItemDrop(true);
					}

					m_DragDesc = null;
				}
		}
	}

	/// <summary>
	/// Places m_DragDesc into the preview. A list click always targets the building; a drag targets
	/// the entity under the pointer and succeeds only on this building.
	/// </summary>
	private void HandleItemDrop(bool _bOnListClick)
	{
		bool bOnValidTarget = false;

		int maxLevel = GetDisplayLevel();

		CEntity on = Params.Stationary;
		if (!_bOnListClick)
		{
			on = CSelectionManager.Instance.GetEntityOnCurPosition();
		}
		if (on != null && on.Equals (Params.Stationary))
		{
			for (int i = 0; i < m_InitialPartList.Length && !bOnValidTarget; i++)
			{
				// Parts whose ids share the same quotient by 10000 occupy the same slot, so
				// dropping one replaces the fitted part of that group; for example 30120005 and
				// 30120002 both give 3012.
				if (m_CurPartList[i] / 10000 == m_DragDesc.m_Id / 10000)
				{
					if (m_CurPartList[i] != m_DragDesc.m_Id)
					{
						m_CurPartList[i] = m_DragDesc.m_Id;
					}
					bOnValidTarget = true;
				}
			}
			if (!bOnValidTarget)
			{
				// With no same-group part fitted, the part goes into the first slot holding 0 or
				// less; if there is none, the drop fails.
				for (int i = 0; i < m_CurPartList.Length && !bOnValidTarget; i++)
				{
					if (m_CurPartList[i] <= 0)
					{
						m_CurPartList[i] = m_DragDesc.m_Id;
						bOnValidTarget = true;
					}
				}
			}

			if (bOnValidTarget)
			{
				UpdateDropOverallCostAndInventory();
			}
		}

		// The drag ends whatever the outcome, and the sound and quest trigger report success or
		// failure.
		m_DragDesc = null;
		m_ImgMove.SetActive(false);

		if (bOnValidTarget)
		{
			CAudioManager.Instance.Play("sfx_drop_positive");
			CQuestTriggers.Instance.Trigger("UpgradeShop", "DropSuccessful");
		}
		else
		{
			CAudioManager.Instance.Play("sfx_drop_negative");
			CQuestTriggers.Instance.Trigger("UpgradeShop", "DropFailed");
		}

	}

	/// <summary>
	/// Reads the first active toggle and switches to its category; with no category toggle active,
	/// it falls back to the current category, or to 2 if none is shown yet.
	/// </summary>
	public void OnCatChanged()
	{
		if (m_CatToggleGrp == null)
		{
			return;
		}
		var enumerator = m_CatToggleGrp.ActiveToggles().GetEnumerator();
		enumerator.MoveNext();
		Toggle activeToggle = enumerator.Current;

		int iNextCat = m_iCurCat;
		if (iNextCat <= 0)
		{
			iNextCat = 2;
		}
		if (activeToggle != null && activeToggle.name.StartsWith("btnCAT_"))
		{
			iNextCat = Convert.ToInt32(activeToggle.name.Split('_')[1]);
		}

		// Reselecting the category already shown does nothing, so the list is not rebuilt.
		if (m_iCurCat == iNextCat)
		{
			return;
		}

		// switch list
		ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);

		InitCategory(iNextCat);

		// update new badge
		if (activeToggle != null)
		{
			this.UpdateNewItemsFlagOnCategoryToggle(activeToggle);
		}
	}

	/// <summary>
	/// Orders parts the player can use before locked ones. Usable parts go by required level from
	/// high to low, locked parts from low to high, and equal levels by id; for example with player
	/// level 5 and parts needing 3, 5 and 8, the order is 5, 3, 8.
	/// </summary>
	private static int ShopCatSortBuildingPart(IShopItemDescription a, IShopItemDescription b)
	{
		CEntityDescriptionBuildingPart buildA = (CEntityDescriptionBuildingPart)a;
		CEntityDescriptionBuildingPart buildB = (CEntityDescriptionBuildingPart)b;

		int heroLvl = CPlayerManager.Instance.Level;
		int needA = buildA.GetRequiredLevel();
		int needB = buildB.GetRequiredLevel();
		if (needA <= heroLvl && needB <= heroLvl )
		{
			if (needA >needB)
				return -1;
			if (needA < needB)
				return 1;
			return buildA.m_Id - buildB.m_Id;
		}

		if (needA > heroLvl && needB > heroLvl )
		{
			if (needA <needB)
				return -1;
			if (needA >needB)
				return 1;
			return buildA.m_Id - buildB.m_Id;
		}

		if (needA <= heroLvl)
			return -1;
		return 1;
	}

	/// <summary>
	/// Outside level design mode, starts the buy chain for the current cost table; the chain
	/// reports back to OnByChainCallback.
	/// </summary>
	private void OnTryPartBuy(CDialogResult result)
	{
		if (result.m_bOk)
		{
			if (CEntityManager.Instance.LevelDesignModeEnabled == true)
			{
				return;
			}

			CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.RC_ASK, 803101, -1, m_ShopOverallCostTable, null, OnByChainCallback);
		}
	}
	/// <summary>
	/// On a confirmed purchase, takes the cost table from the dialog's parameters, consumes those
	/// resources, then applies the parts with the level check; after a successful apply it clears
	/// the new-unlock flag for each fitted part and closes.
	/// </summary>
	private void OnByChainCallback(CDialogResult _result)
	{
		bool bResult = _result.m_bOk;
		if (bResult == true)
		{
			CPlayerManager.Instance.ConsumeResources((_result.m_DialogParams as CBuyDialogParams).m_CostTable, new CResourceKPI(EKPIReason.REASON_UPGRADE, Params.Stationary.uid, Params.Stationary.EntityId));

			if (ApplyPartChanges(true))
			{
				foreach (var itm in m_CurPartList)
				{
					// remove now old new icons
					CSingleton<CShopDataCache>.GetInstance().ClearNewUnlockOfSingleEntity(itm);
				}

				CAudioManager.Instance.Play("sfx_upgrade_finish");
				CGameLogic.currentInstance.PlayDropParticleOnEntity(Params.Stationary);
				ProcessClose();
			}
		}
	}

	/// <summary>
	/// Asks whether to pay to keep the opening level. Yes starts a buy chain for the level table's
	/// downgrade fix cost at the opening level. No or Close applies the parts without the level
	/// check and closes, unless a building with slots needs a minimum level above _nxtLevel, in
	/// which case a message with that minimum is shown and nothing is applied.
	/// </summary>
	private void OpenDowngradeRequestPopup(int _nxtLevel)
	{
		CDowngradeRequestDialogParam curParams = new CDowngradeRequestDialogParam();
		curParams.m_DescLocaId = 10031;
		curParams.m_TitleLocaId = 10030;

		curParams.m_Identifier = "DowngradeRequestPopup";
		curParams.m_ResourceCost = CStaticDataManager.Instance.GetBuildingLevelTable().GetDowngradeFixCost(m_InitialLevel);

		curParams.DialogCallback = delegate (string _Identifier, string _BtnIdentifier)
		{
			if (_BtnIdentifier == "BtnYes")
			{
				CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.NO_ASK, 10030, -1 , curParams.m_ResourceCost, null, OnTryBuyDowngradeResult);
			}
			else if (_BtnIdentifier == "BtnNo" || _BtnIdentifier == "BtnClose")
			{
				bool bRestrictByMin = false;
				int iLocaMin = -1;
				if (Params.Stationary is CEntityStationaryWithSlots)
				{
					iLocaMin = ((CEntityStationaryWithSlots)Params.Stationary).FetchRequiredMinLevel();
					if(iLocaMin > _nxtLevel)
					{
						bRestrictByMin = true;
					}
				}
				if (bRestrictByMin)
				{
					// Display Locamessage about min level
					CDialogParams MsgParams = new CDialogParams("cannotDowngradeMinLevel", 10000, -1);
					string sMsg = CDralaviaLocaManager.GetInstance().Get(10117);
					MsgParams.DescriptionText = sMsg + " " + iLocaMin.ToString();
					CLogicManager.Instance.AddLogic<CDialog>(MsgParams);
				}
				else
				{
					// APPLY and close
					ApplyPartChanges(false);
					ProcessClose();
				}
			}
		};

		CLogicManager.Instance.AddLogic<CDowngradeRequestDialog>(curParams);
	}

	/// <summary>
	/// After paying, the building's minimum level is pinned to the opening level before the parts
	/// are applied, so the new parts cannot lower the level below it.
	/// </summary>
	private void OnTryBuyDowngradeResult(CDialogResult result)
	{
		if (result != null)
		{
			if (result.m_bOk)
			{
				CPlayerManager.Instance.ConsumeResources((result.m_DialogParams as CBuyDialogParams).m_CostTable, new CResourceKPI(EKPIReason.REASON_UPGRADE, Params.Stationary.uid, Params.Stationary.typeId));

				Params.Stationary.MinLevel = m_InitialLevel;
				Params.Stationary.dirty = true;
				UpdateLevelAndPrestigeToUI();

				// This runs only when the payment succeeded, so the parts are applied with the
				// pinned level.
				ApplyPartChanges(false);

				CAudioManager.Instance.Play("sfx_upgrade_finish");
				CGameLogic.currentInstance.PlayDropParticleOnEntity(Params.Stationary);
				ProcessClose();
			}
		}
	}

	/// <summary>
	/// When closing starts, the building shows m_InitialPartList, which after a successful apply
	/// holds the saved parts and otherwise undoes the preview. When opening, the camera zooms in
	/// and centers on the building, and the cost, inventory and level displays are refreshed.
	/// </summary>
	public void NotifyAnimStateChange(CCombinedAnimHelper.eANIM_STATE _newState)
	{
		switch (_newState)
		{
		case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSED:
		break;
		case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING:
			if (Params.Stationary != null && Params.Stationary.Visual != null)
			{
				CVisualStationaryPartHelper visHelper = Params.Stationary.Visual.GetComponent<CVisualStationaryPartHelper>();
				if (visHelper)
				{
					visHelper.UpdateVisibility(m_InitialPartList);
				}
			}
			break;
		case CCombinedAnimHelper.eANIM_STATE.STATE_OPEN:
			if (Params.Stationary != null && Params.Stationary.Visual != null)
			{
				((CCamera2D)CCamera2DSmooth.Instance).SetCameraOrthoSize(CStaticDataManager.Instance.GetFloat("UpgradeShopZoom"));
				((CCamera2D)CCamera2DSmooth.Instance).Update();
				((CCamera2D)CCamera2DSmooth.Instance).MovePositionTo(Params.Stationary.Visual.GetClaimPosition2D() + CalcWatchPosOffset(), 2.0f);
			}
			CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_BUILDINGPART_SHOP);
			UpdateOverAllCostToUI();
			UpdateInventoryToUI();
			UpdateLevelAndPrestigeToUI();
			break;
		}
	}

	/// <summary>
	/// The level the preview would give, never below the building's current level; for example
	/// preview XP worth level 3 on a level 5 building gives 5.
	/// </summary>
	private int GetDisplayLevel()
	{
		int iPresigePreview = Params.Stationary.GetBuildingPrestige(m_CurPartList);
		int iCurLvl = CStaticDataManager.Instance.GetBuildingLevelTable().GetLevelByXP(iPresigePreview);

		int maxLevel = iCurLvl;
		if(maxLevel < Params.Stationary.Level)
		{
			maxLevel = Params.Stationary.Level; 
		}

		return maxLevel;
	}

	/// <summary>
	/// Casts rays through the screen center and three quarters of the screen width onto the ground
	/// plane y = 0, and returns the ground difference between the two hits. Adding it to the
	/// building's position moves the camera so that the building appears at about three quarters of
	/// the screen width.
	/// </summary>
	private Vector2 CalcWatchPosOffset()
	{
		Vector2 sLeft = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		Vector2 sRight = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f);
		Plane gplane = new Plane(Vector3.up, Vector3.zero);
		float dxL = 0.0f;
		float dxR = 0.0f;
		Ray rayL = ((CCamera2D)CCamera2DSmooth.Instance).Camera.ScreenPointToRay(sLeft);
		Ray rayR = ((CCamera2D)CCamera2DSmooth.Instance).Camera.ScreenPointToRay(sRight);
		gplane.Raycast(rayL, out dxL);
		gplane.Raycast(rayR, out dxR);

		Vector3 vDif = rayL.GetPoint(dxL) - rayR.GetPoint(dxR);
		return new Vector2(vDif.x, vDif.z);
	}

	/// <summary>
	/// Creates the tweened progress bar on the Fill image under rootElem; InitOverhead passes no
	/// text function, so the last branch is the one used here.
	/// </summary>
	private CUGuiProgressBarRangesTweened SetupBar(RectTransform rootElem, Func<double, string> _GetText, Text _text)
	{
		CDralaviaDebug.Assert(rootElem != null);
		Image fill = CUnityUtils.FindScript<Image>(rootElem.gameObject, "Fill");
		CDralaviaDebug.Assert(fill != null);

		if (_GetText != null)
		{
			if (_text != null)
			{
				Text txt = CUnityUtils.FindScript<Text>(rootElem.gameObject, "Txt");
				CDralaviaDebug.Assert(txt != null);
				return new CUGuiProgressBarRangesTweened(fill, txt, rootElem, _GetText);
			}
			else
			{
				return new CUGuiProgressBarRangesTweened(fill, _text, rootElem, _GetText);
			}
			
		}
		else
		{
			return new CUGuiProgressBarRangesTweened(fill, _text, rootElem, _GetText);
		}
	}

	/// <summary>
	/// Returns 0 for a part the inventory does not hold, so callers can compare the count directly.
	/// </summary>
	private int FetchGlobalInventory(int _itemId)
	{
		if (CInventoryManager.Instance.Inventory.HasItem(_itemId))
		{
			return CInventoryManager.Instance.Inventory.GetItemCount(_itemId);
		}

		return 0;
	}

	/// <summary>
	/// Returns true as soon as some entry of either list is missing from the other.
	/// </summary>
	private bool CheckPartListDifferse()
	{
		// Parts missing from either list are checked, so a filled empty slot also counts as a
		// change.
		foreach (var itm in m_InitialPartList)
		{
			if (!ArrayListContaines(ref m_CurPartList, itm))
			{
				return true;
			}
		}
		foreach (var itm in m_CurPartList)
		{
			if (!ArrayListContaines(ref m_InitialPartList, itm))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Records the building's level at close for OnCloseDone, stops the rising-XP sound, starts the
	/// close animation and marks the harbor values dirty.
	/// </summary>
	private void ProcessClose()
	{
		// closing Level fire even if level returned to inital
		m_CloseingLevel = Params.Stationary.Level;
		CAudioManager.Instance.Stop("sfx_upgrade_start");

		ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
		CPlayerManager.Instance.SetHarborValuesDirty();
	}

	/// <summary>
	/// Linear search; a null list counts as containing nothing. It also matches -1, so checks with
	/// an empty-slot marker find other empty slots.
	/// </summary>
	private bool ArrayListContaines(ref int[] _list, int _itemId)
	{
		if (_list == null)
		{
			return false;
		}

		for (int i = 0; i < _list.Length; i++)
		{
			if (_list[i] == _itemId)
			{
				return true;
			}
		}
		return false;
	}
}
