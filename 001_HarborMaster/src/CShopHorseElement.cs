/*
 * Drives one instantiated shop horse card. Init looks up the child widgets by name once and keeps
 * them in fields; the setters then change sprites, texts, switcher images and visibility through
 * those stored references, so Init must be called before any setter. SetProperties fills up to
 * three skill icon slots and one row per attribute flag. SetCosts adds cost icons and shows the
 * shine effects when premium RC currency is part of the price.
 */
using CCMonoBehaviour;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a single Stallion or Racehorse element, as it's usually a prefab that is instantiated multiple times at once.
/// For example, this could be used as a model for the race horses, the line-up of available stallions overwiew, ...
/// </summary>
public class CShopHorseElement
{
    public GameObject RootObject;
    public GameObject selected;
    public Button btn;
    private Image m_horseImage;
    private Image m_ImgGender,m_ImgAge;
    private Text m_TxtRaceName;
    private Text m_LevelText;
    private Image m_NewIcon;

    RectTransform m_skillsRoot;
    RectTransform m_attribsRoot;
    RectTransform m_costsRoot;

    GameObject m_Block;
    Text m_BlockText;

    public void Init(GameObject obj)
    {
        RootObject = obj;
        m_horseImage = obj.gameObject.FindScript<Image>("img_Horse", true);

        btn = obj.gameObject.FindScript<Button>("btn_Horse", true);
        m_ImgGender = obj.gameObject.FindScript<Image>("Gender", true);
        m_ImgAge = obj.FindScript<Image>("Age", true);
        m_TxtRaceName = obj.FindScript<Text>("txt_RASSE", true);
        m_LevelText = obj.FindScript<Text>("txt_LVL", true);
        m_NewIcon = obj.FindScript<Image>("Icon_NEW", true);

        m_skillsRoot = obj.FindScript<RectTransform>("Skills", true);
        m_attribsRoot = obj.FindScript<RectTransform>("Attributes", true);
        m_costsRoot = obj.FindScript<RectTransform>("CostList", true);

        // The selection highlight starts hidden.
        selected = obj.FindScript<RectTransform>("Selected", true).gameObject;
        selected.SetActive(false);

        m_Block = obj.FindScript<RectTransform>("Block", true).gameObject;
        m_BlockText = m_Block.FindScript<Text>("Text", true);
    }

    public void SetHorseSprite(Sprite _sprite)
    {
        m_horseImage.sprite = _sprite;
    }

    public void SetBlocked(bool _blocked)
    {
        // Blocking hides the Data child and the optional drag arrow while keeping the button
        // clickable. Unblocking only hides the block overlay and does not bring back Data or the
        // arrow.
        if (_blocked)
        {
            m_Block.SetActive(true);
            RootObject.FindScript<RectTransform>("Data", true).gameObject.SetActive(false);
            btn.interactable = true;
            Image _arrow = RootObject.gameObject.FindScript<Image>("Arrow_Drag");
            if (_arrow != null) _arrow.enabled = false;
        }
        else
        {
            m_Block.SetActive(false);
        }
    }

    public void SetBlockedText(string _text)
    {
        m_BlockText.text = _text;
    }

    public void SetRaceText(string _text)
    {
        m_TxtRaceName.text = _text;
    }

    public void SetGender(bool _isFemale)
    {
        // Switcher index 1 shows the female image and index 0 the male one.
        m_ImgGender.GetComponentInChildren<CUGuiImageSwitcher>().SwitchImage(_isFemale ? 1 : 0);
    }

    public void SetAge(int _age)
    {
        // The age is used directly as the switcher image index.
        m_ImgAge.GetComponentInChildren<CUGuiImageSwitcher>().SwitchImage(_age);
    }

    public void SetLevel(int _level)
    {
        m_LevelText.text = _level.ToString();
    }

    public void SetNewIconVisible(bool _bVisible)
    {
        m_NewIcon.gameObject.SetActive(_bVisible);
    }

    public void SetSkillsVisible(bool _bVisible)
    {
        m_skillsRoot.gameObject.SetActive(_bVisible);
    }

    public void SetAttributesVisible(bool _bVisible)
    {
        m_attribsRoot.gameObject.SetActive(_bVisible);
    }

    public void SetCostsVisible(bool _bVisible)
    {
        m_costsRoot.gameObject.SetActive(_bVisible);
    }

    /// <param name="_properies">The entity's properties, relevant to fetch: face icons and 4 attributes</param>
    public void SetProperties(CHorseProperty _properies)
    {
        int _spotIdx = 0;

        // Enum.GetValues yields the members sorted by value, so the slots fill in that order.
        foreach (CRTypes.EHorseProperty _property in System.Enum.GetValues(typeof(CRTypes.EHorseProperty)))
        {
            // Skips the combined Skill_All mask itself and every value that shares no bit with it,
            // leaving only the individual skill flags.
            if (System.Convert.ToInt32(_property) == (int)CRTypes.EHorseProperty.Skill_All)
                continue;
            if ((System.Convert.ToInt32(_property) & (int)CRTypes.EHorseProperty.Skill_All) <= 0)
                continue;
            if (!_properies.CheckFlag(_property))
                continue;
            // Once all three slots are used, any further flags are ignored.
            if (_spotIdx >= 3)
                continue; // only 3 icon spots

            _spotIdx++; //spot index  range  1 .. 3
            GameObject _skillParent = RootObject.FindScript<RectTransform>("Skill_" + _spotIdx, true).gameObject;
            _skillParent.SetActive(true);
            _skillParent.GetComponentInChildren<CUGuiImageSwitcher>().SwitchImage(CHorseParamManager.GetPropertyIdx(_property));
        }
        // disable unused property holders : empty ovals
        for (int _i = _spotIdx; _i < 3; _i++)
        {
            GameObject _skillParentDisabling = RootObject.FindScript<RectTransform>("Skill_" + (_i + 1)).gameObject;
            _skillParentDisabling.SetActive(false);
        }

        // now handle attributes data 
        int _attributeSpot = 0;
        foreach (CRTypes.EHorseProperty _v in System.Enum.GetValues(typeof(CRTypes.EHorseProperty)))
        {
            // Applies the same mask filtering as for skills, using Attribute_All. Every attribute
            // flag gets the next Attrib_ row, whether or not the horse has it.
            if (System.Convert.ToInt32(_v) == (int)CRTypes.EHorseProperty.Attribute_All)
                continue;
            if ((System.Convert.ToInt32(_v) & (int)CRTypes.EHorseProperty.Attribute_All) <= 0)
                continue;
            _attributeSpot++;

            GameObject _attributesParent = RootObject.FindScript<RectTransform>("Attrib_" + _attributeSpot).gameObject;

            Image _sqr = _attributesParent.FindScript<Image>("Square_HauptAttribute");
            // The highlight square marks the attributes the horse has.
            _sqr.gameObject.SetActive(_properies.CheckFlag(_v));

            Text _txtSkillVal = _attributesParent.FindScript<Text>("txt_SKILL");
            // Clamped between 0 and MaxHorseSkillValue from static data, then truncated: 7.8 shows
            // as 7, and a negative value shows as 0.
            float _attributeValue = Mathf.Clamp(_properies.GetAttributeValue(_v), 0, CStaticDataManager.Instance.GetInt("MaxHorseSkillValue"));
            _txtSkillVal.text = ((int) _attributeValue).ToString();
        }
	}

    /// <param name="_costs">A resource table with _costs relevant to fetch: resource icon + needed amount.</param>
    public void SetCosts(CResourceTable _costs)
    {
        CGuiResourceList _list = RootObject.FindScript<CGuiResourceList>("CostList", true);
        CResourceTable _table = _costs;
        // A null table adds no icons, and rows with a zero or negative amount are skipped.
        if (_table != null)
        {
            for (int _r = 0; _r < _table.GetNumRows(); ++_r)
            {
                CResourceTable.CTableRow _row = _table.GetRow(_r);
                if (_row.amount <= 0)
                    continue;
                _list.AddResourceIcon(_row);
            }
        }

        RectTransform _shine = RootObject.FindScript<RectTransform>("Glossy_Glitter");
        RectTransform _shine2 = RootObject.FindScript<RectTransform>("shine");
        var _row1 = _costs != null ? _costs.GetRowByType(CRTypes.EResourceType.RC) : null;
        // The price counts as premium when the table has an RC row with a positive amount. With
        // null costs, both shine objects are hidden.
        bool _isPremiumCosts = (_row1 != null && _row1.amount > 0);
        // Either shine object may be absent from the prefab, so each one is checked.
        if (_shine != null)
        {
            _shine.gameObject.SetActive(_isPremiumCosts);
        }
        if (_shine2 != null)
        {
            _shine2.gameObject.SetActive(_isPremiumCosts);
        }
    }
}
