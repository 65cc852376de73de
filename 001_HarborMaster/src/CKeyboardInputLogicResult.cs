using System;

/// <summary>
/// Result object for the keyboard input logic. Returned via the delegate mechanism
/// </summary>
public class CKeyboardInputLogicResult
{     
	/// <summary>
	/// The original parameter as it was passt to the keyboard. Allocated to have an "origin" in the delegate's implementation
	/// </summary>
	public CKeyboardInputLogicParams Params
    {
        get;
        set;
    }

    /// <summary>
    /// The return value of the keyboard dialogue
    /// </summary>
    public String Text
    {
        get;
        set;
    }

    public bool OkPressed
    {
        get;
        set;
    }

    /// <summary>
    /// Text that is not an int, or that is null, gives 0.
    /// </summary>
    public int Amount
    {
        get 
        {
            int result = 0;
            Int32.TryParse(Text, out result);
            return result;
        }
    }
}
