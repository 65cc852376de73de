/// <summary>
/// Whether a stage can be destructed (sold). The description answers Success and the move HUD
/// tests Ok: both name the same value. NotSet means the stage has no destruction costs.
/// </summary>
public enum CanDestructResult
{
    Success,
    Ok = Success,
    NotSet,
    NotAvailable
}
