using UnityEngine;

/// <summary>
/// Applies a horse outfit to the horse model: shows the mane object of the outfit's mane form and
/// scales the model to the outfit's size (unless FixedScale keeps it at its prefab scale).
/// Coat and pattern colours are materials, which this stand-in does not render.
/// </summary>
public class CVisualHorseOutfitAssigner : MonoBehaviour
{
    public Transform m_ScaleObject;
    public GameObject m_BaseHorse;
    public GameObject m_ManeIro;
    public GameObject m_ManeMiddle;
    public GameObject m_ManeSpikes;
    public GameObject m_ManePonyHair;

    [SerializeField]
    private CVisualHorseOutfit m_Outfit = new CVisualHorseOutfit();

    private bool m_bFixedScale = false;

    public bool FixedScale
    {
        get { return m_bFixedScale; }
        set { m_bFixedScale = value; }
    }

    /// <summary>
    /// Setting an outfit applies it at once.
    /// </summary>
    public CVisualHorseOutfit Outfit
    {
        get { return m_Outfit; }
        set { AssignOutfit(value, false); }
    }

    void Start()
    {
        CVisualCharacter visual = GetComponent<CVisualCharacter>();
        if (visual != null)
        {
            visual.NotifyOutfitAssignerReady();
        }
    }

    /// <summary>
    /// Links the assigner to its horse. An outfit without a breed takes the breed of the horse's
    /// description.
    /// </summary>
    public void SetupParent(CEntityHorse _horse)
    {
        if (_horse != null && m_Outfit.m_HorseType == CRTypes.EHorseType.NONE)
        {
            CEntityDescriptionCharacter desc = _horse.DescriptionContainer.CharacterDescription;
            if (desc != null)
            {
                m_Outfit.m_HorseType = desc.m_eHorseType;
            }
        }
        AssignOutfit(m_Outfit, true);
    }

    /// <summary>
    /// Makes _outfit the current outfit and applies it. Without _bForce an outfit equal to the
    /// current one is not applied again.
    /// </summary>
    public void AssignOutfit(CVisualHorseOutfit _outfit, bool _bForce)
    {
        if (_outfit == null)
        {
            return;
        }
        bool bChanged = _outfit != m_Outfit && !_outfit.IsRenderShotEquals(m_Outfit);
        m_Outfit = _outfit;
        if (!bChanged && !_bForce)
        {
            return;
        }

        SetManeVisible(m_ManeIro, m_Outfit.m_Mane == VisualHorseMane.IRO);
        SetManeVisible(m_ManeMiddle, m_Outfit.m_Mane == VisualHorseMane.MIDDLE);
        SetManeVisible(m_ManeSpikes, m_Outfit.m_Mane == VisualHorseMane.SPIKES);
        SetManeVisible(m_ManePonyHair, m_Outfit.m_Mane == VisualHorseMane.PONYHAIR);

        if (m_ScaleObject != null)
        {
            float fScale = m_bFixedScale ? 1.0f : GetSizeScale(m_Outfit.m_Size);
            m_ScaleObject.localScale = new Vector3(fScale, fScale, fScale);
        }
    }

    private static void SetManeVisible(GameObject _mane, bool _bVisible)
    {
        if (_mane != null)
        {
            _mane.SetActive(_bVisible);
        }
    }

    /// <summary>
    /// Model scale per size; an unset size keeps the prefab scale.
    /// </summary>
    private static float GetSizeScale(VisualHorseSize _size)
    {
        switch (_size)
        {
            case VisualHorseSize.PONY:   return 0.8f;
            case VisualHorseSize.SMALL:  return 0.9f;
            case VisualHorseSize.LARGE:  return 1.1f;
            default:                     return 1.0f;
        }
    }
}
