/// <summary>
/// Dialog outcome; fields besides loginPressed are set only when login passed validation.
/// </summary>
public class CPortalCreateAccountDialogResult : CLogicResult {
	public bool loginPressed;
	public bool allowStoreData;
	public string username;
	public string password;
	public string email;
}
