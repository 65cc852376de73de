/*
 * Declares a node contact type that carries a CExhibitionLink and a value-provider node that
 * unpacks one. The node outputs the linked exhibition, horse, building, premium-bought flag and
 * total win chance, plus the item ids equipped in the four slots. Update copies these on each
 * call; a null input leaves every output at its last value.
 */
using UnityEngine;

using Dralavia.VSL;
using HarborMaster;

using HorseFarm.Exhibitions;

[ContactFactory("ExhibitionLink Contact")]
public class CExhibitionLinkContact : CGenericNodeContactValue<CExhibitionLink>
{}

[VSLNode("ExhibitionLink Info", "Value Provider/")]    
public class CExhibitionLinkInfoNode : CVSLNode
{    
	[NodeInputContactField("ExhibitionLink")]
	protected CExhibitionLinkContact m_InputExhibLink;
	
    [NodeOutputContactField("Exhibition")]
    protected CExhibitionContact m_OutputExhibition;
	[NodeOutputContactField("Horse")]
	protected CHorseContact m_OutputHorse;
    [NodeOutputContactField("Loading Point")]
    protected CBuildingContact m_OutputBuilding;
	[NodeOutputContactField("Premium Bought")]
	protected CBoolContact m_OutputPremiumBought;

    [NodeOutputContactField("Win Chance")]
    protected CFloatContact m_OutputWinChance;

    [NodeOutputContactField("Item Bridle")]
	protected CIntContact m_OutputItemBridle;
    [NodeOutputContactField("Item Saddle")]
    protected CIntContact m_OutputItemSaddle;
    [NodeOutputContactField("Item Saddlecloth")]
    protected CIntContact m_OutputItemSaddlecloth;
    [NodeOutputContactField("Item Bandages")]
    protected CIntContact m_OutputItemBandages;


    public override void Update()
    {
        base.Update();
		
        if(m_InputExhibLink.Value != null)
        {
            m_OutputExhibition.Value = m_InputExhibLink.Value.Exhibition;
			m_OutputHorse.Value = m_InputExhibLink.Value.Horse;
            m_OutputBuilding.Value = m_InputExhibLink.Value.Building;
			m_OutputPremiumBought.Value = m_InputExhibLink.Value.RequirementsPremiumBought;
            // Outputs the single total from the link's win-chance data rather than its separate
            // parts.
            m_OutputWinChance.Value = m_InputExhibLink.Value.WinChanceData.GetTotalChance();


            // Each item output is the raw item id in that slot; the equipment drop component
            // treats -1 from GetItemInSlot as an empty slot.
            m_OutputItemBridle.Value = m_InputExhibLink.Value.GetItemInSlot(EExhibitionItemEquipSlot.BRIDLE);
            m_OutputItemSaddle.Value = m_InputExhibLink.Value.GetItemInSlot(EExhibitionItemEquipSlot.SADDLE);
            m_OutputItemSaddlecloth.Value = m_InputExhibLink.Value.GetItemInSlot(EExhibitionItemEquipSlot.SADDLECLOTH);
            m_OutputItemBandages.Value = m_InputExhibLink.Value.GetItemInSlot(EExhibitionItemEquipSlot.BANDAGES);

        }
    }
}
