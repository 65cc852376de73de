/*
 * Input for the yes/no dialog: title and description text, the resource table shown as icons, and
 * the delegate that receives the answer.
 */
using System;

public class CResourcesYesNoDialogParams : CLogicParams
{    
    public CDralaviaGenericDelegate<Action<CResourcesYesNoDialogResult>>   delegateDialogResult;
    public string                                                   titleText;
    public string                                                   descText;
    public CResourceTable                                           resources;
}
