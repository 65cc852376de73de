/*
 * Stores a horse's 32-bit property flag mask and a float array with one value per attribute. Both
 * arrays can be reached by index or by property enum, using CHorseParamManager.GetAttributeIdx for
 * the enum form. Every index is bounds-checked, and every setter clamps into
 * 0..MaxHorseSkillValue, read from CStaticDataManager. Serialize writes the mask as "pf" set to
 * "x" plus eight hex digits, and each attribute under "a0", "a1" and so on. Deserialize reads the
 * same keys back and parses the mask through SetPropertyFlagsFromString.
 */
using UnityEngine;
using System;
using Dralavia;

public class CHorseProperty
{
  /// <summary>
  /// Bit mask of CRTypes.EHorseProperty values; SetFlag ORs in the enum's integer value, so an enum
  /// value with several bits sets all of them.
  /// </summary>
  public int m_uiPropertyFlags = 0;

  //32Bit Flags Property

  public CHorseProperty()
  {
  }

  public bool CheckFlag(CRTypes.EHorseProperty _property)
  {
    return (m_uiPropertyFlags & (int)_property) != 0;
  }

  /// <summary>
  /// True when any bit of _flags is also set, not only when all are: a mask of 0x5 with _flags 0x6
  /// shares 0x4, so the result is true.
  /// </summary>
  public bool CheckFlagsMatch(int _flags)
  {
    return (m_uiPropertyFlags & (int)_flags) != 0;
  }

  public void SetFlag(CRTypes.EHorseProperty _prop)
  {
    m_uiPropertyFlags |= (int)_prop;
  }

  public void ResetFlag(CRTypes.EHorseProperty _prop)
  {
    m_uiPropertyFlags &= ~(int)_prop;
  }


  /// <summary>
  /// Sized once at construction from the attribute count; the by-index and by-enum accessors all
  /// share this array.
  /// </summary>
  public float[] m_fAttribValues = new float[CHorseParamManager.GetNumAttributes()];
  public bool IsTrainableAttributeValue(int _idx)
  {
    if (_idx < 0 || _idx >= m_fAttribValues.Length)
      return false;

    // Trainable means strictly below the maximum; an index outside the array reports false rather
    // than throwing.
    return m_fAttribValues[_idx] < CStaticDataManager.Instance.GetInt("MaxHorseSkillValue");
  }
  public float GetAttributeValue(int _idx)
  {
    if (_idx < 0 || _idx >= m_fAttribValues.Length)
      return 0;

    return m_fAttribValues[_idx];
  }
  public void SetAttributeValue(int _idx, float value)
  {
    if (_idx < 0 || _idx >= m_fAttribValues.Length)
      return;

    m_fAttribValues[_idx] = Mathf.Clamp(value, 0, CStaticDataManager.Instance.GetInt("MaxHorseSkillValue")); //Max Value for Attributes
  }


  public bool IsTrainableAttributeValue(CRTypes.EHorseProperty _attrib)
  {
    int idx = CHorseParamManager.GetAttributeIdx(_attrib);
    return IsTrainableAttributeValue(idx);
  }
  public float GetAttributeValue(CRTypes.EHorseProperty _attrib)
  {
    int idx = CHorseParamManager.GetAttributeIdx(_attrib);
    
    if (idx < 0 || idx >= m_fAttribValues.Length)
      return 0;

    return m_fAttribValues[idx];
  }
  public void SetAttributeValue(CRTypes.EHorseProperty _attrib, float value)
  {
    int idx = CHorseParamManager.GetAttributeIdx(_attrib);

    if (idx < 0 || idx >= m_fAttribValues.Length)
      return;

    m_fAttribValues[idx] = Mathf.Clamp(value, 0, CStaticDataManager.Instance.GetInt("MaxHorseSkillValue")); //Max Value for Attributes
  }
  /// <summary>
  /// Adds the offset to the current value and clamps it. With a maximum of 100, 95 plus 10 stores
  /// 100, and 5 minus 10 stores 0. An unknown property leaves the array untouched.
  /// </summary>
  public void AdjustAttributeValue(CRTypes.EHorseProperty _attrib, float _offset)
  {
    int idx = CHorseParamManager.GetAttributeIdx(_attrib);
    if (idx < 0 || idx >= m_fAttribValues.Length)
      return;

    m_fAttribValues[idx] = Mathf.Clamp(GetAttributeValue(_attrib) + _offset, 0, CStaticDataManager.Instance.GetInt("MaxHorseSkillValue")); //Max Value for Attributes
  }

  /// <summary>
  /// Clamps each stored value before summing, so a value loaded by Deserialize, which is stored
  /// unclamped, counts at most as the maximum. A null or empty array gives 0 instead of dividing by
  /// zero.
  /// </summary>
  public float GetAttributeAvarage()
  {
    float fSum = 0;
    int count = 0;

    if (m_fAttribValues != null)
    {
      foreach (float c in m_fAttribValues)
      {
        fSum += Mathf.Clamp(c, 0, CStaticDataManager.Instance.GetInt("MaxHorseSkillValue"));
        count++;
      }
    }

    if (count == 0)
      return 0;

    return fSum / (float)count;
  }

  public string GetPropertyFlagsAsString()
  {
    return m_uiPropertyFlags.ToString("X8");
  }

  /// <summary>
  /// Accepts plain hex such as "0000000A" and also the "x"-prefixed form that Serialize writes.
  /// "x0000000A" fails the first parse, then the text after the x parses to 10. Any other failure,
  /// including an "x" string of two characters or fewer, logs a warning and clears all flags.
  /// </summary>
  public void SetPropertyFlagsFromString(string _props)
  {
    if (!int.TryParse(_props, System.Globalization.NumberStyles.HexNumber, null, out m_uiPropertyFlags))
    {
      if (_props.StartsWith("x") && _props.Length > 2)
      {
        if (!int.TryParse(_props.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out m_uiPropertyFlags))
        {
          CDralaviaDebug.LogWarning("Horse Property of HexRead Failed. Reset Flags to NONE!");
          m_uiPropertyFlags = 0;
        }
      }
      else
      {
        CDralaviaDebug.LogWarning("Horse Property of HexRead Failed. Reset Flags to NONE!");
        m_uiPropertyFlags = 0;
      }
    }
  }

  public void Serialize(CSerializedCharacter _data)
  {
    _data.m_UserData.SetUserData("pf", "x" + GetPropertyFlagsAsString());
    for (int i = 0; i < m_fAttribValues.Length; i++)
    {
      _data.m_UserData.SetUserData("a" + i.ToString(), m_fAttribValues[i]);
    }
  }

  public void Deserialize(CSerializedCharacter _data)
  {
    // The default "00000000" is accepted by the first hex parse, so a missing "pf" key means no
    // flags.
    string strDefaultData = (0).ToString("X8");
    string props = _data.m_UserData.GetUserData("pf", strDefaultData);

    this.SetPropertyFlagsFromString(props);
    for (int i = 0; i < m_fAttribValues.Length; i++)
    {
      // Missing keys read as 0, and the values are stored as read, without clamping.
      m_fAttribValues[i] = _data.m_UserData.GetUserDataFloat("a" + i.ToString(), 0);
    }
  }
}
