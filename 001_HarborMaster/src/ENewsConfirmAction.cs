/// <summary>
/// What the news dialog's confirm button does; read by name from the news data's "confirmaction".
/// </summary>
public enum ENewsConfirmAction
{
    Close,
    Payment
}
