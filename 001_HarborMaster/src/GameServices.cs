/// <summary>
/// The player-facing game service (the portal account): its name as a loca id.
/// </summary>
public class GameServices
{
	private static GameServices s_Instance;

	public static GameServices Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new GameServices();
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// Loca id of the service name.
	/// </summary>
	public int GameServiceTitle
	{
		get { return 11504; }
	}
}
