using System;

/// <summary>
/// Handling parameters used to call up the keyboard
/// </summary>
public class CKeyboardInputLogicParams : CLogicParams
{
	/// <summary>
	/// a delegate which will be called when the input is finished
	/// </summary>
	public CDralaviaGenericDelegate<Action<CKeyboardInputLogicResult>> ResultCallback
    {
        get;
        set;
    }

	/// <summary>
	/// Defines which button layout will be shown
	/// </summary>
	public KeyboardType KeyboardType
    {
        get;
        set;
    }

    public string InfoText
    {
        get;
        set;
    }

    private int MaxLength = 11;

    public int MaxInputLength
    {
        get { return MaxLength; }
        set {
            MaxLength = value;
            // Values of 0 or below become 1, so at least one character can always be typed.
            if (MaxLength <= 0)
            {
                MaxLength = 1;
            }
        }
    }
}
