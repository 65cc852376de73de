/*
 * Routes text from the input manager's shared keyboard buffer into one of several registered text
 * forms. Each frame, Update trims that buffer to the active form's length and character rules and
 * copies it into the form's plain text. It then draws the display text, masked for secret forms,
 * with a blinking "|" cursor, and reports whether the text changed. ChangeInputObject saves the
 * active form, switches to another registered form and restarts keyboard editing seeded with that
 * form's text. The GetInputText and SetInputText overloads read and write any registered form,
 * found by its Text component.
 */
using HarborMaster;
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Dralavia;

/// <summary>
/// Only one form is active at a time, and the keyboard buffer always belongs to it. The other
/// registered forms keep their text in their own fields until they are switched to.
/// </summary>
public class CGuiTextInput
{
    /// <summary>
    /// Every form this object can address; the form passed to the constructor is always the first
    /// entry.
    /// </summary>
    private List<CGuiTextInputForm> m_InputTextBoxList;

    /// <summary>
    /// The form the keyboard buffer currently writes into.
    /// </summary>
    private CGuiTextInputForm m_currentInputForm;
    /// <summary>
    /// Copied from the active form whenever that form is set, so Update does not read it through
    /// the form each frame.
    /// </summary>
    private int m_iMaxChars;

    /// <summary>
    /// Seconds between cursor blink toggles.
    /// </summary>
    private float m_fCursorSpeed = 0.3f;
    /// <summary>
    /// Time accumulated since the last cursor toggle.
    /// </summary>
    private float m_fCursorTimer = 0;
    private bool m_bCursorIsShowing = true;
    private bool m_bEnableCursor = true;

    /// <summary>
    /// A copy of the active form's allowed characters, or null when that form accepts any
    /// character.
    /// </summary>
    private List<char> m_allowedChars;

    /// <summary>
    /// The plain text seen on the previous Update; it starts null, so the first Update with
    /// non-null text reports a change.
    /// </summary>
    private string m_sLastUpdateText;

    /// <summary>
    /// Uses the defaults: the cursor is enabled and blinks every 0.3 seconds.
    /// </summary>
    public CGuiTextInput(CGuiTextInputForm _InputForm, bool _startTextModification = false) : this(_InputForm, true, 0.3f, _startTextModification)
    {
    }

    public CGuiTextInput(CGuiTextInputForm _InputForm, bool _EnableCursor, float _CursorSpeed, bool _startTextModification)
    {
        m_InputTextBoxList = new List<CGuiTextInputForm>();
        m_InputTextBoxList.Add(_InputForm);

        m_bEnableCursor = _EnableCursor;
        m_fCursorSpeed = _CursorSpeed;

        m_currentInputForm = _InputForm;
        // The limits of the first form apply until ChangeInputObject switches forms;
        // m_allowedChars stays null when the form has none.
        m_iMaxChars = m_currentInputForm.m_iMaxChars;
        if (m_currentInputForm.m_allowedChars != null)
        {
            m_allowedChars = new List<char>(m_currentInputForm.m_allowedChars);
        }

        // Optionally opens the keyboard at once, seeded with the box's current display text;
        // secret forms get secure input with autocorrection off.
        if (_startTextModification)
        {
            CTextFieldModificationParams lParams = new CTextFieldModificationParams();
            lParams.text = _InputForm.m_InputTextBox.text;
            lParams.keyboardType = _InputForm.m_KeyboardType;
            lParams.autocorrection = !_InputForm.m_bEnableSecretString;
            lParams.multiline = false;
            lParams.secure = _InputForm.m_bEnableSecretString;
            lParams.alert = false;
            lParams.textPlaceholder = string.Empty;
            CInputManager.Instance.StartTextFieldModification(lParams);
        }
    }

    public bool EnableCursor
    {
        get { return m_bEnableCursor; }
        set { m_bEnableCursor = value; }
    }

    /// <summary>
    /// Must be called once per frame while editing. It returns true only on frames where the plain
    /// text differs from the previous call, so callers can react to edits without comparing strings
    /// themselves.
    /// </summary>
    public bool Update()
    {
        // Truncation is written back into the keyboard buffer itself, so the user cannot type past
        // the limit; with a limit of 5, "abcdefg" becomes "abcde".
        if (CInputManager.Instance.KeyboardText.Length > m_iMaxChars)
        {
            CInputManager.Instance.KeyboardText = CInputManager.Instance.KeyboardText.Substring(0, m_iMaxChars);
        }

        // Disallowed characters are collected first and removed afterwards, so the string is not
        // changed while it is being scanned. A character that appears twice is listed twice, but
        // the first Replace already removes every copy.
        if (m_allowedChars != null)
        {
            List<char> lCharsToRemove = new List<char>();
            string lText = CInputManager.Instance.KeyboardText;
            for (int i = 0; i < lText.Length; ++i)
            {
                char lChar = lText[i];
                if (!m_allowedChars.Contains(lChar))
                {
                    lCharsToRemove.Add(lChar);
                }
            }

            foreach (char lChar in lCharsToRemove)
            {
                // CTextFieldModificationParams uses strings -> this way it is easier to remove all chars at once
                CInputManager.Instance.KeyboardText = CInputManager.Instance.KeyboardText.Replace(lChar.ToString(), string.Empty);
            }
        }

        // The plain text is stored before masking, so GetInputText(true) always returns what was
        // really typed.
        m_currentInputForm.m_sPlainText = CInputManager.Instance.KeyboardText;
        if (m_currentInputForm.m_bEnableSecretString)
        {
            m_currentInputForm.m_InputTextBox.text = CUnityUtils.GetVisibleInput(m_currentInputForm.m_sPlainText);
        }
        else
        {
            m_currentInputForm.m_InputTextBox.text = m_currentInputForm.m_sPlainText;
        }
        
        

        // The timer subtracts the blink period instead of resetting to zero, so leftover time
        // carries over and the average blink rate holds when frames overshoot the period.
        if (EnableCursor)
        {
            if (m_fCursorTimer >= m_fCursorSpeed)
            {
                m_fCursorTimer -= m_fCursorSpeed;
                m_bCursorIsShowing = !m_bCursorIsShowing;
            }
            m_fCursorTimer += CUtils.DeltaTime;

            if (m_bCursorIsShowing)
            {
                // The cursor is added only to the display text. The next Update rebuilds that text
                // from the plain text, so cursors never pile up.
                m_currentInputForm.m_InputTextBox.text = m_currentInputForm.m_InputTextBox.text + "|";
            }
        }

        if(m_sLastUpdateText != m_currentInputForm.m_sPlainText)
        {
            m_sLastUpdateText = m_currentInputForm.m_sPlainText;
            return true;
        }

        return false;
    }

    /// <summary>
    /// For secret forms this returns the masked text, not what was typed.
    /// </summary>
    public string GetInputText()
    {
        return GetInputText(m_currentInputForm, false);
    }

    public string GetInputText(bool _plainText)
    {
        return GetInputText(m_currentInputForm, _plainText);
    }

    /// <summary>
    /// Finds the form by reference to its Text component and returns an empty string when that box
    /// was never registered.
    /// </summary>
    public string GetInputText(Text _textObj, bool _plainText = true)
    {
        foreach (var item in m_InputTextBoxList)
        {
            if (item.m_InputTextBox == _textObj)
            {
                return GetInputText(item, _plainText);
            }
        }
        return string.Empty;
    }

    public string GetInputText(CGuiTextInputForm _InputFormObj, bool _plainText)
    {
        if (_InputFormObj.m_bEnableSecretString && !_plainText)
        {
            return CUnityUtils.GetVisibleInput(_InputFormObj.m_sPlainText);
        }
        else
        {
            return _InputFormObj.m_sPlainText;
        }
    }

    /// <summary>
    /// The active form is changed through the keyboard buffer, so its new text goes through
    /// truncation and filtering on the next Update. Inactive forms are written directly with no
    /// length or character checks.
    /// </summary>
    public void SetInputText(Text _textObj, string _text)
    {
        foreach (var item in m_InputTextBoxList)
        {
            if (item.m_InputTextBox == _textObj)
            {
                // Current form?
                if (item == m_currentInputForm)
                {
                    SetForceText(_text);
                }
                else
                {
                    item.m_sPlainText = _text;
                    if (item.m_bEnableSecretString)
                    {
                        item.m_InputTextBox.text = CUnityUtils.GetVisibleInput(_text);
                    }
                    else
                    {
                        item.m_InputTextBox.text = _text;
                    }
                }
                return;
            }
        }
        CDralaviaDebug.LogWarning("The given textbox was not registered: " + _textObj);
    }

    /// <summary>
    /// Only replaces the keyboard buffer; the active form's fields pick it up on the next Update.
    /// </summary>
    public void SetForceText(string _text)
    {
        CInputManager.Instance.KeyboardText = _text;
    }

    /// <summary>
    /// Before switching, this saves the active form's display text without the blinking cursor,
    /// masked for secret forms, together with its plain text. If _textBox is not registered,
    /// nothing is switched and the keyboard is not restarted.
    /// </summary>
    public void ChangeInputObject(Text _textBox)
    {
        CDralaviaDebug.Log("ChangeInputObject: " + _textBox.gameObject.name);
        m_currentInputForm.m_InputTextBox.text = GetInputText();
        m_currentInputForm.m_sPlainText = GetInputText(true);

        foreach (var item in m_InputTextBoxList)
        {
            if (item.m_InputTextBox == _textBox)
            {
                m_currentInputForm = item;
                CDralaviaDebug.Log("change: " + m_currentInputForm.m_InputTextBox.text + " m_currentInputForm.m_sPlainText " + m_currentInputForm.m_sPlainText);
                // The new form's limits replace the old ones; m_allowedChars is reset to null when
                // the new form has no restriction.
                m_iMaxChars = m_currentInputForm.m_iMaxChars;
                if (m_currentInputForm.m_allowedChars != null)
                {
                    m_allowedChars = new List<char>(m_currentInputForm.m_allowedChars);
                }
                else
                {
                    m_allowedChars = null;
                }

                CTextFieldModificationParams lParams = new CTextFieldModificationParams();
                // The keyboard is seeded from the plain text, falling back to the display text
                // when the form has no plain text yet.
                lParams.text = m_currentInputForm.m_sPlainText ?? m_currentInputForm.m_InputTextBox.text;
                lParams.keyboardType = m_currentInputForm.m_KeyboardType;
                lParams.autocorrection = !m_currentInputForm.m_bEnableSecretString;
                lParams.multiline = false;
                lParams.secure = m_currentInputForm.m_bEnableSecretString;
                lParams.alert = false;
                lParams.textPlaceholder = string.Empty;
                CInputManager.Instance.StartTextFieldModification(lParams);
                break;
            }
        }
    }

    /// <summary>
    /// Registering a form does not activate it; ChangeInputObject must be called with its Text to
    /// edit it.
    /// </summary>
    public void AddTextBox(CGuiTextInputForm _InputForm)
    {
        m_InputTextBoxList.Add(_InputForm);
    }
}

/// <summary>
/// Holds the settings and stored text of one input field. m_iMaxChars defaults to 200, and a null
/// m_allowedChars means any character is accepted.
/// </summary>
public class CGuiTextInputForm
{
    public Text m_InputTextBox;

    public int m_iMaxChars = 200;

    public bool m_bEnableSecretString;

    public char[] m_allowedChars;

    public TouchScreenKeyboardType m_KeyboardType;

    /// <summary>
    /// The unmasked text; it is null until an Update or SetInputText writes it.
    /// </summary>
    public string m_sPlainText;

    public CGuiTextInputForm(Text _textBox)
    {
        m_InputTextBox = _textBox;
    }
}
