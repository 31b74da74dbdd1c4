/*
 * Loads voice-over events from a JSON text asset into a dictionary keyed by UID and hands out
 * their variants. Awake reads m_DataFile. ReadDataFile can also be called with other assets, which
 * adds to the events already loaded, and ClearEvents empties the table.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class VOEventContainer : MonoBehaviour
{
    /// <summary>
    /// Negative dataIdx values select a mode instead of an index: -2 picks a plain random variant
    /// and -1 uses the non-repeating rotation.
    /// </summary>
    public const int kRANDOM_DATA = -2;
    public const int kNEXT_RANDOM_DATA = -1;

    public TextAsset m_DataFile = null;

    ////////////////////////////////

    public C_VOEventData GetEventData(string uid, int dataIdx = kNEXT_RANDOM_DATA)
    {
        if(!m_Events.ContainsKey(uid))
        {
            Debug.LogWarning("Could not find VOEvent with UID: " + uid);
            return null;
        }

        C_VOEvent ev = m_Events[uid];
        if(ev == null)
        {
            return null;
        }
        
        switch(dataIdx)
        {
        case kRANDOM_DATA:
            return ev.GetRandom();
        case kNEXT_RANDOM_DATA:
            return ev.GetNextRandom();
        default:
            // Any other value is a direct index, and out-of-range values, including other
            // negatives, give null.
            return ev.GetData(dataIdx);
        }
    }

    //------------------------------

    public bool EventExists(string uid, int dataIdx = -1)
    {
        if(!m_Events.ContainsKey(uid))
        {
            return false;
        }

        C_VOEvent ev = m_Events[uid];
        if(ev == null)
        {
            return false;
        }

        // Any negative dataIdx only checks that the event exists; otherwise the index must also be
        // valid.
        return dataIdx < 0 || ev.GetData(dataIdx) != null;
    }

    ////////////////////////////////

    public void ReadDataFile(TextAsset dataFile)
    {
        if(dataFile == null)
        {
            return;
        }

        // The file must hold an object with a "VOEvents" array, and entries that lack a UID are
        // skipped.
        JSONNode jsonClass = JSON.Parse(dataFile.text);
        if(jsonClass == null)
        {
            return;
        }

        JSONNode jsonEvents = null;
        if((jsonEvents = jsonClass["VOEvents"]) != null)
        {
            JSONArray eventsArray = jsonEvents.AsArray;
            if(eventsArray != null)
            {
                string uid = string.Empty;
                JSONNode jsonValue = null;

                foreach(JSONNode node in eventsArray)
                {
                    if ((jsonValue = node["UID"]) != null)
                    {
                        uid = jsonValue.Value;
                        // Dictionary.Add throws on a UID that is already present, so reading the
                        // same file again needs ClearEvents first.
                        m_Events.Add(uid, new C_VOEvent(node));
                    }
                }
            }
        }
    }

    //------------------------------

    public void ClearEvents()
    {
        m_Events.Clear();
    }

    ////////////////////////////////

    private void Awake()
    {
        ReadDataFile(m_DataFile);
    }

    ////////////////////////////////

    Dictionary<string, C_VOEvent> m_Events = new Dictionary<string, C_VOEvent>();
}
