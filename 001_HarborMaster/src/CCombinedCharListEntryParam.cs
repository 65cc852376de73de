/*
 * Holds the data for one character list row, which is either a customer reception slot or a
 * personal character description. InitCustomerEntry and InitPersonalEntry each overwrite every
 * field except the precache flag and clear the other kind's reference. IsCustomer and IsPersonal
 * only test which reference is set, so they are never both true after an init. InitPrecache only
 * sets a flag, which lets Configure accept the param with neither kind set.
 */
using HarborMaster;
using System;

public class CCombinedCharListEntryParam
{
    private bool m_bPrecacheInit;
    /// <summary>
    /// Stays -1 until one of the Init methods supplies an id.
    /// </summary>
    private int m_iPrefixId = -1;
    private CSlotHuman m_SlotHuman;
    private CEntityDescriptionCharacter m_Desc;
    private bool m_bForGarage;
    private int m_iStickerValue;

    public CCombinedCharListEntryParam()
    {
    }

    public bool IsPrecacheInit
    {
        get
        {
            return this.m_bPrecacheInit;
        }
    }

    public CEntityDescriptionCharacter Description
    {
        get
        {
            return this.m_Desc;
        }
    }

    public CSlotHuman SlotHuman
    {
        get
        {
            return this.m_SlotHuman;
        }
    }

    public bool IsForGarage
    {
        get
        {
            return this.m_bForGarage;
        }
    }

    public int PrefixId
    {
        get
        {
            return this.m_iPrefixId;
        }
    }

    public bool IsCustomer
    {
        get
        {
            return this.m_SlotHuman != null;
        }
    }

    public bool IsPersonal
    {
        get
        {
            return this.m_Desc != null;
        }
    }

    public int StickerValue
    {
        get
        {
            return this.m_iStickerValue;
        }
    }

    public void InitPrecache()
    {
        this.m_bPrecacheInit = true;
    }

    /// <summary>
    /// A null slot throws. The garage flag and sticker are zeroed, since the entry reads them only
    /// on personal rows.
    /// </summary>
    public void InitCustomerEntry(CSlotHuman _slotHuman, int _prefixId)
    {
        if (_slotHuman == null)
        {
            throw new GameConfigException("Customer Entry Creation Failed while Given HumanSlot is null!");
        }
        this.m_Desc = null;
        this.m_SlotHuman = _slotHuman;
        this.m_bForGarage = false;
        this.m_iPrefixId = _prefixId;
        this.m_iStickerValue = 0;
    }

    public void InitPersonalEntry(CEntityDescriptionCharacter _Desc, int _prefixId, int _stickerValue, bool _bForGarage)
    {
        if (_Desc == null)
        {
            throw new GameConfigException("PersonalEntry Creation Failed while unexpected given Description Type (expect 'CEntityDescriptionCharacter')!");
        }
        this.m_Desc = _Desc;
        this.m_SlotHuman = null;
        this.m_bForGarage = _bForGarage;
        this.m_iPrefixId = _prefixId;
        this.m_iStickerValue = _stickerValue;
        // Garage entries never carry a sticker: e.g. a _stickerValue of 10 with _bForGarage true
        // is stored as 0, so no discount badge appears.
        if (this.m_bForGarage)
        {
            this.m_iStickerValue = 0;
        }
    }
}
