/// <summary>
/// GUI logic component that binds a horse info element to "info_Horse", naming it via
/// "txt_BLDNAME"; ConfigureForHorse fills the element by passing the horse to DoDrop.
/// </summary>
public class CInfoHorseComponent : CGuiLogicComponent
{
	CGuiHorseInfoElement m_HorseInfos = new CGuiHorseInfoElement();
	
	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements();

		m_HorseInfos.InitializeData(GuiLogic, "info_Horse", true);
		m_HorseInfos.InitializeNameInRootObject("txt_BLDNAME");
  }

	protected override void OnDeinitGuiElements()
	{
		base.OnDeinitGuiElements();
	}

	public void ConfigureForHorse(CEntityHorse _horse)
	{
		m_HorseInfos.DoDrop(_horse);
	}
}
