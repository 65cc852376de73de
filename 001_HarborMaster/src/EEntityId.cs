/// <summary>
/// The id of an entity description (CDescription.m_Id), as the tutorial data gives it to find an
/// entity by its type; it converts to the plain id the entity manager looks up.
/// </summary>
public struct EEntityId
{
	private readonly int m_Id;

	private EEntityId(int _Id)
	{
		m_Id = _Id;
	}

	public static explicit operator EEntityId(int _Id)
	{
		return new EEntityId(_Id);
	}

	public static implicit operator int(EEntityId _Id)
	{
		return _Id.m_Id;
	}

	public override string ToString()
	{
		return m_Id.ToString();
	}
}
