/// <summary>
/// Why a construction can or cannot start. The description answers Success and its callers test
/// Ok: both name the same value.
/// </summary>
public enum CanConstructResult
{
    Success,
    Ok = Success,
    NotAvailable,
    LevelTooLow,
    FriendshipLevelTooLow,
    MissingRequiredBuilding,
    NotEnoughResources
}
