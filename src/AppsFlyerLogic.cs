using System.Collections.Generic;

/// <summary>
/// Purchase events for AppsFlyer, with AppsFlyer's own event and parameter names.
/// </summary>
public class AppsFlyerLogic : ASingleton<AppsFlyerLogic>
{
    public void TriggerEvent(string price, string quantity, string currency)
    {
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("af_revenue", price);
        eventValues.Add("af_quantity", quantity);
        eventValues.Add("af_currency", currency);
        AppsFlyer.trackRichEvent("af_purchase", eventValues);
    }
}
