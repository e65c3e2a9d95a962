using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Analytics. The analytics service is not part of this build: each event is logged with its parameters.
/// </summary>
public static class AnalyticsController
{
    public static void LogEvent(string name, Dictionary<string, string> parameters)
    {
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<string, string> parameter in parameters)
        {
            pairs.Add(parameter.Key + "=" + parameter.Value);
        }
        Debug.Log("Analytics: " + name + " " + string.Join(", ", pairs));
    }

    public static void LogPurchase(string sku, float price, string currency)
    {
        Debug.Log("Analytics: purchase " + sku + " " + price + " " + currency);
    }
}
