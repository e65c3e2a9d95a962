/// <summary>
/// Constant parameter keys used in analytics event dictionaries.
/// </summary>
public static class AnalyticsParams
{
    public const string SKIN_NAME = "skin_name";
    public const string SCREEN = "screen";
}
