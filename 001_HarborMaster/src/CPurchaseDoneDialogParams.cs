/// <summary>
/// Holds the ids for a purchase-done dialog's title, description and OK button, plus optional
/// description format arguments that start empty. The three-argument constructor chains to the
/// four-argument one with an OK button id of 51.
/// </summary>
public class CPurchaseDoneDialogParams : CLogicParams
{
    public CPurchaseDoneDialogParams(string _Identifier, int titleID, int descriptionID)
        :this(_Identifier, titleID, descriptionID, 51)
    {
    }

    public object[] DescriptionLocaParams = new object[0];

    public CPurchaseDoneDialogParams(string _Identifier, int titleID, int descriptionID, int okButtonID)
    {
        m_Identifier = _Identifier;
        TitleLocaId = titleID;
        DescriptionLocaId = descriptionID;
        OkButtonID = okButtonID;
    }

    public int TitleLocaId {get; set;}
    public int DescriptionLocaId {get; set;}
    public int OkButtonID { get; set; }
}
