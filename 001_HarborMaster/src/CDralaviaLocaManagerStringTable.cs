/// <summary>
/// Loca ids of the account-creation messages (texts file).
/// </summary>
public static class CDralaviaLocaManagerStringTable
{
	public const int STRINGID_HOMETOWNNAMEINVALID = 11500;
	public const int STRINGID_PASSWORDINVALID = 11501;
	public const int STRINGID_MAILADRESSINVALID = 11502;
	public const int STRINGID_PORTAL_CREATEACCERROR_MUSTAGREEAGB = 11503;
}
