/*
 * Defines MethodContainer, the handler type for EventManager events, and EventData, a string-keyed
 * payload seeded with an EventId entry that can log itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventController : MonoBehaviour {

	public delegate void MethodContainer (EventData ob = null);

	void Awake () {	
    }
}

/// <summary>
/// In-game event to be used with EventManager
/// </summary>
public class EventData {

    public Dictionary<string, object> Data;
    private string EventIdKey = "EventId";
    
    public EventData (string eventId ) {
        Data = new Dictionary<string, object> ();
        Data[EventIdKey] = eventId;
    }
    
    public void Log () {
        string logMessage = "Event: " + Data[EventIdKey] + "(";
        int i = 0;
        
        foreach (KeyValuePair<string, object> kv in Data) {
            i++;
            if (kv.Key == EventIdKey)
                continue;
            logMessage += kv.Key + ":" + kv.Value;
            // i counts the skipped id entry too, so with the id first and keys a and b after it, a
            // gets a trailing space (2 < 3) and b does not (3 = 3).
            if (i < Data.Count)
                logMessage += " ";
        }

        logMessage += ")";
        Debug.Log (logMessage);
    }
}
