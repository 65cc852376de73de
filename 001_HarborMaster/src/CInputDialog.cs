/*
 * Runs a text-input dialog scene. OnParams stores the CInputDialogParams, so it must come before
 * OnStart. OnStart then fills the title, head, description and button labels from localisation ids
 * and starts keyboard editing seeded with the default input. Each OnUpdate trims the keyboard text
 * to maxChars, mirrors it into the input label and adds a blinking cursor. Return or BtnYes
 * accepts and BtnCancel cancels. Both build a CInputDialogResult, store it in Result, invoke
 * delegateDialogResult when it is set and valid, and then remove this logic.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CInputDialog : CGuiLogicBase
{
    /// <summary>
    /// Optional callback that receives the result on accept or cancel, before the dialog removes
    /// itself.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CInputDialogResult>> delegateDialogResult;

    protected CInputDialogParams m_Parameters;

    Text m_TitleTextBox;
	Text m_InputTextBox;

    /// <summary>
    /// Seconds since the last cursor toggle. CursorSpeed is the blink half-period, so the cursor
    /// flips about every 0.3 s.
    /// </summary>
    float CursorTimer;
    float CursorSpeed = 0.3f;
    bool CursorIsShowing = true;

    public CInputDialog()
    {
		Scene = "InputDialog";
    }

    public override void OnParams(CLogicParams _Params)
    {
        // The "as" cast yields null for any other parameter type, which the assert in OnStart then
        // reports.
        m_Parameters = _Params as CInputDialogParams;
        base.OnParams(_Params);
    }

    public override void OnStart()
    {
		PopUp("dialogBG");
		base.OnStart();

        CDralaviaDebug.Assert(!(m_Parameters == null));

        Text TitleTextBox = FindElement("TB_Title") as Text;
        CDralaviaDebug.Assert(TitleTextBox != null);
        TitleTextBox.text = CDralaviaLocaManager.GetInstance().Get(m_Parameters.titleLocaId, m_Parameters.TitleLocaParams);
        // The title text is still fetched for id -1, but the box is then hidden.
        if (m_Parameters.titleLocaId == -1)
            TitleTextBox.enabled = false;

		Text InputTextBox = FindElement("TB_Input") as Text;
        CDralaviaDebug.Assert(InputTextBox != null);
        // TB_Input first shows the same description text as TB_Desc; the first OnUpdate overwrites
        // it with the keyboard text.
        InputTextBox.text = CDralaviaLocaManager.GetInstance().Get(m_Parameters.aboveInfoLocaId, m_Parameters.DescriptionLocaParams);
		m_InputTextBox = InputTextBox;

        Text HeadTextBox = FindElement("TB_Head") as Text;
        CDralaviaDebug.Assert(HeadTextBox != null);
        HeadTextBox.text = CDralaviaLocaManager.GetInstance().Get(m_Parameters.belowInfoLocaId, m_Parameters.HeadLocaParams);
        if (m_Parameters.belowInfoLocaId == -1)
            HeadTextBox.enabled = false;

        Text DescTextBox = FindElement("TB_Desc") as Text;
        CDralaviaDebug.Assert(DescTextBox != null);
        DescTextBox.text = CDralaviaLocaManager.GetInstance().Get( m_Parameters.aboveInfoLocaId, m_Parameters.DescriptionLocaParams);
        if (m_Parameters.aboveInfoLocaId == -1)
            DescTextBox.enabled = false;

        Button ConfirmationButton = FindElement("GuiButton_ChangeName") as Button;
        CDralaviaDebug.Assert(ConfirmationButton != null);
        Text ButtonText = CUnityUtils.FindScript<Text>(ConfirmationButton.gameObject, "TB");
        CDralaviaDebug.Assert(ButtonText != null);
        ButtonText.LocaId(m_Parameters.buttonLocaId);

        CInputManager.Instance.StartTextFieldModification(m_Parameters.standardInput);
	}

	public override CLogicResult OnRemove()
	{
		return base.OnRemove();
	}

	public override void OnUpdate()
	{	
		base.OnUpdate();   

        // A maxChars of -1 means unlimited. With maxChars 10 and 12 typed characters, the
        // manager's own text is cut to the first 10, so the limit also holds for the stored input.
        if (m_Parameters.maxChars != -1 && CInputManager.Instance.KeyboardText.Length > m_Parameters.maxChars)
        {
            CInputManager.Instance.KeyboardText = CInputManager.Instance.KeyboardText.Substring(0, m_Parameters.maxChars);
        }

        m_InputTextBox.text = CInputManager.Instance.KeyboardText;

        if (m_Parameters.EnableCursor)
        {
            // The check comes before the increment, and subtracting keeps the overshoot: a timer
            // of 0.32 becomes 0.02 and the cursor flips.
            if (CursorTimer >= CursorSpeed)
            {
                CursorTimer -= CursorSpeed;
                CursorIsShowing = !CursorIsShowing;
            }
            CursorTimer += CUtils.DeltaTime;

            // The cursor is added to the label only, not to KeyboardText, so the label carries one
            // extra trailing character while it shows.
            if (CursorIsShowing)
                m_InputTextBox.text += "|";    
        }

        // Return is checked every frame alongside the buttons and takes the same path as BtnYes.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            acceptInput();
        }
    }

	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);

		if (_EventIdentifier == "BtnYes")
		{
            acceptInput();
		}
		else if (_EventIdentifier == "BtnCancel")
		{
			CDralaviaDebug.Log("InputDialog: Input not taken.");
			
			CInputDialogResult rResult = new CInputDialogResult();
			rResult.identifier = m_Parameters.identifier;
			rResult.input = m_InputTextBox.text;
            // Cancel reports the current label text with canceledInput set.
            rResult.canceledInput = true;
            Result = rResult;

            if (delegateDialogResult != null && delegateDialogResult.Valid)
                delegateDialogResult.Invoke((CInputDialogResult)Result);

			CLogicManager.Instance.RemoveLogic(this);
		}
	}

    private void acceptInput()
    {
        // Removes the trailing "|" added in this frame's OnUpdate, so the result holds only the
        // typed text; it relies on the cursor being the last character.
        if (m_Parameters.EnableCursor && CursorIsShowing)
        {
            this.m_InputTextBox.text = m_InputTextBox.text.Substring(0, m_InputTextBox.text.Length - 1);
        }

        CDralaviaDebug.Log("InputDialog: Input taken.");

        CInputDialogResult rResult = new CInputDialogResult();
        rResult.identifier = m_Parameters.identifier;
        rResult.input = m_InputTextBox.text;
        rResult.canceledInput = false;
        Result = rResult;

        if (delegateDialogResult != null && delegateDialogResult.Valid)
            delegateDialogResult.Invoke((CInputDialogResult)Result);

        // Removal comes after the callback, so the callback runs while the dialog is still
        // registered.
        CLogicManager.Instance.RemoveLogic(this);
    }
}
