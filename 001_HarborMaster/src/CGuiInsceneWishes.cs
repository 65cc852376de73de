/*
 * Pools the overhead wish bubbles shown above characters and keeps their buttons in step with the
 * farm's horses and factory production. Bubbles come from a static pool that loads the
 * Overhead_Wishes prefab when it needs a new one and registers the prefab's COverheadElement with
 * the main GUI. Pool callbacks add each handed-out bubble to a shared registry and remove it when
 * it is repooled or destroyed. Init takes a character wish, resets the bubble to the invalid state
 * and sets its icon. UpdateSingleCall then rebuilds the shared product list, counts usable horses
 * and walks every registered bubble, setting grantable, inactive or invalid state and an error
 * through SetButtonActive or SetIsInvalid.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using HorseFarm;

[System.Reflection.ObfuscationAttribute(Exclude = true)]

// - = CLASS =================================================================================
public class CGuiInsceneWishes : MonoBehaviour, IPooledItem
{
	// - PUBLIC = // ---------------------------------------------------------------------

	// - STATIC = -------------------------------

	static CItemPool<CGuiInsceneWishes>	ms_WishBuilders	= new CItemPool<CGuiInsceneWishes>(4, CreateInsceneWish);
	/// <summary>
	/// Wish ids of products that factories are making right now. UpdateSingleCall clears and
	/// refills this list, so HasProduct reports the result of the most recent call.
	/// </summary>
	static List<int> ms_Products = new List<int>(48);
	/// <summary>
	/// Bubbles that the pool has handed out. AddToStatic keeps each entry unique, and
	/// UpdateSingleCall refreshes every entry.
	/// </summary>
	static List<CGuiInsceneWishes> ms_RegisteredWishes = new List<CGuiInsceneWishes>(48);

	// ------------------------------------------

	static CGuiInsceneWishes CreateInsceneWish(object _NotUsed)
	{
		// Pool factory. It loads and instantiates the prefab for each new pool item and ignores
		// its parameter.
		GameObject prefab = (GameObject)Resources.Load("OverheadUI/Overhead_Wishes");

		GameObject newEntry = Instantiate(prefab) as GameObject;
		CGuiInsceneWishes insceneWish = newEntry.GetComponent<CGuiInsceneWishes>();
		CDralaviaDebug.Assert(insceneWish != null, "No CGuiInsceneWishes component on Overhead_Wish prefab");

		COverheadElement overheadElement = newEntry.GetComponent<COverheadElement>();
		CDralaviaDebug.Assert(overheadElement != null, "No COverheadElement component on Overhead_Wish prefab");

		// Registration with the main GUI happens only here, once per created instance; OnPoolGet
		// only reactivates the bubble and adds it to the registry.
		CMainGUI.Instance.AddOverheadElement(overheadElement);

		return insceneWish;
	}

	// ------------------------------------------

	public static void ClearStaticData()
	{
		// Only the pool is cleared here; ms_Products and ms_RegisteredWishes are left as they are.
		ms_WishBuilders.ClearPool();
	}

	// - ACCESSOR = -----------------------------

	public static COverheadElement GetPooledInsceneWishOverhead
	{
		// Callers receive the overhead element rather than this component; GetComponent finds it
		// on the same prefab root.
		get { return ms_WishBuilders.GetOrCreate().GetComponent<COverheadElement>(); }
	}

	// ---

	public static COverheadElement RePoolInsceneWishOverhead
	{
		// Write-only property that works as a return call: assigning an overhead element hands its
		// sibling CGuiInsceneWishes back to the pool.
		set { ms_WishBuilders.RePool(value.GetComponent<CGuiInsceneWishes>()); }
	}

	// - PUBLIC = -------------------------------

	public void OnPoolGet(object _Param)
	{
		// Registering the bubble puts it into UpdateSingleCall's refresh loop.
		AddToStatic(this);
		gameObject.SetActive(true);
	}

	// ------------------------------------------

	public void OnPoolRepool()
	{
		// Unregisters the bubble before hiding it so that a pooled, hidden bubble is no longer
		// refreshed.
		RemoveFromStatic(this);
		gameObject.SetActive(false);
	}

	// ------------------------------------------

	public void OnPoolDestroy()
	{
		RemoveFromStatic(this);
		Destroy(gameObject);
	}

	// - PRIVATE/PROTECTED = --------------------------------------------------------------------

	static void RemoveFromStatic(CGuiInsceneWishes obj)
	{
		ms_RegisteredWishes.Remove(obj);
	}

	static void AddToStatic(CGuiInsceneWishes obj)
	{
		// Prevents a bubble from appearing twice in the registry, which would refresh it twice per
		// call.
		if (ms_RegisteredWishes.Contains(obj))
			return;

		ms_RegisteredWishes.Add(obj);

	}

	// --------------------------------------------------------------------------------------

	void OnApplicationQuit()
	{
		// Every instance clears the shared registry on quit; the later clears find an empty list.
		ms_RegisteredWishes.Clear();
	}

	// - CLASS-MEMBER =======================================================================
	
	CGuiInsceneButtons m_InsceneButtons = null;
	
	/// <summary>
	/// Alternative buttons that SetButtonActive picks from the grantable flag and the wish kind;
	/// SetIsInvalid hides them all. Unassigned buttons are skipped everywhere.
	/// </summary>
	public Button		m_BtnAvailableBuilding = null;
	public Button		m_BtnNotAvailableBuilding = null;
	public Button		m_BtnAvailableProduct = null;
	public Button		m_BtnNotAvailableProduct = null;
	public Button		m_BtnBirthday = null;

	public Image		m_Icon = null;

	/// <summary>
	/// Can be false while a building button is shown, when SetButtonActive displays the wish as
	/// inactive.
	/// </summary>
	private bool		m_bWishIsGrantable = false;
	/// <summary>
	/// SetButtonActive sets this and SetIsInvalid clears it; the change from false to true calls
	/// the character's NotifyWishChanged.
	/// </summary>
	private bool		m_bValid = false;
    /// <summary>
    /// Init replaces this with the result of Clone() on the wish it is given; UpdateSingleCall
    /// reads only this field.
    /// </summary>
    protected CCharacterWish m_CharWish = CCharacterWish.EmptyWish();

	/// <summary>
	/// Reason the wish cannot be granted. Init resets it, and UpdateSingleCall resets it at the
	/// start of each bubble's pass.
	/// </summary>
	private CIngameError m_IngameError = CIngameError.NOERROR;

    // --------------------------------------------------------------------------------------

    public bool IsCurrentWishGrantable
	{
        get { return m_bWishIsGrantable; }
    }

	// --------------------------------------------------------------------------------------

    public bool IsValid
    {
        get { return m_bValid; }
    }
	
	// --------------------------------------------------------------------------------------

    public CIngameError GetIngameError()
	{
		return m_IngameError;
	}
	
	// --------------------------------------------------------------------------------------

	public void Awake()
	{
		// A missing CGuiInsceneButtons only logs a warning; every later use checks for null.
		m_InsceneButtons = gameObject.GetComponent<CGuiInsceneButtons>();
		if (m_InsceneButtons == null)
		{
			CDralaviaDebug.LogWarning("Overhead Wish does not define Component \"CGuiInsceneButtons\" in root!!!");
		}
	}

	// --------------------------------------------------------------------------------------

	public void Init(CCharacterWish _charWish)
	{
		// A null wish throws instead of leaving the bubble half set up.
		if (_charWish == null)
		{
			throw new GameConfigException("InSceneWish Init called with invalid charWish (null)!");
		}

		m_CharWish = _charWish.Clone();
		string iconName = "NOT_DEFINED";
		m_IngameError = CIngameError.NOERROR;

		// Each Init starts hidden and invalid, so the next SetButtonActive call notifies the
		// character again.
		SetIsInvalid();

		if (m_CharWish.IsWishValid)
		{
			iconName = m_CharWish.GetIconNameCore;
		}
		else
		{
			// An invalid wish takes the manager's icon for id -1.
			iconName = CCharacterWishManager.Instance.GetIconNameCore(-1);
		}

		// - we need to change the overhead name because this name is used as UiGroup  for fader initialization...
		gameObject.name = "Overhead_Wishes_" + iconName;

		// If no sprite is found, ExchangeImages returns early and the previous icon stays.
		ExchangeImages( CWishSpriteInfo.Instance.GetSpriteByName( iconName ) );
	}

    // --------------------------------------------------------------------------------------

    public void ExchangeImages( Sprite sprite )
    {
        if ( sprite == null || m_Icon == null)
        {
			return;
        }

		m_Icon.sprite = sprite;
	}

	// --------------------------------------------------------------------------------------

	internal void SetIsInvalid()
	{
		// Hides all five buttons and marks the element INVALID, the state Init starts from.
		if (m_BtnAvailableBuilding != null) m_BtnAvailableBuilding.gameObject.SetActive(false);
		if (m_BtnNotAvailableBuilding != null) m_BtnNotAvailableBuilding.gameObject.SetActive(false);
		if (m_BtnAvailableProduct != null) m_BtnAvailableProduct.gameObject.SetActive(false);
		if (m_BtnNotAvailableProduct != null) m_BtnNotAvailableProduct.gameObject.SetActive(false);
		if (m_BtnBirthday != null) m_BtnBirthday.gameObject.SetActive(false);
			
		if (m_InsceneButtons != null)
			m_InsceneButtons.ElementId = "INVALID";

		m_bWishIsGrantable = false;
		m_bValid = false;
	}

	// --------------------------------------------------------------------------------------

	internal void SetButtonActive(bool bActive, bool bIsBuildingWish, int wishId)
	{
        SetButtonActive(bActive, bIsBuildingWish, wishId, false);
    }

    // --------------------------------------------------------------------------------------

    internal void SetButtonActive(bool bActive, bool bIsBuildingWish, int wishId, bool _DisplayAsInactive)
	{
		// Example: SetButtonActive(true, true, id, true) sets grantable to false but still shows
		// the available-building button, switched to image 1, while ElementId becomes
		// claimValidWish.
		m_bWishIsGrantable = bActive;

        if (_DisplayAsInactive)
        {
            m_bWishIsGrantable = false;
        }
        
		// The birthday id shows only the birthday button and leaves the other four buttons as they
		// were.
		if (wishId == CCharacterWish.iBirthdayWishId)
		{
			if (m_BtnBirthday != null) m_BtnBirthday.gameObject.SetActive(true);
		}
		else
		{
			if (m_BtnAvailableBuilding != null)
			{ 
				m_BtnAvailableBuilding.gameObject.SetActive(bActive && bIsBuildingWish);

                CUGuiImageSwitcher l_ImageSwitcher = m_BtnAvailableBuilding.GetComponent<CUGuiImageSwitcher>();
                if( l_ImageSwitcher != null )
                {
                    l_ImageSwitcher.SwitchImage(_DisplayAsInactive ? 1 : 0);
                }
			}
			
			if (m_BtnNotAvailableBuilding  != null) m_BtnNotAvailableBuilding.gameObject.SetActive(!bActive  && bIsBuildingWish);
			
			if (m_BtnAvailableProduct != null) m_BtnAvailableProduct.gameObject.SetActive(bActive && !bIsBuildingWish);
			if (m_BtnNotAvailableProduct != null) m_BtnNotAvailableProduct.gameObject.SetActive(!bActive && !bIsBuildingWish);
			if (m_BtnBirthday != null) m_BtnBirthday.gameObject.SetActive(false);
		}

		// ElementId follows bActive alone, not _DisplayAsInactive.
		if (m_InsceneButtons != null)
			m_InsceneButtons.ElementId = (bActive == false) ? "claimInvalidWish" : "claimValidWish";

		// Notifies the character only on the change from invalid to valid, not on every refresh.
		if (!m_bValid)
		{
            m_CharWish.Char.NotifyWishChanged ();
        }

		m_bValid = true;
	}

	// --------------------------------------------------------------------------------------

	public void Update()
	{
	}

	// --------------------------------------------------------------------------------------
	
	#pragma warning disable 1685
	private static void GenerateProductList( CEntityBuildingFactory factory )
	{
		// For each used product slot, converts the factory's description id and its product into a
		// wish id. The manager returns -1 when no wish matches, and such ids are dropped, as are
		// duplicates.
		factory.GetSlotManager().ForeachSlot( CRTypes.ESlotType.PRODUCT, 
		( CSlotBase slot ) => 
		{
			CSlotProduct productSlot = slot as CSlotProduct;
			if( productSlot != null && slot.IsUsed )
			{
				int productid = CCharacterWishManager.Instance.CalcProductId( factory.DescriptionContainer.Id, productSlot.Product );
				if( productid != -1 )
				{
					if( !ms_Products.Contains( productid ) )
					{
						ms_Products.Add( productid );
					}
				}
			}
		});
	}
	#pragma warning restore 1685
	
	// --------------------------------------------------------------------------------------
	
	public static bool HasProduct( int _wishId )
	{
		// Reflects the product list from the last UpdateSingleCall.
		return ms_Products.Contains( _wishId );
	}

	// --------------------------------------------------------------------------------------

	public static void UpdateSingleCall()
	{
		// Rebuilt on every call so that products stopped since the last call drop out.
		ms_Products.Clear();

		// Core counts cover adult, non-retired horses that pass the age and birthday test. The
		// plain counts keep only those with an inactive, unlinked wish. The StrokeMeadow variants
		// count ponies only.
		int numCombinedWishUsableHorses = 0;
		int numCombinedWishUsableHorsesStrokeMeadow = 0;
		int numCombinedWishUsableHorsesCore = 0;
		int numCombinedWishUsableHorsesStrokeMeadowCore = 0;
		
		CCharacterManager.Instance.ForeachCharacter<CEntityHorse>(
		(CEntityHorse horse) =>
		{
			if (!horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL) &&
				!horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER))
			{
				// Example: with a maximum group of 5, a group-4 horse that has a virtual birthday
				// wish gives 4+1<5 false and !IsVirtualBirthdayWish false, so it is not counted;
				// the same horse without that wish is counted.
				if ((horse.GetAgingGroup() + 1) < CStaticDataManager.Instance.GetHorseParamManager().GetMaxHourseAgeGroup() || !horse.IsVirtualBirthdayWish)
				{
					++numCombinedWishUsableHorsesCore;
					if (horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PONY))
					{
						++numCombinedWishUsableHorsesStrokeMeadowCore;
					}
					
					if (horse.WishInactive && horse.WishLinkUID < 0)
					{
						++numCombinedWishUsableHorses;
						if (horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PONY))
						{
							++numCombinedWishUsableHorsesStrokeMeadow;
						}
					}
				}
			}
		} );
		
		// Factories must fill ms_Products before the loop, because the production branch reads it.
		CEntityManager.Instance.ForEachEntityOfType<CEntityBuildingFactory>(GenerateProductList);
		foreach (CGuiInsceneWishes wish in ms_RegisteredWishes)
		{
			wish.m_IngameError = CIngameError.NOERROR;
			// Wishes with id -1 are skipped, so their bubbles keep the state left by Init or by
			// earlier calls.
			if (wish.m_CharWish.WishId != -1)
			{
				if (wish.m_CharWish.IsWishProductionCore)
				{
					// Virtual birthday wishes go through the building check even when no product
					// matches, and they show with bIsBuildingWish set to true.
					if (ms_Products.Contains( wish.m_CharWish.WishId ) || wish.m_CharWish.IsVirtualBirthdayWish )
					{
						if( wish.m_CharWish.IsVirtualBirthdayWish )
						{
							bool bIsGrantable = false;
							wish.m_IngameError = CCharacterWishManager.Instance.CanRecieveBuildingWishActionCore( wish.m_CharWish );
							if( wish.m_IngameError.IsSuccessed )
							{
								bIsGrantable = true;
							}
							wish.SetButtonActive( bIsGrantable, true, wish.m_CharWish.WishId );
						}
						else
						{
							wish.SetButtonActive( true, false, wish.m_CharWish.WishId );
						}
					}
					else
					{
						// No product is being made, so the code looks for a building. When none is
						// found, filterIsCountAll chooses between in-construction and no-building,
						// and each candidate error passes through OverrideByHigherPriority.
						bool filterIsCountAll = false;
						if (CCharacterWishManager.Instance.HasBuidlingForWishActionCore(wish.m_CharWish, out filterIsCountAll) == false)
						{
							if (filterIsCountAll == true)
							{
								wish.m_IngameError.OverrideByHigherPriority(new CIngameError(EIngameError.BLD_IN_CONSTRUCTION, wish.m_CharWish.WishId));
							}
							else
							{
								wish.m_IngameError.OverrideByHigherPriority(new CIngameError(EIngameError.NO_BUILDING_AVAILABLE, wish.m_CharWish.WishId));
							}
						}

						wish.m_IngameError.OverrideByHigherPriority(new CIngameError(EIngameError.PRODUCT_NOT_AVAILABLE, wish.m_CharWish.WishId));
						wish.SetButtonActive( false, false, wish.m_CharWish.WishId );
					}
				}
				else if (wish.m_CharWish.IsWishBuildingCore)
				{
					// Departure wishes are always shown as grantable building wishes.
					if (wish.m_CharWish.IsWishDepature)
					{
						wish.SetButtonActive( true, true, wish.m_CharWish.WishId );
					}
					else
					{
						bool bIsGrantable = false;
						bool bIsInactive = false;

						wish.m_IngameError = CCharacterWishManager.Instance.CanRecieveBuildingWishActionCore( wish.m_CharWish );
						if( wish.m_IngameError.IsSuccessed )
						{
							bIsGrantable = true;
						}
						
						// Wishes for a human with a horse also need a horse. When no horse
						// qualifies at all, the wish is not grantable and gets an error. When
						// horses qualify but none has a free, unlinked wish, it stays grantable
						// but is displayed inactive.
						if (wish.m_CharWish.IsWishSpecialHumanWithHorse)
						{
							if (wish.m_CharWish.IsStrokeMeadowWish)
							{
								if (numCombinedWishUsableHorsesStrokeMeadowCore == 0)
								{
									bIsGrantable = false;
									wish.m_IngameError = new CIngameError(EIngameError.NO_PONY_STROKE_AVAILABLE, wish.m_CharWish.WishId);
									}
								else if (numCombinedWishUsableHorsesStrokeMeadow == 0)
								{
									bIsInactive = true;
								}
							}
							else if( wish.m_CharWish.CheckIsSpecialLodgeHomeWish )
							{
								// Lodge-home wishes need an adult, non-retired horse that matches
								// the human's preference. The loop cannot break, so the flag skips
								// the remaining horses once a match is found.
								bool bFoundMatchingHorse = false;
								if(numCombinedWishUsableHorsesCore > 0)
								{
									CCharacterManager.Instance.ForeachCharacter
									<CEntityHorse>((CEntityHorse _horse) => 
									{
										if(!bFoundMatchingHorse)
										{
											if(!_horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL) &&
												!_horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER))
											{
												// Casts the wish's character to CEntityHuman; this
												// branch therefore expects a human character.
												if (((CEntityHuman)wish.m_CharWish.Char).CheckPreferedHorseMatch(_horse, false).IsSuccessed == true)
												{
													bFoundMatchingHorse = true;
												}
											}
										}
									});
								}
								
								if(!bFoundMatchingHorse)
								{
									bIsGrantable = false;
									wish.m_IngameError = new CIngameError(EIngameError.NO_PREFERED_HORSE_AVAILABLE, wish.m_CharWish.WishId);
								}
								else if(numCombinedWishUsableHorses == 0)
								{
									bIsInactive = true;
								}
							}
							else if (numCombinedWishUsableHorsesCore == 0)
							{
								bIsGrantable = false;
								wish.m_IngameError = new CIngameError(EIngameError.NO_NORMAL_HORSE_AVAILABLE, wish.m_CharWish.WishId);

							}
							else if (numCombinedWishUsableHorses == 0)
							{
								bIsInactive = true;
							}
						}

						// bIsInactive reaches SetButtonActive as _DisplayAsInactive, which greys
						// the available button and clears the grantable flag.
						wish.SetButtonActive( bIsGrantable, true, wish.m_CharWish.WishId, bIsInactive );
					}
				}
				else
				{
					// Wishes that are neither production nor building wishes are hidden and marked
					// invalid.
					wish.SetIsInvalid();
				}
			}
		}
	}
}
