/// <summary>
/// Constant event names used for analytics logging.
/// </summary>
public static class AnalyticsEvents
{
    public const string BUY_SKIN = "buy_skin";
    public const string BUY_SKIN_DONE = "buy_skin_done";
}
