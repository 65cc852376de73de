/// <summary>
/// Result of a construction check. With NotEnoughResources, lackingResources lists what is missing
/// and origResources the full costs; with MissingRequiredBuilding the missing building is named.
/// </summary>
public class CanConstructResultInfo
{
    /// <summary>
    /// The value a successful check answers, under the name some callers compare with.
    /// </summary>
    public static class CANT_CONSTRUCT_RESULT
    {
        public const CanConstructResult SUCCESS = CanConstructResult.Success;
    }

    public CanConstructResult result;
    public CResourceTable lackingResources;
    public CResourceTable origResources;
    public int missingBuildingId = -1;
    public int missingBuildingStage = -1;

    public CanConstructResultInfo(CanConstructResult _result)
        : this(_result, null, null)
    {
    }

    public CanConstructResultInfo(CanConstructResult _result, CResourceTable _lackingResources, CResourceTable _origResources)
    {
        result = _result;
        lackingResources = _lackingResources;
        origResources = _origResources;
    }
}
