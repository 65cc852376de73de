/*
 * Carries the values that prefill the account dialog and the delegate that receives its result.
 */
using System;

public class CPortalCreateAccountDialogParams : CLogicParams 
{
	public string username = string.Empty;
	public string password = string.Empty;
	public string email = string.Empty;
	public bool allowStoreData;
	public CDralaviaGenericDelegate<Action<CPortalCreateAccountDialogResult>> delegateDialogResult;
}
