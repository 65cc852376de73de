/*
 * Input for the resources info dialog: its texts, the items shown as icons, whether closing
 * animates claim icons, and the delegate that receives the result.
 */
using System;
using System.Collections.Generic;

public class CResourcesInfoDialogParams : CLogicParams
{    
    public CDralaviaGenericDelegate<Action<CResourcesInfoDialogResult>>   delegateDialogResult;
    public string                                                   titleText;
    public string                                                   descText;
    public List<CResourceItemData>                                  resourceItems = new List<CResourceItemData>();
    public bool                                                     bAnimateClaimIcons;
}
