/*
 * Drives a popup on-screen keyboard scene. OnParams picks the parameters, OnStart collects the key
 * components and shows the alphabetic or numeric layout, and button releases edit a pending string
 * shown in the input field. OnEnd restores click delay handling and passes the text, the OK flag
 * and the original parameters to the result callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CKeyboardInputLogic : CGuiLogicBase
{

    List<CKeyboardKey> AlphabeticKeys = null;
    List<CKeyboardKey> NumericKeys = null;
    List<CKeyboardKey> ActiveList = null;
    bool OkPressed { get; set; }

    string sPendingText = String.Empty;
	
	/// <summary>
	/// The setter truncates to Parameters.MaxInputLength, so Parameters must be set before any text
	/// is assigned; with the default of 11, a 12-character string keeps its first 11.
	/// </summary>
	private string PendingText
	{
		get{ return sPendingText; }
		set{ 
			string sString = value;
			if (sString.Length > Parameters.MaxInputLength)
				sString = value.Substring (0, Parameters.MaxInputLength);
			sPendingText = sString; 
		}
	}
    bool Uppercase { get; set; }

    Text DisplayText { get; set; }

    GameObject AlphabeticGameObject { get; set; }
    GameObject NumericGameObject { get; set; }
    GameObject ActiveGameObject { get; set; }

    Text TitleText;


    public CKeyboardInputLogic()
	{            
        SceneAutoRemove = false;
        this.IsPopup = true;
        this.Scene = "Keyboard";
    }


    CKeyboardInputLogicParams Parameters { get; set; }
    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        Parameters = _Params as CKeyboardInputLogicParams;
        // A missing or wrongly typed parameter object falls back to an alphabetic layout with no
        // info text and no callback.
        if (Parameters == null)
        {
            Parameters = new CKeyboardInputLogicParams ();
			Parameters.KeyboardType = KeyboardType.Alphabetic;
			Parameters.InfoText = string.Empty;
        }
    }

    public override void OnStart()
    {
        //breaks the automatic activing of the input delay
        CInputManager.ActivateClickDelayHandling = false;

        base.OnStart();


        AlphabeticGameObject = FindTransform("Alphabetic").gameObject;
        NumericGameObject = FindTransform("Numeric").gameObject;
        // Key lists are gathered once, including inactive children, and reused if the logic starts
        // again.
        if (AlphabeticKeys == null)
        {
            AlphabeticKeys = new List<CKeyboardKey>();
            AlphabeticGameObject.GetComponentsInChildren(true, AlphabeticKeys);
            CDralaviaDebug.Log(string.Format("Got {0} Keyboard Keys", AlphabeticKeys.Count));
        }
        if (NumericKeys == null)
        {
            NumericKeys = new List<CKeyboardKey>();
            NumericGameObject.GetComponentsInChildren(true, NumericKeys);
        }

        // ActiveList and ActiveGameObject must be set before UpdateUppercase and the title and
        // field lookups below, because those work only on the chosen layout.
        switch (Parameters.KeyboardType)
        {
			case KeyboardType.Alphabetic:
                ActiveList = AlphabeticKeys;
                ActiveGameObject = AlphabeticGameObject;
                break;
			case KeyboardType.Numeric: 
                ActiveList = NumericKeys;
                ActiveGameObject = NumericGameObject;
                break;
        }

        UpdateUppercase();

        AlphabeticGameObject.SetActive(Parameters.KeyboardType == KeyboardType.Alphabetic);
        NumericGameObject.SetActive(Parameters.KeyboardType == KeyboardType.Numeric);

        TitleText = CUnityUtils.FindGameObject(ActiveGameObject, "TbTitle").GetComponent<Text>();
        TitleText.text = Parameters.InfoText ?? string.Empty;

        DisplayText = CUnityUtils.FindGameObject(ActiveGameObject, "InputFieldText").GetComponent<Text>();
        UpdateDisplayText();
    }

	/// <summary>
	/// Removes this logic from the LogicManager and  calls the ResultCallback in Params with the result
	/// </summary>
	public override void OnEnd()
	{
		// Re-enables the click delay handling that OnStart switched off.
		CInputManager.ActivateClickDelayHandling = true;

		// Return the result to the caller
		CKeyboardInputLogicResult handyResult = new CKeyboardInputLogicResult();
		handyResult.Text = PendingText;
		handyResult.OkPressed = OkPressed;
		handyResult.Params = Parameters;
		// The callback runs only when valid, and the result Text holds whatever was pending
		// whether or not OK was pressed.
		if (CDralaviaGenericDelegate<Action<CKeyboardInputLogicResult>>.IsValid(Parameters.ResultCallback))
			Parameters.ResultCallback.Invoke(handyResult);
		base.OnEnd();
	}

	public override void OnUGuiButtonReleased( Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        CKeyboardKey key = _Button.GetComponent<CKeyboardKey>();
        if (key != null)
        {
            PendingText += key.GetText(Uppercase);
            // In numeric mode the digit is appended, truncated, then reparsed, which strips
            // leading zeros: "0" plus "5" gives "05" and then "5". A string that does not parse as
            // an Int32, such as eleven nines, becomes "0".
            if (Parameters.KeyboardType == KeyboardType.Numeric)
            {
                int num;
                if (Int32.TryParse(PendingText, out num))
                {
                    PendingText = num.ToString();
                }
                else
                {
                    PendingText = "0";
                }
            }
            UpdateDisplayText();
        }
        else if (_EventIdentifier == "Backspace")
        {
            if (PendingText.Length >= 1)
            {
                PendingText = PendingText.Substring(0, PendingText.Length - 1);
                UpdateDisplayText();
            }
        }
        else if (_EventIdentifier == "Space")
        {
            // Space is ignored on an empty field, so the text never starts with a space.
            if (PendingText.Length >= 1)
            {
                PendingText += " ";
                UpdateDisplayText();
            }
        }
        else if (_EventIdentifier == "BtnOk")
        {
			CLogicManager.Instance.RemoveLogic(this);
            OkPressed = true;
        }
        else if (_EventIdentifier == "Shift")
        {
            // The Shift button is cast to a Toggle, and its on state sets the case for every key
            // in the active layout.
            Uppercase = (_Button as Toggle).isOn;
            UpdateUppercase();
		}
        else if ((_EventIdentifier == "BtnClose") || (_EventIdentifier == "BtnBGClose"))
        {
			// Both close buttons end the logic without setting OkPressed.
			CLogicManager.Instance.RemoveLogic(this);
        }
    }

    void UpdateUppercase()
    {
		foreach (CKeyboardKey key in ActiveList)
        {
            key.SetText(Uppercase);
        }
    }

    void UpdateDisplayText()
    {
        DisplayText.text = PendingText;
    }
}
