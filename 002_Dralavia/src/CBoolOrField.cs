/// <summary>
/// Holds a fixed number of boolean flags and reads as true when any one of them is set.
/// </summary>
public struct CBoolOrField
{
    public bool this[int i] 
    {
        get
        {
            return m_Bools[i];
        }
        set
        {
            m_Bools[i] = value;
        }
    }

    public CBoolOrField(int _NumFields)
    {
        m_Bools = new bool[_NumFields];
    }

    public static implicit operator bool(CBoolOrField _BoolField)
    {
        // Stops at the first set flag; with zero fields the loop never runs and the result is
        // false.
        for (int i = 0; i < _BoolField.m_Bools.Length; i++)
        {
            if (_BoolField.m_Bools[i] == true)
                return true;
        }
        return false;
    }


    private bool[] m_Bools;
}
