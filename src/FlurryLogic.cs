/*
 * Sends game events to Flurry analytics. Each public Log method passes an event name and a flat
 * list of alternating parameter names and values to Send. Send turns every value into text,
 * collects the pairs in a dictionary and logs the event through the Flurry singleton.
 */
using System.Collections.Generic;
using Analytics;

/// <summary>
/// Game events for Flurry analytics: each Log call sends one named event whose parameters are its
/// arguments, as text.
/// </summary>
public class FlurryLogic : MonoBehaviourSingleton<FlurryLogic>
{
    public void LogTutorialStep(string description, int step)
    {
        Send("TutorialStep", "description", description, "step", step);
    }

    public void LogWatchAds(AdsManager.ADS_TYPE type, string name, int count)
    {
        Send("WatchAds", "type", type, "name", name, "count", count);
    }

    public void LogBuyVip(int inappsCount, IAPurchase.IAP_TYPE type, int repairedCars, int money, int gold, int toolsLevel)
    {
        Send("BuyVip", "inappsCount", inappsCount, "type", type, "repairedCars", repairedCars, "money", money, "gold", gold, "toolsLevel", toolsLevel);
    }

    public void LogBuyInApp(IAPurchase.IAP_TYPE type, int inappsCount, int repairedCars, int money, int gold, int toolsLevel, bool vipBundle)
    {
        Send("BuyInApp", "type", type, "inappsCount", inappsCount, "repairedCars", repairedCars, "money", money, "gold", gold, "toolsLevel", toolsLevel, "vipBundle", vipBundle);
    }

    public void LogCarBuy(int cars, int parkingSize, int money, int gold, int toolsLevel, int inappCount, bool vipBundle)
    {
        Send("CarBuy", "cars", cars, "parkingSize", parkingSize, "money", money, "gold", gold, "toolsLevel", toolsLevel, "inappCount", inappCount, "vipBundle", vipBundle);
    }

    public void LogCarSell(int cars, SellCarType sellType, int parkingSize, int money, int gold, int toolsLevel, int inappCount, bool vipBundle)
    {
        // Enum arguments such as sellType reach Flurry as their member names, and bools as True or
        // False, through Convert.ToString in Send.
        Send("CarSell", "cars", cars, "sellType", sellType, "parkingSize", parkingSize, "money", money, "gold", gold, "toolsLevel", toolsLevel, "inappCount", inappCount, "vipBundle", vipBundle);
    }

    /// <summary>
    /// nameValuePairs alternates parameter names and their values.
    /// </summary>
    private void Send(string eventName, params object[] nameValuePairs)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // The i + 1 bound drops a trailing name that has no value: with five items, i takes 0 and
        // 2, and the fifth is ignored.
        for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
        {
            // Assigning through the indexer instead of Add lets a repeated name keep its last
            // value rather than throw; a name that is not a string fails the cast.
            parameters[(string)nameValuePairs[i]] = System.Convert.ToString(nameValuePairs[i + 1]);
        }
        Flurry.Instance.LogEvent(eventName, parameters);
    }
}
