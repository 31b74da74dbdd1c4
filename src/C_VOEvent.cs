/*
 * Holds the variants of one voice-over event parsed from JSON and chooses among them, either
 * purely at random or by a rotation that works through every variant before repeating.
 * GetNextRandom draws from the indices not yet consumed, and RegisterUse, which
 * C_VOEventData.RegisterUse calls, consumes an index and refills the pool once it runs dry.
 * Picking and consuming are separate steps, so a drawn variant leaves the pool only when its use
 * is registered.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class C_VOEvent
{
    public C_VOEvent(JSONNode node)
    {
        JSONNode value = null;
        if((value = node["UID"]) != null)
        {
            UID = value.Value;
        }

        if((value = node["Data"]) != null)
        {
            JSONArray array = value.AsArray;
            if(array != null)
            {
                // Each variant is given its position in the Data array, which is the index it
                // later passes back to RegisterUse.
                for(int i = 0; i < array.Count; i++)
                {
                    m_Data.Add(new C_VOEventData(array[i], this, i));
                }
            }
        }

        ResetUse();
    }

    public string UID
    {
        get;
        private set;
    }

    ////////////////////////////////

    public bool HasData
    {
        get { return m_Data.Count > 0; }
    }

    ////////////////////////////////

    public C_VOEventData GetRandom()
    {
        // With no variants, Random.Range(0, 0) returns 0 and GetData(0) yields null.
        return GetData(UnityEngine.Random.Range(0, m_Data.Count));
    }

    //------------------------------

    public C_VOEventData GetNextRandom()
    {
        if (!HasData)
        {
            return null;
        }

        if (m_AvaliableIdx.Count == 0)
        {
            ResetUse();
        }

        //If more then one avaliable, make sure we don't return the same as last time
        int lastUsedPosition = -1;
        // The last registered index is removed for this draw and put back at its old position
        // afterwards, so it is skipped only once. Example: pool [0,1,2] with last registered 1
        // draws from [0,2], and the pool is [0,1,2] again afterwards. m_LastRegisteredIdx survives
        // a refill, so the final variant of one round is not picked first in the next.
        if(m_AvaliableIdx.Count > 1)
        {
            lastUsedPosition = m_AvaliableIdx.IndexOf(m_LastRegisteredIdx);
            if(lastUsedPosition > -1)
            {
                m_AvaliableIdx.RemoveAt(lastUsedPosition);
            }
        }

        int idx = UnityEngine.Random.Range(0, m_AvaliableIdx.Count);
        int value = m_AvaliableIdx[idx];

        if(lastUsedPosition > -1)
        {
            m_AvaliableIdx.Insert(lastUsedPosition, m_LastRegisteredIdx);
        }

        return GetData(value);
    }

    //------------------------------

    public C_VOEventData GetData(int idx)
    {
        if((-1 < idx) && (idx < m_Data.Count))
        {
            return m_Data[idx];
        }

        return null;
    }

    ////////////////////////////////

    public void RegisterUse(int idx)
    {
        m_LastRegisteredIdx = idx;
        m_AvaliableIdx.Remove(idx);
        if(m_AvaliableIdx.Count == 0)
        {
            ResetUse();
        }
    }

    //------------------------------

    private void ResetUse()
    {
        for(int i = 0; i < m_Data.Count; i++)
        {
            m_AvaliableIdx.Add(i);
        }
    }

    ////////////////////////////////

    private List<C_VOEventData> m_Data = new List<C_VOEventData>();
    private List<int> m_AvaliableIdx = new List<int>();

    int m_LastRegisteredIdx = -1;
}
