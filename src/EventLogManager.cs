// No analytics service is here: EventLogManager writes each event to the log.
using UnityEngine;

public class EventLogManager
{
    public static void logGAEvents(string eventName)
    {
        Debug.Log("GA event: " + eventName);
    }

    public static void logGABusinessEvents(string eventName, int amount)
    {
        Debug.Log("GA business event: " + eventName + ", amount " + amount);
    }
}
