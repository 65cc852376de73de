/*
 * Panel for a locked production slot; during element init it writes the slot's level into the
 * "Txt" text under its "LevelIcon" child.
 */
using UnityEngine;
using UnityEngine.UI;

public class CGuiProductProductionPanelLocked : CGuiProductProductionPanelBase
{
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();
        RectTransform tran = FindTransform("LevelIcon", true);
        Text txt = CUnityUtils.FindScript<Text>(tran.gameObject, "Txt", true);
        txt.text = ParentEntry.Slot.Level.ToString();
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }
}
