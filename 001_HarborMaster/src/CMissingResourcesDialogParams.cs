/// <summary>
/// Input for CMissingResourcesDialog: the missing resource rows and the dialog mode.
/// </summary>
public class CMissingResourcesDialogParams : CLogicParams
{
    public CResourceTable missingResources;
    public CanConstructResult dialogMode;

    public CMissingResourcesDialogParams()
    {
    }
}
