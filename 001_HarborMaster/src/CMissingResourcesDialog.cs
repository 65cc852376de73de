/*
 * Popup dialog listing missing resources, configured by the CMissingResourcesDialogParams received
 * in OnParams. OnStart pops up the background, then fills the title and info text for the
 * NotEnoughResources mode and throws for any other mode. It then adds one icon per missing row,
 * keeping VC and RC rows apart from the other resource types in two lists. The OK, exit and
 * background-close buttons each remove the dialog.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;


public class CMissingResourcesDialog : CGuiLogicBase
{
    protected CMissingResourcesDialogParams m_Parameters;

    public CMissingResourcesDialog()
    {
        Scene = "MissingResourcesDialog";
    }

    public override void OnParams(CLogicParams _Params)
    {
        // The as-cast gives null for a different params type, which the assert in OnStart checks.
        m_Parameters = _Params as CMissingResourcesDialogParams;
        base.OnParams(_Params);
    }

    public override void OnStart()
    {
		// PopUp (fade in) as first time here
        PopUp("dialogBG");
        base.OnStart();

		CDralaviaDebug.Assert(m_Parameters != null);

        UIBehaviour buttonLink = FindElement("GuiButton_Link");
		Text linkButtonText = FindElement("TB_Link") as Text;
		CDralaviaDebug.Assert(linkButtonText != null);

		Text title18 = FindElement("TB_smallDialogTitel") as Text;
		CDralaviaDebug.Assert(title18 != null);

		Text infoText = FindElement("TB_Info") as Text;
		CDralaviaDebug.Assert(infoText != null);


		switch(m_Parameters.dialogMode)
		{
		case CanConstructResult.NotEnoughResources:
			{
				buttonLink.gameObject.SetActive(false);

				title18.text = CDralaviaLocaManager.GetInstance().Get(10000);

                // Each row becomes "amount localized-name"; rows of 5 and 20 give "5 X, 20 Y"
                // after the join, which is passed as the parameter of text 10002.
                string[] resTypesStrings = new string[m_Parameters.missingResources.GetNumRows()];
                for(int i=0; i<m_Parameters.missingResources.GetNumRows(); i++)
                {
                    CResourceTable.CTableRow missingNeededResource = m_Parameters.missingResources.GetRow(i);
                    resTypesStrings[i] = missingNeededResource.amount + " " + CDralaviaLocaManager.GetInstance().Get(CRTypes.GetLocaIdForResource(missingNeededResource.type));
                }

                string resTypesString = string.Join(", ", resTypesStrings);

                infoText.text = CDralaviaLocaManager.GetInstance().Get(10002, resTypesString);
			}
			break;

		default:
			// Any other mode throws here, before any icons are added.
			throw new HarborMaster.GameLogicException("Unsupported mode for CMissingResourcesDialog: " + m_Parameters.dialogMode);
		}

        //spawn resource icons from building resources table: "missingResources"
        CCMonoBehaviour.CGuiResourceList missingResourceListRes = FindElement("ResListMissing") as CCMonoBehaviour.CGuiResourceList;
        CCMonoBehaviour.CGuiResourceList missingResourceListFat = FindElement("ResListMissing_02") as CCMonoBehaviour.CGuiResourceList;

        for (int i = 0; i < m_Parameters.missingResources.GetNumRows(); i++)
        {
            CResourceTable.CTableRow row = m_Parameters.missingResources.GetRow(i);

            // VC and RC rows go to ResListMissing_02 and every other type to ResListMissing, so
            // each row lands in exactly one list.
            if(row.type == CRTypes.EResourceType.VC || row.type == CRTypes.EResourceType.RC)
            {
                missingResourceListFat.AddResourceIcon(row);
            }
            else
            {
                missingResourceListRes.AddResourceIcon(row);
            }
        }
    }

    public override CLogicResult OnRemove()
    {
        return base.OnRemove();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        // BtnOk, BtnExit and BtnBGClose all close the dialog through RemoveLogic; other
        // identifiers leave it open.
        if (_EventIdentifier == "BtnOk")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
        else if (_EventIdentifier == "BtnLink")
        {
        }
        else if (_EventIdentifier == "BtnExit")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
        else if (_EventIdentifier == "BtnBGClose")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
    }
}
