/// <summary>
/// Holds an entity description id and resolves the description from the registry on first access,
/// unless one was given to the constructor. The typed properties cast that description and return
/// null when it is of a different kind.
/// </summary>
public class CEntityDescriptionContainer
{		
	private int m_Id;
	private CEntityDescription m_Description;

	public CEntityDescriptionContainer(int _id)
	{
		m_Id = _id;
	}

	public CEntityDescriptionContainer(CEntityDescription _Description)
	{
		m_Description = _Description;

		m_Id = m_Description.GetId();
	}	

	public int Id
	{
		get { return m_Id; }
	}

	public CEntityDescription Description
	{
		get
		{
			if (m_Description == null)
			{
				m_Description = CDescriptionRegistry.Instance.GetEntityDescription(m_Id);
			}
			return m_Description;
		}
	}
	public CEntityDescriptionStationary StationaryDescription
	{
		get { return Description as CEntityDescriptionStationary; }
	}
	
	public CEntityDescriptionCharacter CharacterDescription
	{
		get
		{
			return Description as CEntityDescriptionCharacter;
		}
	}

	public CEntityDescriptionExpansionZone ExpansionZoneDescription
	{
		get
		{
			return Description as CEntityDescriptionExpansionZone;
		}
	}
}
