/*
 * Binds the generic clipped list to GUI elements, adding no members of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class CGuiList : CClippedList<CGuiElement>
{
}
