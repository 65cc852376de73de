/// <summary>
/// Character modes as the GUI mode they correspond to: the characters live in the town while the
/// GUI is in its default mode.
/// </summary>
public static class ECharacterMode
{
	public const CGuiHandler.MODE MODE_TOWN = CGuiHandler.MODE.DEFAULT;
}
