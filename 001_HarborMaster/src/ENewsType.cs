/// <summary>
/// How a news item is presented; read by name from the news data's "newstype".
/// </summary>
public enum ENewsType
{
    Normal,
    Popup,
    Icon,
    Fullscreen
}
