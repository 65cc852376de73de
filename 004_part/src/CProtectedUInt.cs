using System;



using UnityEngine;

/// <summary>
/// This is an exemplary protected integer implementation. Based on this
/// concept one could further extend the security level of the int value
/// obfuscation (use floating values etc.).
/// </summary>
public class CProtectedUInt
{
    public CProtectedUInt()
    {
        m_magicnumber = 199;
        resetValue();
    }

    /// <summary>
    /// The default constructor runs first, so the magic number and slots exist before the value is
    /// stored.
    /// </summary>
    public CProtectedUInt(uint value) : this()
    {
        setValue(value);
    }

    public uint getValue()
    {
        return m_numberCache;
    }

    public void setValue(uint value)
    {
        encryptValue(value);
    }

    /// <summary>
    /// Uses unsigned wraparound: decrypted - (cache - value). With a cache of 10, a value of 15 and
    /// decrypted 10, the difference is 10 - 15, which wraps, and the result is 15.
    /// </summary>
    public void changeValue(uint value)
    {
        uint decrypted = decryptValue();
        uint difference = m_numberCache - value;
        m_numberCache = decrypted - difference;
        encryptValue(m_numberCache);
    }

    public void resetValue()
    {
        m_numberCache = 0;
        // Each slot holding the magic number decodes to the digit pair 00.
        m_savedNumbers = new uint[] { m_magicnumber, m_magicnumber,
                                m_magicnumber, m_magicnumber, m_magicnumber };
    }

    public void recalculate()
    {
        m_numberCache = decryptValue();
    }

    private void encryptValue(uint value)
    {
        m_numberCache = value;
        // split into five two-digit groups and convert into a string
        string format = value.ToString("00 00 00 00 00");
        // split by spaces into an array (to ensure code is not readable)
        string[] pieces = format.Split(' ');
        // store the magic number - each piece after
        for (int i = 0; i < m_savedNumbers.Length; i++)
            m_savedNumbers[i] = m_magicnumber - uint.Parse(pieces[i]);
    }

    private uint decryptValue()
    {
        string stringvalue = string.Empty;
        uint temp;
        foreach (uint saved in m_savedNumbers)
        {
            temp = saved;
            // ensures that when numbers are changed by hacker to within the -99 offset
            // we ignore them with a reset and return the same value
            if ((temp < (m_magicnumber - 99)) || (temp > m_magicnumber))
            {
                resetValue();
                return getValue();
            }
            stringvalue += (m_magicnumber - temp).ToString("00");
        }
        // Ten digits can exceed uint.MaxValue; for example "9999999999" would make Parse throw.
        return uint.Parse(stringvalue);
    }


    private uint m_magicnumber;
    private uint[] m_savedNumbers;
    private uint m_numberCache;
}
