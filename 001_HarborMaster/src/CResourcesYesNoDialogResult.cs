/// <summary>
/// Answer from the yes/no dialog: the caller's identifier and whether Yes was pressed.
/// </summary>
public class CResourcesYesNoDialogResult : CLogicResult
{
    public string   identifier;
    public bool     yesPressed;
}
