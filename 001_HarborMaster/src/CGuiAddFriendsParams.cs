/// <summary>
/// CLogicParams subclass that adds no members of its own.
/// </summary>
public class CGuiAddFriendsParams : CLogicParams
{
}
