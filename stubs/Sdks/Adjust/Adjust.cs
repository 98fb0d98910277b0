// Stand-in for the Adjust attribution SDK (static API): prints one line per tracked event.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public static class Adjust
{
    public static void trackEvent(string eventToken, Dictionary<string, string> parameters)
    {
        // Only prints a console line, while the Adjust SDK sends the event to Adjust's servers.
        Console.WriteLine("[Adjust] trackEvent token " + eventToken + Describe(parameters));
    }

    public static void trackRevenue(double cents, string eventToken, Dictionary<string, string> parameters)
    {
        Console.WriteLine("[Adjust] trackRevenue " + cents.ToString(CultureInfo.InvariantCulture) + " cents token "
            + (eventToken ?? "(none)") + Describe(parameters));
    }

    private static string Describe(Dictionary<string, string> parameters)
    {
        if (parameters == null || parameters.Count == 0)
            return string.Empty;
        return " " + string.Join(",", parameters.Select(p => p.Key + "=" + p.Value));
    }
}
