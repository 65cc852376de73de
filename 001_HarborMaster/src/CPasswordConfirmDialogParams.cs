/*
 * Carries caller data and the callback that receives the password dialog's result.
 */
using UnityEngine;
using System;

public class CPasswordConfirmDialogParams : CLogicParams
{
	public object userData = null;
	public CDralaviaGenericDelegate<Action<CPasswordConfirmDialogResult>> delegateDialogResult = null;
}
