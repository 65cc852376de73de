/*
 * Configuration for CInputDialog: localisation ids with format parameters for each label, where -1
 * hides the title, head and description boxes, plus default input, a cursor flag and a character
 * limit.
 */
using System;
using UnityEngine;

public class CInputDialogParams : CLogicParams
{
	public string identifier;
    public bool EnableCursor;
	public int titleLocaId = -1;
	public object[] TitleLocaParams = new object[0];
	public int belowInfoLocaId = -1;
	public object[] HeadLocaParams = new object[0];
	public int aboveInfoLocaId = -1;
	public object[] DescriptionLocaParams = new object[0];
    public int buttonLocaId = -1;
    public string standardInput = String.Empty;
    public int maxChars = -1; // = -1 => unlimited
}
