/*
 * Inputs for CRCBuyRequestDialog: the loca ids and their format arguments, the RC price, and a
 * wishId where a negative value hides the wish icon.
 */
using UnityEngine;

public class CRCBuyRequestDialogParams : CLogicParams
{
    public string identifier;
    public object userData;

    public int titleLocaId = 10110;
    public object[] TitleLocaParams = new object[] { };
    public int descLocaId = 0;
    public object[] DescriptionLocaParams = new object[] { };

    public int yesButtonLocaId = 10062;
    public int noButtonLocaId = 10063;

    public int rc;

    public int wishId = -1;
};
