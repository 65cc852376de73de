/// <summary>
/// How often a news item is shown again; read by name from the news data's "frequency".
/// </summary>
public enum ENewsFrequency
{
    Always,
    Once,
    Hourly,
    Daily,
    Weekly
}
