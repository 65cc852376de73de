/// <summary>
/// Result of a destruction check; origResources holds the stage's destruction table (the refund).
/// </summary>
public class CanDestructResultInfo
{
    public CanDestructResult result;
    public CResourceTable origResources;

    public CanDestructResultInfo(CanDestructResult _result)
        : this(_result, null)
    {
    }

    public CanDestructResultInfo(CanDestructResult _result, CResourceTable _origResources)
    {
        result = _result;
        origResources = _origResources;
    }
}
