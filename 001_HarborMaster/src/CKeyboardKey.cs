/*
 * Labels a keyboard key with the character whose code is its KeyType value, upper-cased with
 * invariant rules on request. SetText does nothing when the object has no Text component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CKeyboardKey : MonoBehaviour
{
    public EKeyboardKey KeyType;

    public void SetText(bool Uppercase)
    {
        string newtext = GetText(Uppercase);
        Text text = GetComponent<Text>();
        if (text != null)
        {
            text.text = newtext;
        }
    }

    public string GetText(bool Uppercase)
    {
        string keytext = ((char)KeyType).ToString();
        if (Uppercase)
            keytext = keytext.ToUpperInvariant();
        return keytext;
    }
}
