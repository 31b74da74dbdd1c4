/*
 * Holds one variant of a voice-over event: its dialogue, audio and animation keys, which stay null
 * when the JSON omits them, and a Duration that starts at 0 and is set from outside. It keeps its
 * parent and index so that RegisterUse consumes exactly this variant in the parent's pool.
 */
using SimpleJSON;

public class C_VOEventData
{
    C_VOEvent m_Parent = null;
    int m_Index = -1;

    public C_VOEventData(JSONNode node, C_VOEvent parent, int index)
    {
        JSONNode value = null;
        if((value = node["DialogueKey"]) != null)
        {
            DialogueKey = value.Value;
        }

        if((value = node["AudioKey"]) != null)
        {
            AudioKey = value.Value;
        }

        if((value = node["AnimationKey"]) != null)
        {
            AnimationKey = value.Value;
        }

        Duration = 0.0f;

        m_Parent = parent;
        m_Index = index;
    }

    public string DialogueKey
    {
        get;
        private set;
    }

    ////////////////////////////////

    public string AudioKey
    {
        get;
        private set;
    }

    ////////////////////////////////

    public string AnimationKey
    {
        get;
        private set;
    }

    ////////////////////////////////

    public float Duration
    {
        get;
        set;
    }

    ////////////////////////////////

    public void RegisterUse()
    {
        m_Parent.RegisterUse(m_Index);
    }
}
