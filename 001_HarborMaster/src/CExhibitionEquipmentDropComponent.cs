/*
 * Shows what sits in the equipment menu's drop slot. For the horse category it is a 3D horse model
 * placed under a root transform; for other categories it is the sprite of the item equipped in the
 * matching slot. When nothing is assigned, a placeholder sprite looked up by the category's enum
 * name is shown instead. The owning menu calls UpdateVisuals after each category change, drop or
 * purchase. The horse model is created and destroyed through the setup data shared with the menu
 * and the win-chance bar.
 */
using UnityEngine;
using UnityEngine.UI;

using Dralavia.Utils;
using HarborMaster.KPI;

using HorseFarm.Exhibitions;

public class CExhibitionEquipmentDropComponent : CGuiLogicComponent
{
    //---------------------------------------------------------------
	// Public Interface
			
	public CExhibitionEquipmentDropComponent(CExhibitionSetupData _SetupData)
    {
        m_SetupData = _SetupData;
    }

    /// <summary>
    /// Casts GuiLogic with 'as', so this is null unless the owning logic is a
    /// CExhibitionEquipmentMenu; UpdateVisuals and UpdateGuiForItem use it without a check.
    /// </summary>
    public CExhibitionEquipmentMenu EquipmentMenu
    {
        get { return GuiLogic as CExhibitionEquipmentMenu; }
    }
    //---------------------------------------------------------------
	// CGuiLogicComponent overrides
	
	protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        m_slotIcon = FindElement<Image>("Slot_icon");
        m_HorseRoot = FindElement<Transform>("HorseRoot");
        
        // The placeholder store sits on the same GameObject as the slot icon, so the icon element
        // must carry a CSpriteRefStorage.
        m_placeholderIconStore = m_slotIcon.GetComponent<CSpriteRefStorage>();
    }
	
	protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }

    //---------------------------------------------------------------
	// Internal	
	
	public void UpdateVisuals()
    {
        // Only one of the two visuals is ever left active: the horse path hides the icon, and the
        // item path hides the horse root.
        if (EquipmentMenu.CurrentCategory == EExhibitionAssignCategory.HORSE)
        {
            UpdateGuiForHorse();
        }
        else
        {
            UpdateGuiForItem();
        }
    }

    private void UpdateGuiForHorse()
    {
        // When the setup data yields no horse, the else branch hides the horse root and shows the
        // HORSE placeholder sprite.
        CVisualCharacter horse = m_SetupData.GetOrCreateVisualHorse();
        if (horse != null)
        {
            m_slotIcon.gameObject.SetActive(false);
            // Reparents without keeping world position, then resets the local transform so the
            // model sits at the root's origin at unit scale, whatever its earlier parent was.
            horse.transform.SetParent(m_HorseRoot, false);
            horse.transform.localPosition = Vector3.zero;
            horse.transform.localScale = new Vector3(1, 1, 1);
            horse.transform.localRotation = Quaternion.identity;
            m_HorseRoot.gameObject.SetActive(true);
        }
        else
        {
            m_HorseRoot.gameObject.SetActive(false);
            m_slotIcon.gameObject.SetActive(true);
            m_slotIcon.sprite = m_placeholderIconStore.GetSprite(EExhibitionAssignCategory.HORSE.ToString());
        }
    }
    
    private void UpdateGuiForItem()
    {
        // The model is destroyed on leaving the horse category, so a later horse refresh builds it
        // again through GetOrCreateVisualHorse.
        m_SetupData.DestroyVisualHorse();

        m_HorseRoot.gameObject.SetActive(false);

        // The mapping throws for categories without an equip slot, such as HORSE; this path is
        // reached only for non-horse categories.
        EExhibitionItemEquipSlot slot = CExhibitionEquipmentMenu.GetItemEquipSlotByAssignCategory(EquipmentMenu.CurrentCategory);
        int itemId = EquipmentMenu.ExhibitionLink.GetItemInSlot(slot);
        // The link reports -1 for an empty slot, and that value selects the placeholder.
        if(itemId != -1)
        {
            CExhibitionItemDescription itemDesc = CDescriptionRegistry.Instance.GetExhibitionItemDescription(itemId);
            m_slotIcon.sprite = CExhibitionItemSpriteInfo.GetInstance().GetExhibitionItemSprite(itemDesc.Spritename);
        }
        else
        {
            // The placeholder key is the category's enum name, so SADDLE looks up "SADDLE".
            m_slotIcon.sprite = m_placeholderIconStore.GetSprite(EquipmentMenu.CurrentCategory.ToString());
        }
        m_slotIcon.gameObject.SetActive(true);
    }
		
	//---------------------------------------------------------------
	// Members

    private CExhibitionSetupData m_SetupData = null;
	private CSpriteRefStorage m_placeholderIconStore = null;
    private Image m_slotIcon = null;
    private Transform m_HorseRoot = null;
};
