/// <summary>
/// Base for the components of a building info menu: exposes the owning CBuildingInfoMenu with its
/// building and description, plus an empty category sprite id that subclasses may override.
/// </summary>
public abstract class CBaseBuildingInfoComponent : CGuiLogicComponent
{
	public virtual string categorySpriteId
	{
		get
		{
			return string.Empty;
		}
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
	}

	public CBuildingInfoMenu buildingInfoMenu
	{
		get
		{
			return base.GuiLogic as CBuildingInfoMenu;
		}
	}

	public CEntityBuilding building
	{
		get
		{
			return this.buildingInfoMenu.Building;
		}
	}

	public CEntityDescriptionStationary desc
	{
		get
		{
			return this.buildingInfoMenu.Desc;
		}
	}
}
