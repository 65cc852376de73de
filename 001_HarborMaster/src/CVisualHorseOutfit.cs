using System;

/// <summary>
/// The look of a horse: breed, size, coat, mane and pattern. EMPTY (or NONE for the breed) means
/// not set; AssignEmptyFromDefault fills such fields from a default outfit. The outfit is saved in
/// the character's user data under "o" as the string OutfitToString writes.
/// </summary>
[Serializable]
public class CVisualHorseOutfit
{
    private const string USERDATA_KEY = "o";

    public CRTypes.EHorseType m_HorseType = CRTypes.EHorseType.NONE;
    public VisualHorseSize m_Size = VisualHorseSize.EMPTY;
    public VisualHorseMainColor m_MainColor = VisualHorseMainColor.EMPTY;
    public VisualHorseMane m_Mane = VisualHorseMane.EMPTY;
    public VisualHorseManeColor m_ManeColor = VisualHorseManeColor.EMPTY;
    public VisualHorsePattern m_Pattern = VisualHorsePattern.EMPTY;
    public VisualHorsePatternColor m_PatternColor = VisualHorsePatternColor.EMPTY;

    public CVisualHorseOutfit Clone()
    {
        return (CVisualHorseOutfit)MemberwiseClone();
    }

    /// <summary>
    /// Fields left unset take the default's value; fields already set stay.
    /// </summary>
    public void AssignEmptyFromDefault(CVisualHorseOutfit _default)
    {
        if (_default == null)
        {
            return;
        }
        if (m_HorseType == CRTypes.EHorseType.NONE) m_HorseType = _default.m_HorseType;
        if (m_Size == VisualHorseSize.EMPTY) m_Size = _default.m_Size;
        if (m_MainColor == VisualHorseMainColor.EMPTY) m_MainColor = _default.m_MainColor;
        if (m_Mane == VisualHorseMane.EMPTY) m_Mane = _default.m_Mane;
        if (m_ManeColor == VisualHorseManeColor.EMPTY) m_ManeColor = _default.m_ManeColor;
        if (m_Pattern == VisualHorsePattern.EMPTY) m_Pattern = _default.m_Pattern;
        if (m_PatternColor == VisualHorsePatternColor.EMPTY) m_PatternColor = _default.m_PatternColor;
    }

    /// <summary>
    /// Two outfits give the same render shot when every visible field matches.
    /// </summary>
    public bool IsRenderShotEquals(CVisualHorseOutfit _other)
    {
        if (_other == null)
        {
            return false;
        }
        return m_HorseType == _other.m_HorseType
            && m_Size == _other.m_Size
            && m_MainColor == _other.m_MainColor
            && m_Mane == _other.m_Mane
            && m_ManeColor == _other.m_ManeColor
            && m_Pattern == _other.m_Pattern
            && m_PatternColor == _other.m_PatternColor;
    }

    /// <summary>
    /// The fields as numbers, separated by ';', in declaration order; e.g. "3;2;0;1;0;0;1".
    /// </summary>
    public string OutfitToString()
    {
        return string.Join(";", new string[] {
            ((int)m_HorseType).ToString(),
            ((int)m_Size).ToString(),
            ((int)m_MainColor).ToString(),
            ((int)m_Mane).ToString(),
            ((int)m_ManeColor).ToString(),
            ((int)m_Pattern).ToString(),
            ((int)m_PatternColor).ToString() });
    }

    /// <summary>
    /// Reads a string written by OutfitToString. A malformed string leaves the outfit unchanged
    /// and returns false.
    /// </summary>
    private bool OutfitFromString(string _outfit)
    {
        if (string.IsNullOrEmpty(_outfit))
        {
            return false;
        }
        string[] parts = _outfit.Split(';');
        int[] values = new int[7];
        if (parts.Length != values.Length)
        {
            return false;
        }
        for (int i = 0; i < values.Length; i++)
        {
            if (!int.TryParse(parts[i], out values[i]))
            {
                return false;
            }
        }
        m_HorseType = (CRTypes.EHorseType)values[0];
        m_Size = (VisualHorseSize)values[1];
        m_MainColor = (VisualHorseMainColor)values[2];
        m_Mane = (VisualHorseMane)values[3];
        m_ManeColor = (VisualHorseManeColor)values[4];
        m_Pattern = (VisualHorsePattern)values[5];
        m_PatternColor = (VisualHorsePatternColor)values[6];
        return true;
    }

    public void Serialize(CSerializedCharacter _data)
    {
        _data.m_UserData.SetUserData(USERDATA_KEY, OutfitToString());
    }

    /// <summary>
    /// A save without an outfit leaves every field unset; a broken one is logged with the horse's
    /// uid (-1 when there is no entity) and also leaves the outfit unset.
    /// </summary>
    public void Deserialize(CSerializedCharacter _data, int _uid)
    {
        string outfit = _data.m_UserData.GetUserData(USERDATA_KEY, string.Empty);
        if (!string.IsNullOrEmpty(outfit) && !OutfitFromString(outfit))
        {
            CDralaviaDebug.LogError("Invalid horse outfit '" + outfit + "' for horse " + _uid);
        }
    }

    public override string ToString()
    {
        return OutfitToString();
    }
}
