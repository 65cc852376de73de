/*
 * Shows a slot HUD above one building for one slot type. OnParams stores the source slot type,
 * source character and destination building. OnStart collects the icon templates and seven
 * anchors, builds one set of icons per defined slot, and sets up the ring and the arrows. Each
 * OnUpdate then picks a ring state from the slot manager's counts, switches each slot's icon, and
 * updates the level text and the arrows. Setter calls made while m_bStarted is false are stored
 * and applied on the first update after start. Removal waits until the logic is started and its
 * screen is initialised.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine.UI;
using static UnityEngine.Object;

/// <summary>
/// Passed to OnParams. If a different CLogicParams subtype arrives, the "as" cast leaves m_Params
/// null.
/// </summary>
public class CBuildingHUDSlotsParam : CLogicParams
{
	public CRTypes.ESlotType m_SourceType;
	public CEntityCharacterCore m_SourceCharacter;
	public CEntityStationaryWithSlots m_DestinationBuilding;
}

public class CBuildingHUDSlots : CGuiLogicBase
{
	/// <summary>
	/// Equals COUNT, which is 7. It sizes both the template set and the row of anchors named "1" to
	/// "7".
	/// </summary>
	public const int NUM_SLOT_ICON_SLOTS = (int)ESlotIconType.COUNT;
	/// <summary>
	/// OnStart loops from FREE up to COUNT and looks up "img_" plus each value's name, so every
	/// value before COUNT needs a matching template object.
	/// </summary>
	public enum ESlotIconType
	{
		FREE = 0,
		ASSIGNED_Horse,
		ASSIGNED_Visitor,
		ASSIGNED_Staff,
		OVERJUMP_Horse,
		BUYABLE,
		LOCKED,
		COUNT,
	}
	
	/// <summary>
	/// One entry per displayed slot: four icon instances under the same anchor, with exactly one of
	/// them shown by the Set methods.
	/// </summary>
	private class SlotObjects
	{
		public RectTransform	m_Parent   = null;
		public CSlotBase		m_Slot	   = null; // Don't check values from here, because values can be outdated!

		public GameObject		m_Free	   = null;
		public GameObject		m_Buyable  = null;
		public GameObject		m_Locked   = null;
		public GameObject		m_Used	   = null;
		
		/// <summary>
		/// Position of this entry in the sorted slot list, which is also its index into
		/// m_SlotTransformData. It starts as the creation order.
		/// </summary>
		public int				m_iCurIdx  = -1;
		/// <summary>
		/// Destroys only the four cloned icons. The anchor in m_Parent is a scene object that
		/// CreateSlotInstances reuses.
		/// </summary>
		public void				Destroy()
		{
			if(m_Free != null) DestroyImmediate(m_Free);
			if(m_Buyable != null) DestroyImmediate(m_Buyable);
			if(m_Locked != null) DestroyImmediate(m_Locked);
			if(m_Used != null) DestroyImmediate(m_Used);
		}
		public void	SetUsed()
		{
			SetEnabled(m_Used, true);
			SetEnabled(m_Free, false);
			SetEnabled(m_Buyable, false);
			SetEnabled(m_Locked, false);
		}
		public void	SetBuyable()
		{
			SetEnabled(m_Used, false);
			SetEnabled(m_Free, false);
			SetEnabled(m_Buyable, true);
			SetEnabled(m_Locked, false);
		}
		public void	SetLocked()
		{
			SetEnabled(m_Used, false);
			SetEnabled(m_Free, false);
			SetEnabled(m_Buyable, false);
			SetEnabled(m_Locked, true);
		}
		public void	SetFree()
		{
			SetEnabled(m_Used, false);
			SetEnabled(m_Free, true);
			SetEnabled(m_Buyable, false);
			SetEnabled(m_Locked, false);
		}
		/// <summary>
		/// SetFree hides the other three icons and then the free icon is hidden too, so nothing is
		/// shown in the slot.
		/// </summary>
		public void SetBlockedInvalidHorse()
		{
			SetFree();
			SetEnabled(m_Free, false);
		}
		/// <summary>
		/// Throws when any of the four icons is missing, so every state switch needs all of them to
		/// have been created.
		/// </summary>
		private void SetEnabled(GameObject _obj, bool _bEnabled)
		{
			if(_obj==null) throw new GameConfigException("Required Object is null for HudSlot!");

			_obj.SetActive(_bEnabled);
		}
	}

	/// <summary>
	/// Parallel to m_SlotTransformData. Both lists are cleared and refilled together in
	/// CreateSlotInstances.
	/// </summary>
	private List<SlotObjects>								m_SlotInstances	= new List<SlotObjects>();


	/// <summary>
	/// Snapshot of an anchor's local position and rotation, used as the target when a slot's anchor
	/// is tweened to another sorted position.
	/// </summary>
	private class TransformData
	{
		public Vector3		vPos = Vector3.zero;
		public Quaternion	qRot = Quaternion.identity;
		public TransformData() {}
		public TransformData(RectTransform _trans)
		{
			vPos = _trans.localPosition;
			qRot = _trans.localRotation;
		}
	}
	/// <summary>
	/// Entry j holds the pose of the j-th anchor used, taken at creation time before any tween has
	/// moved it.
	/// </summary>
	private List<TransformData>								m_SlotTransformData= new List<TransformData>();
	
	private Dictionary<ESlotIconType, RectTransform>		m_slotIconTemplates = new Dictionary<ESlotIconType, RectTransform>();
	/// <summary>
	/// Anchors indexed 0 to 6, found by the names "1" to "7".
	/// </summary>
	private RectTransform[]									m_slotIconSlots = new RectTransform[NUM_SLOT_ICON_SLOTS];

	private CanvasGroup										m_CanvasGroup = null;
	private Text											m_textLevel	= null;

	private GameObject										m_Arrows	= null;
	private GameObject										m_Ring		= null;
	private Animator										m_RingAnim	= null;
	private CUGuiFadeHelper									m_FadeHelperRing = null;
	private CUGuiFadeHelper									m_FadeHelperSub = null;
	/// <summary>
	/// Negative means no fade is pending. A positive value counts down in OnUpdate, and the ring
	/// fades in when it reaches zero.
	/// </summary>
	private float											m_fFadeInDelay = -1f;

	private Button											m_BtnDoCleaning = null;

	/// <summary>
	/// Set by RemoveSelf when removal cannot happen yet. OnUpdate removes the logic once it is
	/// started and its screen is initialised.
	/// </summary>
	private bool											m_bMarkedForRemoval = false;

	private CBuildingHUDSlotsParam							m_Params = null;

	/// <summary>
	/// Recomputed every update from the ring state. Only the green (non-staff) and yellow cases
	/// allow the arrows.
	/// </summary>
	private	bool											m_bIsAllowArrowByRing = false;
	private bool											m_bShowArrow = false;
	/// <summary>
	/// A negative value means no horse purchase is pending. The level is compared with the building
	/// level in OnUpdate.
	/// </summary>
	private int												m_iBuyHorseIdx = -1;
	private int												m_iBuyHorseLevel = 1;
	private int												m_iBuyPersonalIdx = -1;

	/// <summary>
	/// Set last in OnStart, so OnUpdate does nothing until every reference has been looked up.
	/// </summary>
	private bool											m_bReady = false;
	/// <summary>
	/// Holds one pending character change or clear. Each pre-start setter replaces it, so only the
	/// last call survives.
	/// </summary>
	private CBuildingHUDSlotRestoreDataWhileInitWait		m_RestoreDataWhileInitWait = null;
	
	public CBuildingHUDSlots() : base()
	{
		GuiScene				=	"BuildingHUDSlot";
		IsPopup					=	false;
	}
	
	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		
		m_Params = _Params as CBuildingHUDSlotsParam;
	}

	/// <summary>
	/// Throws a NullReferenceException if m_Params was not set by OnParams.
	/// </summary>
	public CEntityStationary DestinationBuilding { get { return m_Params.m_DestinationBuilding; } }

	/// <summary>
	/// Templates are found and hidden before CreateSlotInstances clones them. base.OnStart runs
	/// after the scene elements are resolved.
	/// </summary>
	public override void OnStart()
	{
		RectTransform Root = FindTransform("DialogRoot", true);

		var posSyncer = Root.GetComponent<CIsoPositionSyncer>();
		// Keeps the HUD root positioned on the building's visual.
		posSyncer.SyncToVisual = m_Params.m_DestinationBuilding.Visual;
		posSyncer.UseFlipPosition = true;

		var canvas = FindTransform( "BuildingHUDSlot", true ).GetComponent<Canvas>();
		canvas.sortingOrder = 0;

		m_CanvasGroup = Root.GetComponent<CanvasGroup>();
		for( ESlotIconType iSlotType = ESlotIconType.FREE; iSlotType < ESlotIconType.COUNT; ++iSlotType )
		{
			string sTransformName = "img_" + iSlotType;
			m_slotIconTemplates[iSlotType] = FindTransform( sTransformName, true );
			// Templates stay hidden. Only their clones are shown.
			m_slotIconTemplates[iSlotType].gameObject.SetActive(false);
		}
		for( int i = 0; i < NUM_SLOT_ICON_SLOTS; ++i )
		{
			// Anchor names are 1-based while the array is 0-based, so index 0 is "1".
			string sTransformName = (i +1).ToString();
			m_slotIconSlots[i] = FindTransform( sTransformName, true );
		}
		m_textLevel = FindElement<Text>("txt_Level",true);

		// The arrows stay hidden until UpdateArrows finds both the ring allowance and
		// SetArrowVisible true.
		m_Arrows =  CUnityUtils.FindTransform(GuiScreens[0].gameObject.transform, "Arrows").gameObject;
		m_Arrows.SetActive( false );

		// Optional element (false flag). It is hidden and non-interactable until OnUpdate finds a
		// lodge that needs cleaning for a human drop.
		m_BtnDoCleaning = FindElement<UnityEngine.UI.Button>( "btn_Clean", false );
		if( m_BtnDoCleaning != null )
		{
			m_BtnDoCleaning.interactable = false;
			m_BtnDoCleaning.gameObject.SetActive( false );
		}

		CreateSlotInstances();
		CreateRing();

		base.OnStart();
		m_bReady = true;
	}
	
	public override void OnEnd()
	{
		m_bReady = false;
		base.OnEnd();
	}


	/// <summary>
	/// Clears any earlier icons, then creates one SlotObjects per defined slot, placing them on
	/// consecutive anchors centred in the row.
	/// </summary>
	private void		CreateSlotInstances()
	{
		if(m_SlotInstances.Count>0)
		{
			foreach(SlotObjects slotObj in m_SlotInstances) slotObj.Destroy();
			m_SlotInstances.Clear();
			m_SlotTransformData.Clear();
		}

		CRTypes.ESlotType sourceType		=   m_Params.m_SourceType;
		CSlotManager 	  slotManager		=	m_Params.m_DestinationBuilding.GetSlotManager();
		int				  numSlots			=	slotManager.GetNumDefinedSlots( sourceType );
		// Start anchor for centring. With 3 slots, 7/2 - 2/2 = 2, so indices 2, 3 and 4 are used.
		// With 1 slot, 3 - 0 = 3, the middle anchor. With 4 slots, 3 - 1 = 2, so indices 2 to 5.
		int				  numSlotsSplit		=	NUM_SLOT_ICON_SLOTS / 2 - (numSlots-1)/2;
		int				  numSlotsCounter   =   numSlotsSplit;
		bool			  bInBuyHorseMode	=	(CGuiHandler.Instance.Mode==CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE);

		// In combined-wish horse mode only one slot is shown. UpdateSlotIcons applies the same
		// rule so the counts still match.
		if (bInBuyHorseMode)
		{
			numSlots = 1;
		}

		List<CSlotBase> usedSlots = new List<CSlotBase>();
		for(int i=0; i<numSlots; i++)
		{
			CSlotBase slot = slotManager.GetDefinedSlot(sourceType,i);
			usedSlots.Add (slot);
		}
		// The sort decides which anchor each slot gets. UpdateSlotIcons re-sorts every frame and
		// moves anchors when the order changes.
		usedSlots.Sort(CSlotBase.FreeForUsedSortSlot);
		for(int i=0; i<usedSlots.Count; i++)
		{
			CSlotBase slot = usedSlots[i];

			SlotObjects	slotObjects		=	new SlotObjects();

			switch(sourceType)
			{
			case CRTypes.ESlotType.HORSE:
				slotObjects.m_Used		=	CreateSlotIconFromTemplate( ESlotIconType.ASSIGNED_Horse, m_slotIconSlots[numSlotsCounter], null );
				break;
			case CRTypes.ESlotType.HUMAN:
				slotObjects.m_Used		=	CreateSlotIconFromTemplate( ESlotIconType.ASSIGNED_Visitor, m_slotIconSlots[numSlotsCounter], null );
				break;
			case CRTypes.ESlotType.STAFF:
				slotObjects.m_Used		=	CreateSlotIconFromTemplate( ESlotIconType.ASSIGNED_Staff, m_slotIconSlots[numSlotsCounter], null );
				break;
			case CRTypes.ESlotType.ACTIONHUMAN:
				slotObjects.m_Used		=	CreateSlotIconFromTemplate( ESlotIconType.ASSIGNED_Visitor, m_slotIconSlots[numSlotsCounter], null );
				break;
			// In the action-horse case, the slot holding the source character itself gets the
			// overjump icon, which is clickable to move it.
			case CRTypes.ESlotType.ACTIONHORSE:
				// special case for training/overjump!
				if(((slot as CSlotEntityBase).Entity==m_Params.m_SourceCharacter) && (m_Params.m_SourceCharacter!=null))
				{	
					slotObjects.m_Used		=	CreateSlotIconFromTemplate( ESlotIconType.OVERJUMP_Horse, m_slotIconSlots[numSlotsCounter], null );
				}
				else
				{
					slotObjects.m_Used		=	CreateSlotIconFromTemplate( ESlotIconType.ASSIGNED_Horse, m_slotIconSlots[numSlotsCounter], null );
				}
				break;
			default:
				// Any slot type other than those listed aborts creation with a GameLogicException.
				throw new HarborMaster.GameLogicException("No slot icon defined for slot of type:" + sourceType );
			}
			// Only the buyable icon receives the slot, because its click handler buys that
			// specific slot.
			slotObjects.m_Buyable	=	CreateSlotIconFromTemplate( ESlotIconType.BUYABLE,   m_slotIconSlots[numSlotsCounter], slot );
			slotObjects.m_Locked	=	CreateSlotIconFromTemplate( ESlotIconType.LOCKED,    m_slotIconSlots[numSlotsCounter], null );
			slotObjects.m_Free		=	CreateSlotIconFromTemplate( ESlotIconType.FREE,      m_slotIconSlots[numSlotsCounter], null );
			slotObjects.m_Slot		=	slot;
			slotObjects.m_Parent	=	m_slotIconSlots[numSlotsCounter];
			slotObjects.m_iCurIdx	=   i;

			m_SlotInstances.Add( slotObjects );
			m_SlotTransformData.Add( new TransformData( m_slotIconSlots[numSlotsCounter] ) );
			numSlotsCounter++;
		}
	}
	
	private GameObject	CreateSlotIconFromTemplate(ESlotIconType _iconType, RectTransform parent, CSlotBase _slot )
	{
		RectTransform	slotIconPrefab =  m_slotIconTemplates[ _iconType ];

		// Spawned far off to the side and then reparented with worldPositionStays false. The local
		// transform is then reset, so the spawn position has no lasting effect.
		GameObject		slotIconGameObj = (GameObject)GameObject.Instantiate( slotIconPrefab.gameObject, new Vector3(-3000,0,0), new Quaternion() );
		CDralaviaDebug.Assert(slotIconGameObj != null, "Element from template " + slotIconPrefab.gameObject.name  + " could not be instantiated.");

		// setup button handling for buy and assign
		UnityEngine.UI.Button button = slotIconGameObj.GetComponent<UnityEngine.UI.Button>();
		if( button != null )
		{
			// Registers the button with the screen's callback receiver before the click listeners
			// are added.
			base.GuiScreens[0].SetupCallbackReceiver( button );
			switch(_iconType)
			{
			// The lambda captures _slot, so each buyable icon buys its own slot. Free and overjump
			// icons trigger an assign, and the other icon types get no listener.
			case ESlotIconType.BUYABLE:       button.onClick.AddListener( () => { OnClickBuySlot(_slot); } ); break;
			case ESlotIconType.FREE:
			case ESlotIconType.OVERJUMP_Horse:button.onClick.AddListener( () => { OnClickAssignToSlot(); } ); break;
			default: break;
			}
		}

		slotIconGameObj.transform.SetParent( parent, false );

		slotIconGameObj.transform.localPosition = new Vector3( 0, 0, 0);
		slotIconGameObj.transform.localEulerAngles = new Vector3( 0, 0, 0 );
		slotIconGameObj.transform.localScale = new Vector3( 1, 1, 1 );
		// Clones start hidden. UpdateSlotIcons shows one per slot each frame.
		slotIconGameObj.SetActive( false );
		return slotIconGameObj;
	}

	/// <summary>
	/// Both fade helpers start at alpha 0 and m_fFadeInDelay is set to 0.01, so the ring fades in
	/// on the first updates after start.
	/// </summary>
	private void		CreateRing()
	{
		m_Ring					=   FindElement<Button>("btn_Kreis", true).gameObject;
		RectTransform KreisBG	=	FindTransform("KreisBG", true);
		RectTransform btn		=	FindTransform("btn_Kreis", true);
		RectTransform fade		=	FindTransform("FadeSub", true);
		m_RingAnim				=	KreisBG.GetComponent<Animator> ();
		m_FadeHelperRing		=	btn.GetComponent<CUGuiFadeHelper>();
		m_FadeHelperSub			=	fade.GetComponent<CUGuiFadeHelper>();
		if(m_FadeHelperRing!=null && m_FadeHelperSub!=null)
		{
			m_FadeHelperRing.ImmediateMode	= true;
			m_FadeHelperRing.Alpha0			= 0.0f;
			m_FadeHelperRing.ImmediateMode	= false;

			m_FadeHelperSub.ImmediateMode	= true;
			m_FadeHelperSub.Alpha0			= 0.0f;
			m_FadeHelperSub.ImmediateMode	= false;

			m_fFadeInDelay					= 0.01f;
		}
		// Clears any leftover animator triggers so that the first UpdateRing call decides the
		// look.
		m_RingAnim.ResetTrigger ("Normal");
		m_RingAnim.ResetTrigger ("Highlighted");
		m_RingAnim.ResetTrigger ("Disabled");
		m_Ring.SetActive (false);
	}

	/// <summary>
	/// Restarts the fade: both alphas drop to 0 and the fade-in fires after one second of updates.
	/// It does nothing if either helper is missing.
	/// </summary>
	public void			PlayRingFadeAnim()
	{
		if(m_FadeHelperRing==null || m_FadeHelperSub==null) return;

		m_FadeHelperRing.Alpha0			= 0.0f;
		m_FadeHelperSub.Alpha0			= 0.0f;
		m_fFadeInDelay					= 1.0f;
	}


	/// <summary>
	/// Registers the cleaning button as a quick-link target only when the destination is a lodge
	/// that currently has to clean.
	/// </summary>
	public void	TryInitHasToCleanQuicklink()
	{
		if( m_BtnDoCleaning != null && m_Params.m_DestinationBuilding is CEntityLodge && ((m_Params.m_DestinationBuilding as CEntityLodge).HasToClean()) )
		{
			CQuickLinkHandler.Instance.InitTarget( m_BtnDoCleaning );
		}
	}

	/// <summary>
	/// True when the source is a horse, the destination is a stable or a breedhouse, and the
	/// horse's LinkedEntity is that same building. The ring is then disabled.
	/// </summary>
	private bool CheckIsHorseInStableOrBreedHouse()
	{
		CEntityHorse horse = m_Params.m_SourceCharacter as CEntityHorse;
		CEntityStationaryWithSlots stallion = m_Params.m_DestinationBuilding as CEntityStable;
		if( stallion == null )
		{
			stallion = m_Params.m_DestinationBuilding as CEntityBreedhouse;
		}
		if( horse != null && stallion != null && horse.LinkedEntity == stallion )
		{
			return true;
		}

		return false;
	}

	public override void OnUpdate()
	{
		if(!m_bReady) return;

		// Applies at most one stored change: a clear takes precedence over a destination
		// character, which takes precedence over an action character. The stored data is then
		// dropped.
		if (m_RestoreDataWhileInitWait != null && m_bStarted)
		{
			if (m_RestoreDataWhileInitWait.ClearSourceChar)
			{
				m_Params.m_SourceCharacter = null;
			}
			else if (m_RestoreDataWhileInitWait.DestinationChar != null)
			{
				ChangeDestinationChar(m_RestoreDataWhileInitWait.DestinationChar);
			}
			else if (m_RestoreDataWhileInitWait.DestinationCharAction != null)
			{
				ChangeDestinationCharAction(m_RestoreDataWhileInitWait.DestinationCharAction);
			}
			m_RestoreDataWhileInitWait = null;
		}

		base.OnUpdate();

		if(m_bMarkedForRemoval)
		{
			// Removal waits until both flags are set. The early return skips all HUD updates while
			// removal is pending.
			if(m_bStarted && m_bScreenInit) CLogicManager.Instance.RemoveLogic(this);
			return;
		}

		if (m_CanvasGroup != null)
		{
			bool bIsDragging = CSelectionManager.Instance.IsDragging;
			// The canvas is interactable and blocks raycasts only while no drag is running, and it
			// is written only when the state flips.
			if ( bIsDragging == m_CanvasGroup.interactable )
			{
				m_CanvasGroup.interactable = !bIsDragging;
				m_CanvasGroup.blocksRaycasts = !bIsDragging;
			}
		}

		if( m_FadeHelperRing!=null && m_FadeHelperSub!=null && m_fFadeInDelay>=0.0f )
		{
			// Counts down by frame time. Reaching zero sets both alphas to 1 and disarms the timer
			// with -1.
			m_fFadeInDelay					-= Time.deltaTime;
			if(m_fFadeInDelay<=0.0f)
			{
				m_fFadeInDelay				= -1.0f;
				m_FadeHelperRing.Alpha0		= 1.0f;
				m_FadeHelperSub.Alpha0		= 1.0f;
			}
		}

		m_bIsAllowArrowByRing = false;
		// A ring is evaluated only when a character or a pending horse purchase exists. Otherwise
		// it is disabled.
		if(m_Params.m_SourceCharacter!=null || m_iBuyHorseIdx>=0)
		{
			CRTypes.ESlotType sourceType		=   m_Params.m_SourceType;
			CSlotManager 	  slotManager		=	m_Params.m_DestinationBuilding.GetSlotManager();
			int				  numSlots			=	slotManager.GetNumDefinedSlots( sourceType );
			int				  numFreeSlots		=	slotManager.GetNumFreeSlots( sourceType );
			int				  numUsedSlots		=	slotManager.GetNumUsedSlots( sourceType );
			int				  numNotUnlockedSlots = slotManager.GetSlotsBuyable( sourceType ).Count;
			
			bool bIsUpgradingOrBuilding = false;
			if(m_Params.m_DestinationBuilding is CEntityBuilding)
			{
				bIsUpgradingOrBuilding	= (m_Params.m_DestinationBuilding as CEntityBuilding).IsInConstructionOrUpgrading();
			}
			// A pending purchase counts as no free slot when the building level is below the horse
			// level. For example, level 2 with horse level 3 gives 0.
			if (m_iBuyHorseIdx >=0 && !bIsUpgradingOrBuilding)
			{
				if (m_Params.m_DestinationBuilding.Level<m_iBuyHorseLevel)
				{
					numFreeSlots = 0;
				}
			}
			else if(m_Params.m_SourceCharacter!=null && !bIsUpgradingOrBuilding)
			{
				if(!m_Params.m_SourceCharacter.TestDropValid(m_Params.m_DestinationBuilding))
				{
					numFreeSlots = 0;
				}
				else if((m_Params.m_DestinationBuilding is CEntityTraining)
					 && (m_Params.m_SourceCharacter is CEntityHorse)
					 && (m_Params.m_DestinationBuilding.GetSlotUsing(CRTypes.ESlotType.ACTIONHORSE, m_Params.m_SourceCharacter.uid)!=null))
				{
					numFreeSlots = 1; // if it is training and the horse is already assigned, then it may be moved to a new slot (overjumps)!
				}
			}
			else
			{
				// Also reached during construction or upgrade, even with a pending purchase. For
				// example, if upgrading is true and m_iBuyHorseIdx is 0, free slots become 0.
				numFreeSlots		= 0;
			}

			// Set buyable to 0 for building with pending cleaning tasks
			bool bIsLodgeTryHumanDrop = false;
			// A lodge that has to clean accepts no human drop or purchase. The cleaning button is
			// shown instead.
			if( m_Params.m_DestinationBuilding is CEntityLodge && sourceType == CRTypes.ESlotType.HUMAN && (m_Params.m_DestinationBuilding as CEntityLodge).HasToClean() )
			{
				numFreeSlots = 0;
				numNotUnlockedSlots = 0;
				bIsLodgeTryHumanDrop = true;
				
				if( m_BtnDoCleaning != null && !m_BtnDoCleaning.gameObject.activeInHierarchy )
				{
					m_BtnDoCleaning.interactable = true;
					m_BtnDoCleaning.gameObject.SetActive( true );
				}
			}
			
			// Hides the button again once the lodge and human cleaning case no longer holds.
			if( !bIsLodgeTryHumanDrop && m_BtnDoCleaning != null && m_BtnDoCleaning.gameObject.activeInHierarchy )
			{
				m_BtnDoCleaning.interactable = false;
				m_BtnDoCleaning.gameObject.SetActive( false );
			}

			// Priority order: staff is always green; a horse in its own stable or breedhouse is
			// disabled; free slots give green; buyable slots give yellow; otherwise a stable or
			// lodge shows red and any other building shows yellow.
			if(sourceType==CRTypes.ESlotType.STAFF)
			{
				UpdateRing(eRINGSTATE.GREEN);
			}
			else if(CheckIsHorseInStableOrBreedHouse())
			{
				UpdateRing(eRINGSTATE.DISABLED);
			}
			else if(numFreeSlots>0)
			{
				UpdateRing(eRINGSTATE.GREEN);
				m_bIsAllowArrowByRing=true;
			}
			else if(numNotUnlockedSlots>0)
			{
				UpdateRing(eRINGSTATE.YELLOW);
				m_bIsAllowArrowByRing=true;
			}
			else
			{
				if(m_Params.m_DestinationBuilding is CEntityStable || m_Params.m_DestinationBuilding is CEntityLodge)
				{
					UpdateRing(eRINGSTATE.RED);
					m_bIsAllowArrowByRing=false;
				}
				else
				{
					UpdateRing(eRINGSTATE.YELLOW);
					m_bIsAllowArrowByRing=true;
				}
			}
		}
		else
		{
			UpdateRing(eRINGSTATE.DISABLED);
		}

		// Runs after the ring decision because buy mode with a foal or pensioneer overrides the
		// ring to red.
		UpdateSlotIcons();
		UpdateBuildingLevel();
		UpdateArrows();
		
	}

	
	/// <summary>
	/// Matches each created icon set to the freshly sorted slot list, tweens anchors to new
	/// positions when the order changes, then shows the icon for each slot's state.
	/// </summary>
	void UpdateSlotIcons()
	{
		CRTypes.ESlotType sourceType		=   m_Params.m_SourceType;
		CSlotManager 	  slotManager		=	m_Params.m_DestinationBuilding.GetSlotManager();
		int				  numSlots			=	slotManager.GetNumDefinedSlots( sourceType );
		bool			  bInBuyHorseMode	=	(CGuiHandler.Instance.Mode==CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE); 
		if (bInBuyHorseMode)
		{
			numSlots = 1;
		}

		if (numSlots!=m_SlotInstances.Count)
		{
			// Thrown when the defined slot count no longer equals the number of icon sets created
			// in OnStart.
			throw new HarborMaster.GameLogicException("Invalid Amount of defined slots and created objects:");
		}

		// SORT
		List<CSlotBase> usedSlots = new List<CSlotBase>();
		CSlotBase slot=null;
		for(int i=0; i<numSlots; i++)
		{
			slot = slotManager.GetDefinedSlot(sourceType,i);
			usedSlots.Add (slot);
		}
		usedSlots.Sort(CSlotBase.FreeForUsedSortSlot);

		
		for(int i=0; i<m_SlotInstances.Count; i++)
		{
			slot = m_SlotInstances[i].m_Slot;

			// When the slot at the stored position differs, the loop finds the slot's new index j.
			// It then tweens that anchor over 0.4 seconds to the pose recorded for anchor j.
			if(slot!=usedSlots[m_SlotInstances[i].m_iCurIdx])
			{
				// SEARCH FOR NEW IDX (IF CHANGED) + drive HOT slot back to used pos
				bool bFoundIt = false;
				for(int j=0; j<usedSlots.Count && !bFoundIt; j++)
				{
					if(slot==usedSlots[j])
					{
						bFoundIt = true;
						if(m_SlotInstances[i].m_iCurIdx!=j)
						{
							Transform t1 = m_SlotInstances[i].m_Parent.transform;

							HOTween.To( t1, 0.4f, new TweenParms().Prop("localPosition", m_SlotTransformData[j].vPos ).Ease(EaseType.EaseInOutCubic) );
							HOTween.To( t1, 0.4f, new TweenParms().Prop("localRotation", m_SlotTransformData[j].qRot ).Ease(EaseType.EaseInOutCubic) );
							
							m_SlotInstances[i].m_iCurIdx = j;
						}
					}
				}
			}


			// Used slots show the used icon. Unbought slots show buyable or locked. Bought free
			// slots, and every slot in buy-horse mode, show the free icon.
			if(slot.IsUsed && !bInBuyHorseMode)
			{
				m_SlotInstances[i].SetUsed();
			}
			else if(!slot.Bought && !bInBuyHorseMode)
			{
				if(slot.IsBuyable)
				{
					m_SlotInstances[i].SetBuyable();
				}
				else
				{
					m_SlotInstances[i].SetLocked();
				}
			}
			else
			{
				m_SlotInstances[i].SetFree();
				// In buy-horse mode a foal or pensioneer source horse hides the slot and turns the
				// ring red.
				if(bInBuyHorseMode && (m_Params.m_SourceCharacter as CEntityHorse!=null))
				{
					CEntityHorse horse = (m_Params.m_SourceCharacter as CEntityHorse);
					if(horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL) || horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER))
					{
						m_SlotInstances[i].SetBlockedInvalidHorse();
						UpdateRing(eRINGSTATE.RED);
					}
				}
			}
		}
	}

	void UpdateBuildingLevel()
	{
		if(m_textLevel == null)
		{
			return;
		}

		// With no destination building the text is set to empty.
		if(m_Params.m_DestinationBuilding!=null)
		{
			m_textLevel.text = m_Params.m_DestinationBuilding.Level.ToString();
		}
		else
		{
			m_textLevel.text = String.Empty;
		}
	}

	void UpdateArrows()
	{
		// The ring's allowance from OnUpdate and the external flag from SetArrowVisible must both
		// be true.
		bool bShow = m_bIsAllowArrowByRing && m_bShowArrow; // arrows are a separate quick link interaction
		
		if(GuiScreens.Count>0)
		{
			if(m_Arrows==null) return;
			
			// Writes the arrow state only when it differs from the current hierarchy state.
			if(m_Arrows.activeInHierarchy != bShow)
			{
				m_Arrows.SetActive(bShow);
			}		
		}		
	}
	
	enum eRINGSTATE
	{
		DISABLED = 0,
		GREEN,
		YELLOW,
		RED,
	}
	
	/// <summary>
	/// Shows or hides the ring. For the visible states it sets one animator trigger and resets the
	/// other two so that only one stays pending.
	/// </summary>
	void UpdateRing(eRINGSTATE _state)
	{
		if(m_Ring == null) return;
		
		switch(_state)
		{
		// Only hides the ring. The animator triggers are left as they were.
		case eRINGSTATE.DISABLED:
			m_Ring.SetActive(false);
			break;
		case eRINGSTATE.RED:
			m_Ring.SetActive(true);
			if(m_RingAnim!=null)
			{
				m_RingAnim.SetTrigger("Disabled");
				m_RingAnim.ResetTrigger("Normal");
				m_RingAnim.ResetTrigger("Highlighted");
			}
			break;
		case eRINGSTATE.YELLOW:
			m_Ring.SetActive(true);
			if(m_RingAnim!=null)
			{
				m_RingAnim.SetTrigger("Highlighted");
				m_RingAnim.ResetTrigger("Normal");
				m_RingAnim.ResetTrigger("Disabled");
			}
			break;
		case eRINGSTATE.GREEN:
			m_Ring.SetActive(true);
			if(m_RingAnim!=null)
			{
				m_RingAnim.SetTrigger("Normal");
				m_RingAnim.ResetTrigger("Highlighted");
				m_RingAnim.ResetTrigger("Disabled");
			}
			break;
		}
	}
	

	void OnClickBuySlot(CSlotBase _slot)
	{
		CEntityStationaryWithSlots destinationBuilding =  m_Params.m_DestinationBuilding;
		// Does nothing when the building or the captured slot is null. The purchase goes by the
		// slot's UID.
		if(destinationBuilding!=null && _slot!=null)
		{
			destinationBuilding.TryBuySlot(_slot.UID, null);
		}
	}

	void OnClickAssignToSlot()
	{
		CEntityCharacterCore sourceCharacter	=  m_Params.m_SourceCharacter;
		CEntityStationaryWithSlots destinationBuilding =  m_Params.m_DestinationBuilding;
		// A dragged character has priority over a pending horse purchase. The purchase path passes
		// the destination cast to CEntityStable.
		if(destinationBuilding!=null && sourceCharacter!=null)
		{
			CDralaviaDebug.LogError("TRY DROP");
			sourceCharacter.ProcessDropOn(destinationBuilding, false);
		}
		else if(destinationBuilding!=null && m_iBuyHorseIdx>=0)
		{
			CDralaviaDebug.LogError("TRY BUY HORSE");
			CCombinedGui.CurrentInstance.TryBuyHudSlotArrow(m_iBuyHorseIdx, m_Params.m_DestinationBuilding as CEntityStable);
		}
	}
	public override void		OnUGuiButtonReleased(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		
		// The cleaning button is handled through the released callback rather than an onClick
		// listener.
		if(_Button != null && _Button==m_BtnDoCleaning)
		{
			OnClickDoCleaning();
		}
	}
	
	void OnClickDoCleaning()
	{
		// Resets quick-link targets for lodges before starting the clean.
		if( m_Params.m_DestinationBuilding is CEntityLodge )
		{
			CQuickLinkHandler.Instance.InitTargets( typeof( CEntityLodge ), true );
			( m_Params.m_DestinationBuilding as CEntityLodge ).DoClean();
		}
	}
	

	//////////////////////////////////////////////////////////////////////////

	public void ChangeDestinationChar(CEntityCharacterCore _char)
	{
		// Before start, only the character is stored. OnUpdate calls this again after start, which
		// clears the purchase state.
		if (!m_bStarted)
		{
			m_RestoreDataWhileInitWait = new CBuildingHUDSlotRestoreDataWhileInitWait();
			m_RestoreDataWhileInitWait.DestinationChar = _char;

			return;
		}

		// Cancels any pending horse or staff purchase. The source type changes to the character's
		// slot type only for a non-null character.
		m_iBuyHorseIdx			=	-1;
		m_iBuyHorseLevel		=	1;
		m_iBuyPersonalIdx		=	-1;
		m_Params.m_SourceCharacter = _char;
		if (_char != null)
			m_Params.m_SourceType = _char.GetSlotType();
	}
	/// <summary>
	/// Same as ChangeDestinationChar, but it uses the character's action slot type.
	/// </summary>
	public void ChangeDestinationCharAction(CEntityCharacterCore _char)
	{
		if (!m_bStarted)
		{
			m_RestoreDataWhileInitWait = new CBuildingHUDSlotRestoreDataWhileInitWait();
			m_RestoreDataWhileInitWait.DestinationCharAction = _char;

			return;
		}

		m_iBuyHorseIdx			=	-1;
		m_iBuyHorseLevel		=	1;
		m_iBuyPersonalIdx		=	-1;
		m_Params.m_SourceCharacter = _char;
		if (_char != null)
			m_Params.m_SourceType = _char.GetActionSlotType();
	}
	public void SetBuyHorseData(int _horseIdx, int _horseLevel)
	{
		if (!m_bStarted)
		{
			m_RestoreDataWhileInitWait = new CBuildingHUDSlotRestoreDataWhileInitWait();
			m_RestoreDataWhileInitWait.ClearSourceChar = true;
			// A negative index stores -1 and level 1, the same normalising as after start.
			m_iBuyHorseIdx			=	_horseIdx<0 ? -1 : _horseIdx;
			m_iBuyHorseLevel		=	_horseIdx<0 ? 1 : _horseLevel;

			return;
		}

		// Selecting a purchase clears the character. A negative index cancels the purchase and
		// resets the level to 1. Before start, the clearing is stored and the index is kept.
		m_Params.m_SourceCharacter =	null;
		if (_horseIdx<0)
		{
			m_iBuyHorseIdx			=	-1;
			m_iBuyHorseLevel		=	1;
		}
		else
		{
			m_iBuyHorseIdx			=	_horseIdx;
			m_iBuyHorseLevel		=	_horseLevel;
		}
	}
	public void SetBuyPersonalData(int _personalIdx)
	{
		if (!m_bStarted)
		{
			// Before start only the clearing of the character is stored. The staff index is not
			// kept.
			m_RestoreDataWhileInitWait = new CBuildingHUDSlotRestoreDataWhileInitWait();
			m_RestoreDataWhileInitWait.ClearSourceChar = true;

			return;
		}

		m_Params.m_SourceCharacter	=	null;
		if (_personalIdx<0)
		{
			m_iBuyPersonalIdx		=	-1;
		}
		else
		{
			m_iBuyPersonalIdx		=	_personalIdx;
		}
	}

	public	void	SetArrowVisible(bool _bVis)
	{
		// Takes effect in the next UpdateArrows, and only while the ring also allows arrows.
		m_bShowArrow			=	_bVis;
	}

	public void RemoveSelf()
	{
		// Removes the logic at once when it is ready. Otherwise it marks the logic so OnUpdate
		// removes it later.
		if ( m_bScreenInit && m_bStarted )
		{
			CLogicManager.Instance.RemoveLogic( this );
		}
		else
		{
			m_bMarkedForRemoval = true;
		}
	}

}
